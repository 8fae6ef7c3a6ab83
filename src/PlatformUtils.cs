/*
 * Returns the package name of the installer of the running Android app. It reaches the current
 * activity's package manager through Unity's Java bridge. On other platforms, or when Android
 * reports null or an empty name, it returns "no_get".
 */
using UnityEngine;

public class PlatformUtils : MonoBehaviour {

    public static string getAndroidInstallerName() {
        string ret = string.Empty;
        if (Application.platform == RuntimePlatform.Android) {
            AndroidJavaClass clsUnity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject objActivity = clsUnity.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject objPackageManager = objActivity.Call<AndroidJavaObject>("getPackageManager");
            string appPackageName = objActivity.Call<string>("getPackageName");
            ret = objPackageManager.Call<string>("getInstallerPackageName", appPackageName);
        }
        // Null and empty both become "no_get", so on no path does the method return null or an
        // empty string.
        if (ret == null) {
            ret = "no_get";
        }
        else if (ret.Length == 0) {
            ret = "no_get";
        }
        return ret;
    }
}
