using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Interstitial ads through IronSource, the sibling of ShowRewardedVideoScript on the
/// "IronSourceAds" object. Shown only when the master value PlayInterstitialAds is 1; an ad is
/// loaded ahead and the next one is loaded after each show, load failure or close. No reward is
/// given for an interstitial.
/// </summary>
public class ShowInterstitialScript : MonoBehaviour
{
    private const string IS_PLACEMENT_NAME = "DefaultInterstitial";
    public string InterstitialPlacementTag = string.Empty;
    private static ShowInterstitialScript instance = null;

    /// <summary>
    /// Same lookup as the rewarded video script: the component is cached once the "IronSourceAds"
    /// object is found, and this returns null until then.
    /// </summary>
    public static ShowInterstitialScript Instance
    {
        get
        {
            if (instance == null)
            {
                if (GameObject.Find("IronSourceAds") != null && GameObject.Find("IronSourceAds").GetComponent<ShowInterstitialScript>() != null)
                {
                    instance = GameObject.Find("IronSourceAds").GetComponent<ShowInterstitialScript>();
                }
            }
            return instance;
        }
    }

    void Start()
    {
        IronSourceEvents.onInterstitialAdReadyEvent += InterstitialAdReadyEvent;
        IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
        IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailedEvent;
        IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
        IronSource.Agent.loadInterstitial();
    }

    void OnDestroy()
    {
        IronSourceEvents.onInterstitialAdReadyEvent -= InterstitialAdReadyEvent;
        IronSourceEvents.onInterstitialAdLoadFailedEvent -= InterstitialAdLoadFailedEvent;
        IronSourceEvents.onInterstitialAdShowFailedEvent -= InterstitialAdShowFailedEvent;
        IronSourceEvents.onInterstitialAdClosedEvent -= InterstitialAdClosedEvent;
    }

    public void ShowInterstitialButtonClicked()
    {
        if (MVController.Instance().getMasterValueBasedOnKey(MVController.PLAY_INTERSTIAL) != 1)
        {
            return;
        }
        if (!Utility.IsInternetAvailable())
        {
            return;
        }
        if (IronSource.Agent.isInterstitialReady())
        {
            // An empty tag falls back to the default placement.
            if (string.IsNullOrEmpty(this.InterstitialPlacementTag))
            {
                IronSource.Agent.showInterstitial(IS_PLACEMENT_NAME);
            }
            else
            {
                IronSource.Agent.showInterstitial(this.InterstitialPlacementTag);
            }

            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("is_optional", false);
            dict.Add("ad_type", IronSourceAdUnits.INTERSTITIAL);
            STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.KONGREGATE, STAnalytics.EVENT_NAME.ad_start, dict);
        }
        else
        {
            IronSource.Agent.loadInterstitial();
        }
        // A custom tag applies to one show only.
        this.InterstitialPlacementTag = string.Empty;
    }

    void InterstitialAdReadyEvent()
    {
    }

    void InterstitialAdLoadFailedEvent(IronSourceError error)
    {
        Debug.Log("<<ShowInterstitialScript>> load failed: " + error);
    }

    void InterstitialAdShowFailedEvent(IronSourceError error)
    {
        Debug.Log("<<ShowInterstitialScript>> show failed: " + error);
        IronSource.Agent.loadInterstitial();
    }

    void InterstitialAdClosedEvent()
    {
        IronSource.Agent.loadInterstitial();
    }
}
