// Stands in for the IronSource ads SDK for Unity (global namespace): IronSource.Agent, IronSourceEvents,
// IronSourcePlacement, IronSourceError, IronSourceAdUnits, IronSourceConfig. An ad network with ads to
// show: a rewarded video is always available, and showing one sends the SDK's events on the next
// frames, in the SDK's order: opened, started, ended, rewarded (the placement shown, one unit of its
// reward), closed. An interstitial loads (ready), shows and closes; the offerwall opens and closes
// with no credit. Every call is recorded in IronSource.Calls (for tests).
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

	public bool isRewardedVideoAvailable() { return true; }

	public void showRewardedVideo(string placementName = null)
	{
		Record("showRewardedVideo " + placementName);
		IronSourcePlacement placement = new IronSourcePlacement(placementName, "reward", 1);
		StandInDispatch.Post(() => IronSourceEvents.RaiseRewardedVideoWatched(placement));
	}

	// An interstitial loaded and not yet shown.
	private static bool interstitialReady;

	public void loadInterstitial()
	{
		Record("loadInterstitial");
		StandInDispatch.Post(() =>
		{
			interstitialReady = true;
			IronSourceEvents.RaiseInterstitialAdReady();
		});
	}

	public bool isInterstitialReady() { return interstitialReady; }

	public void showInterstitial(string placementName = null)
	{
		Record("showInterstitial " + placementName);
		if (!interstitialReady)
		{
			StandInDispatch.Post(() => IronSourceEvents.RaiseInterstitialAdShowFailed(new IronSourceError(509, "No ads to show")));
			return;
		}
		interstitialReady = false;
		StandInDispatch.Post(() => IronSourceEvents.RaiseInterstitialAdClosed());
	}

	public bool isOfferwallAvailable() { return true; }

	public void showOfferwall(string placementName = null)
	{
		Record("showOfferwall " + placementName);
		StandInDispatch.Post(() => IronSourceEvents.RaiseOfferwallShown());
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

	static void Raise(Action e)
	{
		if (e != null) e();
	}

	// A rewarded video played to its end: the SDK's events in its order.
	internal static void RaiseRewardedVideoWatched(IronSourcePlacement placement)
	{
		Raise(onRewardedVideoAdOpenedEvent);
		Raise(onRewardedVideoAdStartedEvent);
		Raise(onRewardedVideoAdEndedEvent);
		if (onRewardedVideoAdRewardedEvent != null) onRewardedVideoAdRewardedEvent(placement);
		Raise(onRewardedVideoAdClosedEvent);
	}

	internal static void RaiseInterstitialAdReady() { Raise(onInterstitialAdReadyEvent); }
	internal static void RaiseInterstitialAdClosed() { Raise(onInterstitialAdClosedEvent); }

	internal static void RaiseInterstitialAdShowFailed(IronSourceError error)
	{
		if (onInterstitialAdShowFailedEvent != null) onInterstitialAdShowFailedEvent(error);
	}

	// The offerwall opened and closed by the player, no offer completed: no credit.
	internal static void RaiseOfferwallShown()
	{
		Raise(onOfferwallOpenedEvent);
		Raise(onOfferwallClosedEvent);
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
