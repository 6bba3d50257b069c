/*
 * Reads the device manufacturer and model from Android's android.os.Build class once, when the
 * type is first used, and exposes them as static properties.
 */
using UnityEngine;

public class BuildAndroid
{
    public static string MODEL { get; set; }

    public static string MANUFACTURER { get; set; }

    static BuildAndroid()
    {
        // Elsewhere both properties stay null unless code assigns them.
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        var buildClass = new AndroidJavaClass("android.os.Build");
        MANUFACTURER = buildClass.GetStatic<string>("MANUFACTURER");
        MODEL = buildClass.GetStatic<string>("MODEL");
    }
}
