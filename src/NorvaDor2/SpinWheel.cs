/*
 * Handles the reward wheel: BuySpinWheel pays dilithium for an extra spin, and OnFinishSpinning
 * grants the prize for the segment the wheel stopped on. Buying raises COUNTER_QUARK and sets
 * Hud.isBuySpin; finishing a spin lowers the counter, reads the flag to tag the analytics event as
 * free or purchased, then clears it. Resource prizes also spawn an icon that waits for any open
 * popup to close before flying to its HUD bar. Shared state lives on the Hud singleton, and the
 * final step saves common data.
 */
namespace NorvaDor2{

	using UnityEngine;
	using UnityEngine.UI;
	using System.Collections;
	using System.Collections.Generic;

	public class SpinWheel : MonoBehaviour
	{

		public Transform elementTransform;

		/// <summary>
		/// number is the wheel segment; each pair of segments maps to one reward and 8 alone gives
		/// dilithium, e.g. 7 grants researchBaseValue research and flies a research icon. Numbers
		/// outside 0 to 10 grant nothing and leave amount 0 and an empty type.
		/// </summary>
		public void OnFinishSpinning(int number)
		{
			SoundManager.Instance ().playSound (SoundManager.SOUND_ID.SFX_MISSION_SUCCESS, false, false, 1f);

			string type = string.Empty;
			int amount = 0;
			Hud hud = Hud.Instance ();

			hud.COUNTER_QUARK--;
			hud.UpdateNotificationCounter ();

			bool showNormalPopup = false;

			switch (number) {
			case 0:
			case 3:
					amount = hud.xpBasevalue;
					hud.UpdateRewardsXP(amount);
					type = "XP";
				break;
			case 7:
			case 9:
					amount = hud.researchBaseValue;
					// The position of amount selects the resource: command first, research second,
					// power third, dilithium fourth.
					hud.UpdateResources (0, amount, 0, 0, false, true, false, true);
					moveRewardToHUD (RewardType.RESEARCH);
					type = "research";
				break;
			case 2:
			case 10:
					amount = hud.commandBaseValue;
					hud.UpdateResources (amount, 0, 0, 0, false, true, false, true);
					moveRewardToHUD (RewardType.COMMAND);
					type = "Command";
				break;
			case 1:
			case 4:
					amount = hud.powerBaseValue;
					hud.UpdateResources (0, 0, amount, 0, false, true, false, true);
					moveRewardToHUD (RewardType.POWER);
					type = "Power";
				break;
			case 5:
			case 6:
					amount = hud.probeBaseValue;
					// XP and probe prizes are applied without a flying icon, since moveRewardToHUD
					// has no sprite for them.
					hud.IncreaseProbeCountFromReward(amount);
					type = "Probe";
				break;
			case 8:
					amount = hud.dilithiumBaseValue;
					hud.UpdateResources (0, 0, 0, amount, false, true, false, true);
					moveRewardToHUD (RewardType.DILITHIUM);
					type = "Dilithium";
				break;
			}
			SoundManager.Instance ().playSound (SoundManager.SOUND_ID.SFX_DABO_ITEM, false, false, 1f);

			if (!showNormalPopup) {
				StartCoroutine (ShowRewardPopUp (amount, type));

				// log Analytics
				Dictionary<string, object> analyticsDict = new Dictionary<string, object>()
				{
					{ "Current_level", Hud.Instance()._currentLevel},
					{ "Reward_Type", type}			
				};

				STAnalytics.EVENT_NAME eventName = STAnalytics.EVENT_NAME.DABOWHEEL_FREE_SPIN;
				// isBuySpin is set by BuySpinWheel and cleared at the end of this method, so it
				// only marks the spin just purchased.
				if (Hud.Instance ().isBuySpin) {
					eventName = STAnalytics.EVENT_NAME.DABOWHEEL_PURCHASE_SPIN;
				}

				STAnalytics.Instance ().OnLogEvent (STAnalytics.ANALYTICS_TYPE.ALL, eventName, analyticsDict);
			}

			if (Hud.Instance ().COUNTER_SPIN == 1) {
				Hud.Instance ().CheckSpinWheelCount (true);
			}  

			// Closing and buying again are re-enabled only after the result is handled.
			Hud.Instance ().go_closeButton.transform.GetComponent<Button> ().interactable = true;
			Hud.Instance ().spinCostObject.SetActive (true);

			Hud.Instance ().isBuySpin = false;
			SessionCommon.Instance().UpdateAllCommonDataToHash();
		}

		private void moveRewardToHUD(RewardType type)
		{
			GameObject bonusGO = new GameObject ("SpinWherelRewardFly", typeof(Image));
			Sprite rewardSprite = null;
			switch (type) {
			case RewardType.XP:
				break;
			case RewardType.RESEARCH:
				rewardSprite = ResourceDatabase.Instance ().GetSprite ("researchIcon");
				break;
			case RewardType.COMMAND:
				rewardSprite = ResourceDatabase.Instance ().GetSprite ("commandIcon");
				break;
			case RewardType.DILITHIUM:
				rewardSprite = ResourceDatabase.Instance ().GetSprite ("dilithiumIcon");
				break;
			case RewardType.POWER:
				rewardSprite = ResourceDatabase.Instance ().GetSprite ("powerIcon");
				break;
			case RewardType.PROBE:
				break;
			default:
				break;
			}

			// Without a sprite or HUD target the icon is not placed or animated.
			if (rewardSprite != null) {
				Transform rewardTarget = GetTargetGameObject (type);
				if (rewardTarget) {
					bonusGO.GetComponent<Image> ().sprite = rewardSprite;
					bonusGO.transform.SetParent (Hud.Instance ().transform);
					bonusGO.transform.localScale = Vector3.one * 0.8f;
					bonusGO.transform.position = transform.position;
					StartCoroutine (MoveObjectToTarget (bonusGO, rewardTarget, 0.8f));
				}
			}
		}

		/// <summary>
		/// The icon stays hidden 0.8 s, then for as long as a popup is open, so it flies only after
		/// the reward popup is dismissed.
		/// </summary>
		private IEnumerator MoveObjectToTarget (GameObject source, Transform target, float duration)
		{
			source.SetActive (false);
			yield return new WaitForSeconds (0.8f);
			while (PopUp.Instance()._popupObject != null) {
				yield return new WaitForEndOfFrame ();
			}
			source.SetActive (true);
			// The real destination is a sibling named flysourcedestinationObj under the bar's
			// parent; once the tween ends the icon is destroyed and that parent bumps.
			target = target.transform.parent.Find ("flysourcedestinationObj").transform;
			if (source != null && target != null && duration > 0) {
				TweenAnimationManager.Instance ().MoveObjectToTarget (source.transform, target.position,
					duration, delegate() {
						Object.Destroy (source);
						TweenAnimationManager.Instance ().LoopBump (target.parent.transform,
							false, Vector3.one, Vector3.one * 0.8f);
					}, 0);
			}
		}

		private Transform GetTargetGameObject(RewardType type)
		{
			switch (type) {
				case RewardType.COMMAND:
					return Hud.Instance()._commandBar.transform;
				case RewardType.DILITHIUM:
					return Hud.Instance().DilithiumCountText.transform;
				case RewardType.POWER:
					return Hud.Instance()._powerBar.transform;
				case RewardType.RESEARCH:
					return Hud.Instance()._researchBar.transform;
				default:
					return null;
			}
		}

		IEnumerator ShowRewardPopUp(int rewardchips, string description)
		{
			yield return new WaitForSeconds(0.5f);
			// Message is the localized win title, amount and type, e.g. "<title> 50 Power".
			PopUp.Instance().CreateAlertWithOneButtonSpin("CONGRATULATION_TITLE", LocalizationManager.Instance.GetText ("WIN_TITLE") +" "+ rewardchips+" "+ description, "OK");
		}

		public void BuySpinWheel()
		{
			Hud hud = Hud.Instance ();
            // The price comes from master values each call, and the same figure is checked,
            // charged and logged.
            int addtionalCost = MVController.Instance().getMasterValueBasedOnKey("DaboWheelPaidSpinCost");
			// With too little dilithium only the shortage popup appears and no counters or flags
			// change.
			if (Hud.Instance()._CollectibleDilithium < addtionalCost) {
				// not enough resource
				Hud.Instance().ShowInsufficientResourcePopup (0, 0, 0, addtionalCost);

			} else {
				hud.COUNTER_QUARK++;
				hud.UpdateNotificationCounter ();            
				hud.isBuySpin = true;
				hud.UpdateResources (0, 0, 0, addtionalCost, true, false, false, true);
				hud.SpinWheelButton.interactable = true;
				hud.spinCostObject.SetActive (false);
				SoundManager.Instance ().playSound (SoundManager.SOUND_ID.SFX_AM_GENERIC_COLLECTION, false, false, 1f);

				// log Analytics
				Dictionary<string, object> analyticsDict = new Dictionary<string, object>()
				{
					{ "Current_level", Hud.Instance()._currentLevel},
					{ "Dilithium_Cost", addtionalCost}			
				};

				STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.DABOWHEEL_PURCHASE, analyticsDict);                
			    STGameManager.Instance().TriggerEconamyTransactionEvents("Dabo_Wheel_Purchase", "+1 Spin", addtionalCost, 0, 0,0,null,"Dabo Wheel");

            }
		}
			
		private void KillMe()
		{
			if (gameObject != null) {
				Destroy (gameObject);
			}
		}
		private void TriggerSpinWheelAnalyticsEvent(STAnalytics.EVENT_NAME eventName)
		{
		}
	}
}
