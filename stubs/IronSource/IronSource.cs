// Stands in for the IronSource ads SDK for Unity (global namespace): IronSource.Agent, IronSourceEvents,
// IronSourcePlacement, IronSourceError, IronSourceAdUnits, IronSourceConfig. No ad is ever available:
// isRewardedVideoAvailable / isOfferwallAvailable answer false; a show call fires the matching
// "show failed" event. Every call is recorded in IronSource.Calls (for tests) and dropped.
using System;
using System.Collections.Generic;
using UnityEngine;

public class IronSource
{
	private static readonly IronSource agent = new IronSource();

	/// <summary>Every SDK call made, in order (stand-in only).</summary>
	public static readonly List<string> Calls = new List<string>();

	public static IronSource Agent { get { return agent; } }

	private static void Record(string call)
	{
		Calls.Add(call);
		Debug.Log("[IronSource stand-in] " + call);
	}

	public void init(string appKey) { Record("init " + appKey); }
	public void validateIntegration() { Record("validateIntegration"); }
	public void setUserId(string userId) { Record("setUserId " + userId); }
	public void reportAppStarted() { Record("reportAppStarted"); }
	public void onApplicationPause(bool isPaused) { Record("onApplicationPause " + isPaused); }

	/// <summary>No advertising id on this machine: the all-zero id a device gives when ad tracking is
	/// limited.</summary>
	public string getAdvertiserId() { return "00000000-0000-0000-0000-000000000000"; }

	public bool isRewardedVideoAvailable() { return false; }

	public void showRewardedVideo(string placementName = null)
	{
		Record("showRewardedVideo " + placementName);
		IronSourceEvents.RaiseRewardedVideoShowFailed(new IronSourceError(509, "No ads to show"));
	}

	public void loadInterstitial()
	{
		Record("loadInterstitial");
		IronSourceEvents.RaiseInterstitialAdLoadFailed(new IronSourceError(509, "No ads to load"));
	}

	public bool isInterstitialReady() { return false; }

	public void showInterstitial(string placementName = null)
	{
		Record("showInterstitial " + placementName);
		IronSourceEvents.RaiseInterstitialAdShowFailed(new IronSourceError(509, "No ads to show"));
	}

	public bool isOfferwallAvailable() { return false; }

	public void showOfferwall(string placementName = null)
	{
		Record("showOfferwall " + placementName);
		IronSourceEvents.RaiseOfferwallShowFailed(new IronSourceError(509, "No ads to show"));
	}
}

public static class IronSourceEvents
{
	public static event Action onRewardedVideoAdOpenedEvent;
	public static event Action onRewardedVideoAdClosedEvent;
	public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
	public static event Action onRewardedVideoAdStartedEvent;
	public static event Action onRewardedVideoAdEndedEvent;
	public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
	public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
	public static event Action<IronSourcePlacement> onRewardedVideoAdClickedEvent;

	public static event Action onOfferwallClosedEvent;
	public static event Action onOfferwallOpenedEvent;
	public static event Action<IronSourceError> onOfferwallShowFailedEvent;
	public static event Action<Dictionary<string, object>> onOfferwallAdCreditedEvent;
	public static event Action<IronSourceError> onGetOfferwallCreditsFailedEvent;
	public static event Action<bool> onOfferwallAvailableEvent;

	public static event Action onInterstitialAdReadyEvent;
	public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;
	public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
	public static event Action onInterstitialAdClosedEvent;

	internal static void RaiseInterstitialAdLoadFailed(IronSourceError error)
	{
		if (onInterstitialAdLoadFailedEvent != null) onInterstitialAdLoadFailedEvent(error);
	}

	internal static void RaiseInterstitialAdShowFailed(IronSourceError error)
	{
		if (onInterstitialAdShowFailedEvent != null) onInterstitialAdShowFailedEvent(error);
	}

	internal static void RaiseRewardedVideoShowFailed(IronSourceError error)
	{
		if (onRewardedVideoAdShowFailedEvent != null) onRewardedVideoAdShowFailedEvent(error);
	}

	internal static void RaiseOfferwallShowFailed(IronSourceError error)
	{
		if (onOfferwallShowFailedEvent != null) onOfferwallShowFailedEvent(error);
	}
}

public class IronSourcePlacement
{
	private readonly string placementName;
	private readonly string rewardName;
	private readonly int rewardAmount;

	public IronSourcePlacement(string placementName, string rewardName, int rewardAmount)
	{
		this.placementName = placementName;
		this.rewardName = rewardName;
		this.rewardAmount = rewardAmount;
	}

	public string getPlacementName() { return placementName; }
	public string getRewardName() { return rewardName; }
	public int getRewardAmount() { return rewardAmount; }
}

public class IronSourceError
{
	private readonly int code;
	private readonly string description;

	public IronSourceError(int code, string description)
	{
		this.code = code;
		this.description = description;
	}

	public int getCode() { return code; }
	public string getDescription() { return description; }
	public override string ToString() { return code + " : " + description; }
}

public static class IronSourceAdUnits
{
	public static string REWARDED_VIDEO { get { return "rewardedvideo"; } }
	public static string INTERSTITIAL { get { return "interstitial"; } }
	public static string OFFERWALL { get { return "offerwall"; } }
	public static string BANNER { get { return "banner"; } }
}

public class IronSourceConfig
{
	private static readonly IronSourceConfig instance = new IronSourceConfig();
	public static IronSourceConfig Instance { get { return instance; } }

	public void setClientSideCallbacks(bool status) { IronSource.Calls.Add("setClientSideCallbacks " + status); }
}
