/*
 * Keeps one healing timer per officer id in a shared dictionary, filled from the saved session
 * state and the static officer table, and heals officers when their timers run out. Init fills the
 * dictionary, then CheckAllOfficerHealthAndStartHealing creates timers for injured officers, saves
 * their finish times, and sets the run flag. Update then finishes at most one expired timer per
 * frame: it restores full health, frees any sick bay bed, saves the officer and clears the entry.
 * Clearing the run flag makes Update pause every timer until the flag is set again.
 */
using System.Collections.Generic;
using UnityEngine;

public class OfficerHealingManager : MonoBehaviour {

	private static OfficerHealingManager _instance = null;
	/// <summary>
	/// Maps an officer id to that officer's active Timer, or to null when the officer is not
	/// healing; finished entries are set to null, not removed.
	/// </summary>
	private Dictionary <string, Timer> allOfficerDict;
	/// <summary>
	/// False while the dictionary is being rebuilt; in that state Update skips processing and
	/// GetRemainingHealingTimer returns -1.
	/// </summary>
	private bool isOfficerDictionaryInitialized =false;
	private bool shouldRunTimer = false;
	private bool isHealingTimerPaused = false;

	/// <summary>
	/// Found lazily on the object named MainDriver; if no such object exists, GameObject.Find
	/// returns null and GetComponent throws.
	/// </summary>
	public static OfficerHealingManager Instance()
	{
		if (_instance == null)
			_instance = GameObject.Find ("MainDriver").GetComponent<OfficerHealingManager> ();

		return _instance;
	}

	/// <summary>
	/// Must run before any public lookup, since those read allOfficerDict without a null check;
	/// calling it again overwrites existing entries.
	/// </summary>
	public void Init()
	{
		if (allOfficerDict == null)
			allOfficerDict = new Dictionary<string, Timer> ();
		foreach (string officerId in SessionOfficerSavedData.Instance ().GetAllOfficersHashtable ().Keys)
		{
			SessionOfficerData sessionOfficerData = SessionOfficerSavedData.Instance ().getOfficerData (officerId);	
			OfficerDataStruct officerData = GameInfoController.Instance ().GetOfficerDataDict () [officerId];

			// An officer at zero health gets a timer only while in the sick bay with a saved
			// finish time; otherwise the entry is null.
			if (sessionOfficerData.health == 0) {
				if (!allOfficerDict.ContainsKey(officerId))
				{
					if (sessionOfficerData.finishHealTime > 0 && sessionOfficerData.isInSickBay == true) {
						Timer healingTimer = new Timer (officerData.healingCost.time * 60, 1, sessionOfficerData.finishHealTime);
						allOfficerDict.Add (officerId, healingTimer);
					} else
						allOfficerDict.Add (officerId, null);
				}
				else {
					if (sessionOfficerData.finishHealTime > 0 && sessionOfficerData.isInSickBay == true) {
						Timer healingTimer = new Timer (officerData.healingCost.time * 60, 1, sessionOfficerData.finishHealTime);
						allOfficerDict [officerId] = healingTimer;
					} else
						allOfficerDict [officerId] = null;
				}

			} else {
				if (!allOfficerDict.ContainsKey (officerId)) {
					allOfficerDict.Add (sessionOfficerData.code, null);
				} else {
					if (sessionOfficerData.health < sessionOfficerData.maxHealth) {
						// If the health implied by the current timer already equals the saved
						// health, the existing timer is kept.
						if (GetCurrentHealthFromAutoHeal (officerId) == sessionOfficerData.health)
							continue;
						// Duration scales with missing health: healingCost.time 10 gives 600, so
						// maxHealth 100 and health 40 give 600 / 100 * 60 = 360.
						Timer healingTimer = new Timer (officerData.healingCost.time * 60 / sessionOfficerData.maxHealth * (sessionOfficerData.maxHealth - sessionOfficerData.health), 1);
						allOfficerDict [officerId] = healingTimer;
					}
				}
			}
		}
		CheckAllOfficerHealthAndStartHealing ();
	}

	private void CheckAllOfficerHealthAndStartHealing()
	{
		isOfficerDictionaryInitialized = false;
		// New timers are collected here because allOfficerDict cannot be changed while it is being
		// enumerated.
		Dictionary<string, Timer> officersOverrideTimer = new Dictionary<string, Timer> ();
		foreach(KeyValuePair<string, Timer> entry in  allOfficerDict)
		{
			string officerId = entry.Key;
			SessionOfficerData sessionOfficerData = SessionOfficerSavedData.Instance ().getOfficerData (officerId);
			// Qualifies when partly injured, or when healing inside the sick bay; zero health
			// outside the sick bay does not qualify.
			if ((sessionOfficerData.health > 0 && sessionOfficerData.health < sessionOfficerData.maxHealth) || ((sessionOfficerData.isHealing == true) && (sessionOfficerData.isInSickBay == true)))
			{
				OfficerDataStruct officerData = GameInfoController.Instance ().GetOfficerDataDict () [sessionOfficerData.code];
				Timer healingTimer = new Timer (officerData.healingCost.time * 60 / sessionOfficerData.maxHealth * (sessionOfficerData.maxHealth - sessionOfficerData.health), 1);
				// A saved finish time takes priority over the duration computed from missing
				// health.
				if (sessionOfficerData.finishHealTime > 0) {
					healingTimer = new Timer (1, 1, sessionOfficerData.finishHealTime);
				}
				officersOverrideTimer.Add (officerId, healingTimer);
				// The saved finish time comes from the timer already in the dictionary if there is
				// one, so the saved value matches the timer Update will check.
				sessionOfficerData.finishHealTime = (entry.Value != null ? entry.Value : healingTimer).getFinishTime ();
				SessionOfficerSavedData.Instance ().UpdateOfficerData (sessionOfficerData);
			}
		}
			
		// Only empty entries take a new timer; running timers are left untouched.
		foreach (KeyValuePair<string, Timer> entry in officersOverrideTimer) {
			if (allOfficerDict [entry.Key] == null)
				allOfficerDict [entry.Key] = entry.Value;
		}
		officersOverrideTimer.Clear ();
		officersOverrideTimer = null;
		isOfficerDictionaryInitialized = true;
		ResumeHealingTimer ();
	}
	
	private void Update()
	{
		if (shouldRunTimer)
		{
			if (isOfficerDictionaryInitialized) {
				// Timers paused while the run flag was off are resumed on the first frame after it
				// is set again.
				if (isHealingTimerPaused)
					ResumeAllOfficerHealingTimer ();
				if (allOfficerDict != null) {
					foreach (string officerKeys in allOfficerDict.Keys) {
						if (allOfficerDict [officerKeys] != null)
						{
							Timer currentTimer = allOfficerDict [officerKeys];
							if (currentTimer != null) {
								// A timer counts as finished when no time remains or when
								// FinishOfficerTimer has flagged it.
								if (currentTimer.getRemainingTime () <= 0 || currentTimer.isTimerCompleted == true) {
									SessionOfficerData sessionOfficerData = SessionOfficerSavedData.Instance ().getOfficerData (officerKeys);
                                  
									sessionOfficerData.health = sessionOfficerData.maxHealth;
                                    sessionOfficerData.isHealing = false;

									// Called before isInSickBay is cleared, so an officer leaving
									// the sick bay is not patched in the ship view.
									HealPlayerInShipAfterAutoHeal(officerKeys);

									if (sessionOfficerData.isInSickBay) {
										sessionOfficerData.isInSickBay = false;
										sessionOfficerData.shipAssigned = string.Empty;
										MainDriver.Instance ().UpdateSickBayBedCount (-1);
									}
									sessionOfficerData.finishHealTime = 0;
									// The check ignores case, so any job whose name contains
									// "sickbay" is cleared.
									if (sessionOfficerData.jobAssigned.ToLower ().Contains ("sickbay")) {
										sessionOfficerData.jobAssigned = string.Empty;
									}
									SessionOfficerSavedData.Instance ().UpdateOfficerData(sessionOfficerData);
									currentTimer.isTimerCompleted = true;
									currentTimer.Destroy ();
									currentTimer = null;
									allOfficerDict [officerKeys] = null;
									Hud.Instance ().RefreshOfficerStore (true);

									// Writing to the dictionary while enumerating its Keys
									// invalidates the enumerator, so only one officer completes
									// per frame and the others complete on later frames.
									break;
								}
							}
						}
					}
				}
			}
		} else {
			// Pauses the timers only once per stop, because isHealingTimerPaused is set
			// afterwards.
			if (!isHealingTimerPaused && isOfficerDictionaryInitialized) {
				PauseAllOfficerHealingTimer ();
			}
		}
	}

	private void HealPlayerInShipAfterAutoHeal(string officerCode) {
		SessionOfficerData sessionOfficerData = SessionOfficerSavedData.Instance ().getOfficerData (officerCode);
		if (MainDriver.Instance().IsInShipView() && !sessionOfficerData.isInSickBay) {

			SVPlayerStateMachine player = SVPlayerManager.Instance ().getPlayer (officerCode);
			if (player != null) {
				player.health = player.maxHealth;	
				player.isHealing = false;
				player.EnableOrDisableSickIcon (false);
			}
		}
	}

	/// <summary>
	/// If officer is moved out of sickbay by player, then resets the count in the allOfficerDict
	/// for the officer
	/// </summary>
	public void UpdateSickBayOfficerInDictionary(SessionOfficerData officerData)
	{
		string officerCode = officerData.code;
		if (allOfficerDict.ContainsKey (officerCode)) {
			OfficerDataStruct officerData1 = GameInfoController.Instance ().GetOfficerDataDict () [officerCode];
			Timer healingTimer = allOfficerDict [officerCode];
			if (healingTimer != null) {
				healingTimer.Destroy ();
				healingTimer = null;
			}
			// Replaces any timer with one sized from the current health;
			// CheckAllOfficerHealthAndStartHealing then keeps it because the entry is not null.
			// Codes not in the dictionary are ignored.
			allOfficerDict [officerCode] = new Timer(officerData1.healingCost.time * 60 / officerData.maxHealth * (officerData.maxHealth - officerData.health), 1);
			SessionShipSavedData.Instance ().RemoveOfficerFromShip (officerCode);
			CheckAllOfficerHealthAndStartHealing ();
		}
	}

	public void SpeedUpOfficerHealing(string officerCode, bool isFromShipView = false)
	{
		Hud.Instance ().OfficerHealingSpeedUpPopup (officerCode, isFromShipView);
	}

	/// <summary>
	/// Price is the whole number of minutes left, at least 1: a remaining value of 150 gives 2, and
	/// 30 gives 0, so the price stays 1. The code must have a timer that is not null.
	/// </summary>
	public int GetPlayerHealingSpeedUpCost(string code)
	{
		int price = 1;
		Timer currentTimer = allOfficerDict [code];
		if  ((currentTimer.m_finishTime - currentTimer.getCurrentTime() )/ 60 >=  1) {
			price =(currentTimer.m_finishTime - currentTimer.getCurrentTime ()) / 60;
		}
		return price;
	}
		
	/// <summary>
	/// Gives back current healing timer of the officer from the dictionary
	/// </summary>
	/// <returns>Remaining healing time, -1 if officer does not exist in the dictionary and understandably not
	/// healing</returns>
	/// <param name="officerCode">Officer code.</param>
	public int GetRemainingHealingTimer(string officerCode)
	{
		if (!isOfficerDictionaryInitialized)
			return -1;
		if (allOfficerDict.ContainsKey (officerCode) && allOfficerDict [officerCode] != null)
		{
			if (allOfficerDict [officerCode].isTimerCompleted)
				return 0;
			// A completed timer reports 0 until Update clears its entry.
			return allOfficerDict [officerCode].getRemainingTime ();
		}
		return -1;
	}

    public bool IsThisOfficerAlreadyHealing(string code)
	{
		// Also true for a completed timer that Update has not cleared yet.
		if (allOfficerDict.ContainsKey (code) && allOfficerDict [code] != null)
			return true;
		return false;
	}
    
	public Timer GetTimer (string code)
	{
			// Throws KeyNotFoundException for unknown codes and returns null for officers who are
			// not healing.
			return allOfficerDict [code];
	}

	public void ResumeHealingTimer()
	{
		// Sets only the flag; Update resumes the paused timers on the next frame.
		shouldRunTimer = true;
	}

	public void PauseHealingTimer()
	{
		// Before stopping, saves each healing officer's health as derived from timer progress, so
		// partial healing is kept.
		foreach (KeyValuePair<string, Timer> timerEntries in allOfficerDict) { 
			if (timerEntries.Value != null) {
				SessionOfficerData sessionOfficerData = SessionOfficerSavedData.Instance ().getOfficerData (timerEntries.Key);
				sessionOfficerData.health = GetCurrentHealthFromAutoHeal (sessionOfficerData.code);
				SessionOfficerSavedData.Instance ().UpdateOfficerData (sessionOfficerData);
			}
		}
		shouldRunTimer = false;
	}

	public void PauseAllOfficerHealingTimer()
	{
		foreach (KeyValuePair<string, Timer> timerEntries in allOfficerDict) {
			if (timerEntries.Value != null) {
				timerEntries.Value.Pause ();
			}
		}
		isHealingTimerPaused = true;
	}

	public void ResumeAllOfficerHealingTimer()
	{
		foreach (KeyValuePair<string, Timer> timerEntries in allOfficerDict) {
			if (timerEntries.Value != null) {
				if (timerEntries.Value.isTimerPaused ())
					timerEntries.Value.Resume ();
			}
		}
		isHealingTimerPaused = false;
	}

	/// <summary>
	/// Marking the timer complete and moving its finish time to now makes Update apply the full
	/// heal on the next frame.
	/// </summary>
	public void FinishOfficerTimer(string code)
	{
		Timer tempTimer = allOfficerDict [code];
		if(tempTimer != null){
			tempTimer.isTimerCompleted = true;
			tempTimer.m_finishTime = tempTimer.getCurrentTime (); 
			allOfficerDict [code] = tempTimer;
		}
	}

	private int GetCurrentHealthFromAutoHeal(string officerCode)
	{
		SessionOfficerData sessionOfficerData = SessionOfficerSavedData.Instance ().getOfficerData (officerCode);
		OfficerDataStruct officerData = GameInfoController.Instance ().GetOfficerDataDict () [officerCode];
		int remainingTime = GetRemainingHealingTimer (officerCode);
		if (remainingTime < -1)
			remainingTime = -1;
		// Health comes from elapsed time over the full duration: with 600 total, 150 remaining and
		// maxHealth 100, the result is (1 - 150/600) * 100 = 75. A remaining value of -1 gives
		// about 100.17, which truncates to 100.
		float currentPercentage =  (1f - (1f / (officerData.healingCost.time * 60)) * remainingTime) * sessionOfficerData.maxHealth;
		return (int)currentPercentage;
	}
}

/// <summary>
/// Pairs an officer's session data with an optional healing timer; a null oTimer leaves timer null,
/// and a non-Timer object throws on the cast.
/// </summary>
public class OfficerWithHealingTimer {
	public SessionOfficerData officerData;
	public Timer timer; 
	public OfficerWithHealingTimer(SessionOfficerData od, object oTimer) 
	{
		officerData = od;
		if (oTimer != null)
			timer = (Timer)oTimer;
	}
}
