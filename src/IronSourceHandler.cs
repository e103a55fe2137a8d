/*
 * Starts the IronSource ads SDK when the object starts and passes pause and resume to it. Start
 * stores the advertiser ID as the user ID and uses the Android key for init.
 */
using UnityEngine;

public class IronSourceHandler : MonoBehaviour
{
    public static string uniqueUserId = "";

    static string iosAppKey = "YOUR_IOS_APP_KEY";
    static string androidAppKey = "YOUR_ANDROID_APP_KEY";

    static string appKey;

    // Use this for initialization
    void Start()
    {
        appKey = androidAppKey;

        IronSource.Agent.reportAppStarted();

        //Ilrd Params
        IronSourceConfig.Instance.setClientSideCallbacks(true);

        string id = IronSource.Agent.getAdvertiserId();

        uniqueUserId = id;
        // Integration is validated and the user ID is set before init is called.
        IronSource.Agent.validateIntegration();
        IronSource.Agent.setUserId(uniqueUserId);
        IronSource.Agent.init(appKey);
    }

    void OnApplicationPause(bool isPaused)
    {
        IronSource.Agent.onApplicationPause(isPaused);
    }
}
