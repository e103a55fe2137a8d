/*
 * Routes named analytics events, with optional category levels and a parameter map, through one
 * five-argument overload that hands them to a parameter builder and to a second, empty helper.
 * Launch milestones go through FireLaunchTestEvent, which attaches device memory, OS and type and
 * keeps a PlayerPrefs flag per milestone so each fires at most once while that flag is stored.
 * StartAnalyticsManager fires three such milestones around turning off the Flurry Android log.
 */
using UnityEngine;
using System.Collections.Generic;
using AnalyticsFlurry;

public class AnalyticsManager: MonoBehaviour {
    static bool isIntialized = false;

	public static void StartAnalyticsManager() {
		FireLaunchTestEvent ("1_1_Flurry_Set_Location");

		FireLaunchTestEvent ("1_2_Flurry_Log_Enabled");

		AnalyticsFlurry.FlurryAndroid.SetLogEnabled (false);
		FireLaunchTestEvent ("1_3_Flurry_Start_Session");
	}

	public static void Init()
	{
		isIntialized = true;
	}

	void OnApplicationPause (bool isPausing) {
	}
    #region analytics functions

    /// <summary>
    /// Shorter overloads pass null for the missing category levels; nulls and empty strings are
    /// dropped later by CreateAndFireFlurryEvent.
    /// </summary>
    public static void FireAnalyticsEvent(string EventName, Dictionary<string, object> param)
	{
		FireAnalyticsEvent (EventName, null, null, null, param);
	}

	public static void FireAnalyticsEvent(string EventName, string Category, Dictionary<string, object> param)
	{
		FireAnalyticsEvent (EventName, Category, null, null, param);
	}

	public static void FireAnalyticsEvent(string EventName, string Category, string SubCategory, Dictionary<string, object> param)
	{
		FireAnalyticsEvent (EventName, Category, SubCategory, null, param);
	}

	public static void FireAnalyticsEvent(string EventName, string Category, string SubCategory, string SubSubCategory, Dictionary<string, object> param)
	{
		Utility.DebugLog ("<<Analytics Manager>> FireAnalyticsEvent");
		CreateAndFireFlurryEvent (EventName, Category, SubCategory, SubSubCategory, param);

		CreateGoogleAnalyticsEvent(EventName, Category, SubCategory, SubSubCategory, param);
	}

	static void CreateGoogleAnalyticsEvent(string EventName, string Category, string SubCategory, string SubSubCategory, Dictionary<string, object> param)
	{
	}

	static void CreateAndFireFlurryEvent(string EventName, string Category, string SubCategory, string SubSubCategory, Dictionary<string, object> param)
	{
		// Category levels go in first under fixed keys, then each non-null param value as its
		// ToString text; a param key equal to one of those keys, such as "Category", makes
		// Dictionary.Add throw ArgumentException.
		Dictionary<string, string> analytics_params = new Dictionary<string, string>();

		if (!string.IsNullOrEmpty(Category))
		{
			analytics_params.Add("Category", Category);
		}
		if (!string.IsNullOrEmpty(SubCategory))
		{
			analytics_params.Add("SubCategory", SubCategory);
		}
		if (!string.IsNullOrEmpty(SubSubCategory))
		{
			analytics_params.Add("SubSubCategory", SubSubCategory);
		}
		if (param != null && param.Count > 0) {

			foreach(string action in param.Keys)
			{
				if(param[action] != null)
					analytics_params.Add(action, param[action].ToString());
			}
		}
	}
    #endregion
	public static void FireLaunchTestEvent(string eventName)
	{
		Dictionary<string,object> LaunchParams = new Dictionary<string, object>();
		LaunchParams["ramSize"]= SystemInfo.systemMemorySize;
		LaunchParams["DeviceOS"]= SystemInfo.operatingSystem;
		LaunchParams["DeviceType"]= SystemInfo.deviceType;
			// True only while the flag for this name is unset, e.g. "1_1_Flurry_Set_Location"
			// fires "_firstLaunch1_1_Flurry_Set_Location" once, and the flag written just before
			// makes later calls do nothing.
			if(IsFirstLaunchEventTriggered(eventName))
			{
				SetFirstLaunchEvent(eventName);
				string events = "_firstLaunch" + eventName;
				FireAnalyticsEvent(events,LaunchParams);
			}
	}
	
	static bool IsFirstLaunchEventTriggered(string eventName)
	{
		if(!PlayerPrefs.HasKey( eventName ))
		{
			PlayerPrefs.SetInt(eventName, 0);
		}
		// Any stored value other than 1, including the 0 seeded above, counts as not yet fired.
		return PlayerPrefs.GetInt(eventName) == 1 ? false : true;
	}
	
	static void SetFirstLaunchEvent(string  eventName)
	{
		PlayerPrefs.SetInt(eventName, 1);
	}
}
