using System.Collections.Generic;
using Wellezo.Core.JsonUtil;
using Wellezo.Core.Util;

namespace Wellezo.Misocial.Unity
{
    // Keeps the device account of the anonymous channel: its zid, user id and password, as one
    // JSON entry under the settings' label (the keychain entry on iOS; the preferences here).
    public class AnonymousCredentialStore
    {
        private readonly string label;
        private readonly PreferencesBase preferences;

        public AnonymousCredentialStore(string label, PreferencesBase preferences)
        {
            this.label = label;
            this.preferences = preferences;
        }

        public class Credentials
        {
            public string Zid;
            public string UserId;
            public string Password;
        }

        // Null when none is stored or the entry cannot be read.
        public Credentials Load()
        {
            Dictionary<string, object> json = Json.Deserialize(preferences.GetString(label, string.Empty)) as Dictionary<string, object>;
            if (json == null)
            {
                return null;
            }

            Credentials credentials = new Credentials
            {
                Zid = json.GetString("zid"),
                UserId = json.GetString("userId"),
                Password = json.GetString("password")
            };
            return string.IsNullOrEmpty(credentials.Zid) || string.IsNullOrEmpty(credentials.Password) ? null : credentials;
        }

        public void Save(Credentials credentials)
        {
            preferences.SetString(label, Json.Serialize(new Dictionary<string, object>
            {
                { "zid", credentials.Zid },
                { "userId", credentials.UserId },
                { "password", credentials.Password }
            }));
            preferences.Save();
        }

        public void Clear()
        {
            preferences.DeleteKey(label);
            preferences.Save();
        }
    }
}
