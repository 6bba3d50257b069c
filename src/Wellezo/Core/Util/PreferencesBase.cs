/*
 * Declares the abstract preference store handed to the packages: typed reads that take a
 * caller-given default, typed writes, key checks, deletes and Save, all left for subclasses to
 * implement.
 */
namespace Wellezo.Core.Util
{
    // Base of the preference stores that the packages are given.
    public abstract class PreferencesBase : IPreferences
    {
        public abstract int GetInt(string key, int defaultVal = 0);

        public abstract long GetLong(string key, long defaultVal = 0);

        public abstract float GetFloat(string key, float defaultVal = 0);

        public abstract string GetString(string key, string defaultVal = "");

        public abstract void SetInt(string key, int val);

        public abstract void SetLong(string key, long val);

        public abstract void SetFloat(string key, float val);

        public abstract void SetString(string key, string val);

        public abstract bool HasKey(string key);

        public abstract void DeleteKey(string key);

        /// <summary>
        /// HasKey can tell an absent key from one stored with the default value, which the typed
        /// getters alone cannot.
        /// </summary>
        public abstract void DeleteAll();

        public abstract void Save();
    }
}
