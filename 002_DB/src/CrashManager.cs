/*
 * Works only on iOS and Android: it gives the matching HockeyApp adaptor its ID (plus a secret on
 * iOS), then activates it. Other platforms leave both adaptors untouched.
 */
using UnityEngine;

public class CrashManager : MonoBehaviour
{
    public HockeyAppIOS iosAdaptor;
    public HockeyAppAndroid androidAdaptor;

    public void Awake()
    {
        // Keeps this object alive across scene loads so the adaptor stays active.
        DontDestroyOnLoad(gameObject);

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            iosAdaptor.appID = "YOUR_HOCKEYAPP_IOS_APP_ID";
            iosAdaptor.secret = "YOUR_HOCKEYAPP_IOS_SECRET";
            iosAdaptor.gameObject.SetActive(true);
            iosAdaptor.enabled = true;
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            androidAdaptor.appID = "YOUR_HOCKEYAPP_ANDROID_APP_ID";
            androidAdaptor.gameObject.SetActive(true);
            androidAdaptor.enabled = true;
        }
    }
}
