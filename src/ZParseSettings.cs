using UnityEngine;
using System.IO;

// Initializes Parse plugin from Unity Editor with the settings you have provided.
public class ZParseSettings : MonoBehaviour
{
  // REST API key of your Parse application.
  public string restApiKey;

  // API ID of your Parse application.
  public string applicationID;

  // Enable Logging.
  public bool Logging;

  public string NewBaseUrl;

  private void Awake()
  {
        // Copy our keys to be used by the library.
        ZParse.AppID = applicationID;
        // These static values are set in Awake, so they are in place before any Start method reads
        // them.
        ZParse.RestApiKey = restApiKey;
        ZParse.Logging = Logging;
        ZParse.NewBaseUrl = NewBaseUrl;

        // Clear out the stored settings file
        string sSettingsFilePath = Path.Combine(Application.persistentDataPath, "Parse.settings");
        // Deleting the stored settings file on every launch keeps stale values from outliving the
        // keys assigned above.
        ZFileUtils.DeleteFile(sSettingsFilePath);
    }
}
