/*
 * Runs rewarded video ads through the IronSource SDK and grants their rewards. Start subscribes
 * handlers to IronSourceEvents; the button checks connectivity and availability, then shows a
 * placement. The rewarded event stores the placement and either hands the reward to
 * PlacementVideoReward or grants it here through RewardResourcesOrDilithium. RewardPlacementTag is
 * a one-shot override that the button clears after use, and Instance is located lazily by object
 * name.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;


public class ShowRewardedVideoScript : MonoBehaviour
{
    private const string RW_PLACEMENT_NAME = "DefaultRewardedVideo";
    /// <summary>
    /// Placement name for the next show only; empty falls back to the default placement.
    /// </summary>
    public string RewardPlacementTag = string.Empty;
    private static ShowRewardedVideoScript instance = null;
    /// <summary>
    /// Running total of unmultiplied reward amounts granted here.
    /// </summary>
    int userTotalCredits = 0;
    /// <summary>
    /// Set by the rewarded and closed events, cleared on each button press that passes the
    /// connectivity check.
    /// </summary>
    bool isVideoRewarded = false;
    bool isVideoClosed = false;
    private IronSourcePlacement sspRef;

    public static ShowRewardedVideoScript Instance
    {
        get
        {
            // Cached only once found; until an IronSourceAds object carries this component, each
            // read searches again and returns null.
            if (instance == null)
            {
                if (GameObject.Find("IronSourceAds") != null && GameObject.Find("IronSourceAds").GetComponent<ShowRewardedVideoScript>() != null)
                {
                    instance = GameObject.Find("IronSourceAds").GetComponent<ShowRewardedVideoScript>();
                }
            }
            return instance;
        }
    }

    void Start()
    {
        //Add Rewarded Video Events
        IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
        IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
        IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
        IronSourceEvents.onRewardedVideoAdClickedEvent += RewardedVideoAdClickedEvent;
    }


    public void ShowRewardedVideoButtonClicked()
    {//Event for Rewarded video show
        // Without connectivity the press returns early, so the tag and flags below are not reset.
        if (!Utility.IsInternetAvailable())
        {
            PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "INTERNET_LOST_ADS", "OK");
            return;
        }
        if (IronSource.Agent.isRewardedVideoAvailable())
        {
            // The loop music stopped here is restarted when a reward is granted in
            // RewardResourcesOrDilithium.
            SoundManager.Instance().stopSound((int)SoundManager.SOUND_ID.LOOP_QUARK_MUSIC);
            Utility.CheckAndCancelNotification();
            if (string.IsNullOrEmpty(this.RewardPlacementTag))
            {
                IronSource.Agent.showRewardedVideo(RW_PLACEMENT_NAME);
            }
            else
            {
                IronSource.Agent.showRewardedVideo(this.RewardPlacementTag);
            }
        }
        else
        {
            PopUp.Instance().CreateAlertWithOneButtonSpin("ALERT_TITLE", "NO_NEW_VIDEOS_AVAILABLE", "OK");
        }
        // Reset after both the shown and unavailable cases, so a tag set before a press applies to
        // that press only.
        this.RewardPlacementTag = string.Empty;
        this.isVideoClosed = false;
        this.isVideoRewarded = false;
    }

    void RewardedVideoAvailabilityChangedEvent(bool canShowAd)
    {//Event for rewarded video availability

        if (canShowAd)
        {
        }
        else
        {
        }

    }

    void RewardedVideoAdOpenedEvent()
    {//Event for Rewarded video open
    }


    void RewardedVideoAdRewardedEvent(IronSourcePlacement ssp)
    {//Event for Rewarded video RewardResources On Success
        this.isVideoRewarded = true;
        this.sspRef = ssp;
        CheckAndRewardonSuccessVideo();
    }

    private void CheckAndRewardonSuccessVideo()
    {
        // If a PlacementVideoReward instance exists with a source type other than NONE it takes
        // over the reward and sspRef stays set; otherwise the stored placement is granted once and
        // cleared.
        if (PlacementVideoReward.Instance() != null && PlacementVideoReward.Instance().sourceType != RewardScreenType.NONE)
        {
            PlacementVideoReward.Instance().CheckAndRewardOnVideoCompleteSuccess();
        }
        else
        {
            if (sspRef != null)
            {
                RewardResourcesOrDilithium(this.sspRef);
                QuarkManager.UpdateValueOnRewardingQuark();
            }
            sspRef = null;
        }
    }

    private void RewardResourcesOrDilithium(IronSourcePlacement ssp)
    {
        // The master value multiplies the ad's amount only when positive: amount 10 with 3 gives
        // 30, with 0 or less stays 10, and userTotalCredits gets the unmultiplied 10.
        int multi = MVController.Instance().getMasterValueBasedOnKey("VideoAdReward");
        int reward = ssp.getRewardAmount();
        userTotalCredits += reward;
        if (multi > 0)
            reward = reward * multi;
        Hud.Instance().ShowRewardPopup(reward, ShipView.RESOURCE.DILITHIUM);
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.LOOP_QUARK_MUSIC, true, true);
        // Create the parameter map where we will store more details
        Dictionary<string, object> dict = new Dictionary<string, object>();
        Dictionary<string, object> rewardOptParams = new Dictionary<string, object>();
        rewardOptParams.Add("reward", (ShipView.RESOURCE)(reward + 2));
        rewardOptParams.Add("ad_type", IronSourceAdUnits.REWARDED_VIDEO);
        rewardOptParams.Add("context_of_offer", "quark screen");

        STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.KONGREGATE, STAnalytics.EVENT_NAME.ad_end, rewardOptParams);

        dict = new Dictionary<string, object>();
        dict.Add("Current_level", Hud.Instance()._currentLevel);
        // A second event logs the player's current level at the time of the reward.
        STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.FLURRY, STAnalytics.EVENT_NAME.VIDEO_WATCHED, dict);
    }

    private void RewardPlacementBase()
    {
        // Unlike CheckAndRewardonSuccessVideo, this delegates whenever an instance exists, without
        // checking its source type.
        if (PlacementVideoReward.Instance() != null)
        {
            PlacementVideoReward.Instance().CheckAndRewardOnVideoCompleteSuccess();
        }
    }
    void GiveVideoReward()
    {//Event for Random resource reward
        // Two comma lists give per-step amounts and resource type numbers; types needs at least as
        // many entries as rewards or indexing throws, and int.Parse throws on non-numeric entries.
        string[] rewards = MVController.Instance().getStringMasterValueBasedOnKey("VideoAdRewards").Split(',');
        string[] types = MVController.Instance().getStringMasterValueBasedOnKey("VideoAdsRewardType").Split(',');
        int offset = MVController.Instance().getMasterValueBasedOnKey("VideoAdsOffset");
        // VIDEO_REWARD_COUNT cycles through the list: with three amounts, a count of 3 wraps back
        // to 0, and it rises after each grant.
        if (Hud.Instance().VIDEO_REWARD_COUNT >= rewards.Length)
        {
            Hud.Instance().VIDEO_REWARD_COUNT = 0;
        }
        int value = int.Parse(rewards[Hud.Instance().VIDEO_REWARD_COUNT]);
        ShipView.RESOURCE resource = (ShipView.RESOURCE)int.Parse(types[Hud.Instance().VIDEO_REWARD_COUNT].ToString());
        if (resource != ShipView.RESOURCE.DILITHIUM)
            value = UnityEngine.Random.Range(value - offset, value + offset);
        // The resource decides which UpdateResources argument receives the value; other types add
        // nothing but still show the popup and advance the count.
        switch (resource)
        {
            case ShipView.RESOURCE.COMMAND:
                Hud.Instance().UpdateResources(value, 0, 0, 0);
                break;
            case ShipView.RESOURCE.RESEARCH:
                Hud.Instance().UpdateResources(0, value, 0, 0);
                break;
            case ShipView.RESOURCE.POWER:
                Hud.Instance().UpdateResources(0, 0, value, 0);
                break;
            case ShipView.RESOURCE.DILITHIUM:
                Hud.Instance().UpdateResources(0, 0, 0, value);
                break;
        }
        // The message joins the localized win title, the amount and the enum member name, e.g.
        // "title 95 POWER".
        PopUp.Instance().CreateAlertWithOneButton("CONGRATULATION_TITLE",
            LocalizationManager.Instance.GetText("WIN_TITLE") + " " + value + " " + resource,
            "OK");
        Hud.Instance().VIDEO_REWARD_COUNT++;
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("Current_level", Hud.Instance()._currentLevel);
        STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.VIDEO_WATCHED, dict);
    }
    void RewardedVideoAdClosedEvent()
    {
        this.isVideoClosed = true;
    }
    void RewardedVideoAdStartedEvent()
    {//Event if Rewarded video start
        Dictionary<string, object> dict = new Dictionary<string, object>();
        // Logs an ad start event with the same ad type and offer context that the reward analytics
        // use.
        dict.Add("is_optional", true);
        dict.Add("ad_type", IronSourceAdUnits.REWARDED_VIDEO);
        dict.Add("context_of_offer", "quark screen");

        STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.KONGREGATE, STAnalytics.EVENT_NAME.ad_start, dict);
    }
    void RewardedVideoAdEndedEvent()
    {//Event if Rewarded video ends
    }

    void RewardedVideoAdShowFailedEvent(IronSourceError error)
    { //Event if Rewarded video failed
    }

    void RewardedVideoAdClickedEvent(IronSourcePlacement ssp)
    {//Event if Rewarded video clicked
    }
}
