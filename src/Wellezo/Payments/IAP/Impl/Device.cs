/*
 * Reports device facts for the payments code, taken from Unity's runtime and, on Android, from
 * Java calls. Os, Store and FormFactor each switch on Application.platform. StoreName turns Store
 * into a lowercase key, and Store hands Android over to IsAmazon, which reads the Build
 * manufacturer through Manufacturer. Nothing is cached, so every property read repeats its lookup,
 * including the JNI calls.
 */
using Wellezo.Payments.IAP;
using AOT;
using System;
using UnityEngine;

namespace Wellezo.Payments.IAP.Impl
{

    public static class Device
    {
        /// <summary>
        /// Gets OS version
        /// </summary>
        /// <returns> OS version </returns>
        
        public static string OsVersion {
            get {
                    return SystemInfo.operatingSystem;
                }
        }
        
        /// <summary>
        /// Gets device model
        /// </summary>
        /// <returns> device model </returns>
        
        public static string Model {
            get {
                    return SystemInfo.deviceModel;
                }
        }
        
        /// <summary>
        /// Gets OS
        /// </summary>
        /// <returns> Requested OS enum </returns>
        public static OS Os {
            get {

                // Both web players give OS.Web, and both editors give OS.IOS, the same as an
                // iPhone build. Any unlisted platform, such as an OSX or Linux standalone player,
                // gives OS.Unknown.
                switch (Application.platform) {
                    case RuntimePlatform.Android:
                        return OS.Android;

                    case RuntimePlatform.IPhonePlayer:
                        return OS.IOS;

                    case RuntimePlatform.WindowsPlayer:
                    case RuntimePlatform.WP8Player:
                        return OS.Windows;

                    case RuntimePlatform.WindowsWebPlayer:
                    case RuntimePlatform.OSXWebPlayer:
                        return OS.Web;

                    case RuntimePlatform.OSXEditor:
                    case RuntimePlatform.WindowsEditor:
                        return OS.IOS;

                    default:
                        return OS.Unknown;
                    }
            }
        }

        /// <summary>
        /// Returns store name
        /// </summary>
        /// <returns> Requested store name </returns>
        public static string StoreName {
            get {
                // Each read runs Store again, so on Android it makes a Java call. Every known
                // store maps to a lowercase key, and only the fallback is "Unknown".
                switch (Store) {
                case Store.Apple:
                    return "apple";

                case Store.GooglePlay:
                    return "google_play";

                case Store.Amazon:
                    return "amazon";

                case Store.Microsoft:
                    return "microsoft";

                case Store.Facebook:
                    return "facebook";

                default:
                    return "Unknown";
                }
            }
        }

        /// <summary>
        /// Gets store
        /// </summary>
        /// <returns> Requested store type </returns>
        public static Store Store {
            get {
                // Android is split at run time into Amazon or Google Play by manufacturer. Both
                // editors give Store.Apple, which matches their OS.IOS mapping in Os.
                switch (Application.platform) {
                case RuntimePlatform.Android:
                    if (IsAmazon())
                    {
                        return Store.Amazon;
                    }

                    return Store.GooglePlay;


                case RuntimePlatform.IPhonePlayer:
                    return Store.Apple;

                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WP8Player:
                    return Store.Microsoft;

                case RuntimePlatform.WindowsWebPlayer:
                case RuntimePlatform.OSXWebPlayer:
                    return Store.Facebook;

                  case RuntimePlatform.OSXEditor:
                  case RuntimePlatform.WindowsEditor:
                      return Store.Apple;


                default:
                    return Store.Unknown;
                }
            }
        }

        /// <summary>
        /// Gets form factor
        /// </summary>
        /// <returns> Requested form factor </returns>
        public static FormFactor FormFactor {
            get {
                switch (Application.platform) {
                    case RuntimePlatform.Android:

                        // Android display metrics give pixel counts and dots per inch for each
                        // axis, so dividing one by the other gives the screen size in inches.
                        var activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                        using (var activity = activityClass.GetStatic<AndroidJavaObject>("currentActivity"))
                        {
                            var displayMetrics = activity
                                .Call<AndroidJavaObject>("getResources")
                                .Call<AndroidJavaObject>("getDisplayMetrics");

                            float widthInches = (float)displayMetrics.Get<int>("widthPixels")/displayMetrics.Get<float>("xdpi");
                            float heightInches = (float)displayMetrics.Get<int>("heightPixels")/displayMetrics.Get<float>("ydpi");

                            // The diagonal comes from Pythagoras. For example, 1080 x 1920 px at
                            // 440 dpi gives 2.45 by 4.36 inches, a diagonal of about 5.0, so the
                            // result is Phone.
                            double screenSize = Math.Sqrt(Math.Pow(widthInches, 2) + Math.Pow(heightInches, 2));

                            // A diagonal of exactly 6.0 inches already counts as Tablet.
                            if (screenSize >= 6)
                            {
                                return FormFactor.Tablet;
                            }
                            else
                            {
                                return FormFactor.Phone;
                            }
                        }

                    // iOS and every other platform return Universal without measuring the screen.
                    case RuntimePlatform.IPhonePlayer:
                        return FormFactor.Universal;
                    
                    default:
                        return FormFactor.Universal;
                    
                   
                }
            }
        }

        public static string Manufacturer
        {
            get
            {
              AndroidJNI.AttachCurrentThread();  // this is necessary, or else you will hit an access violation
              var buildClass = new AndroidJavaClass("android.os.Build");
              var manufacturer = buildClass.GetStatic<String>("MANUFACTURER");

              // A null MANUFACTURER becomes "unknown", so IsAmazon can call Equals on the result.
              if (manufacturer == null)
              {
                manufacturer = "unknown";
              }

              return manufacturer;
            }
       }

       public static bool IsAmazon()    // adb shell "getprop ro.product.manufacturer | grep amazon"
       {
         // The match is case-insensitive, so "Amazon" matches, but a longer name that only
         // contains "amazon" does not.
         return Manufacturer.Equals("amazon", StringComparison.OrdinalIgnoreCase);
       }

    }

}
