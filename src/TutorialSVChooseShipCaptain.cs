/*
 * A tutorial step that lets the player pick a ship and captain pair and type a name. On entry, and
 * only at the start of the ship-view tutorial, Enter builds a pop-up with one clickable item for
 * each entry of a colon-separated string. Execute runs each frame after that. It shows the
 * continue button only when the name field has text and the machine has a selected item, and it
 * pulses the placeholder's colour. Continue hands the name to the machine, unloads the pop-up,
 * starts the game load and saves the step as done.
 */
using System;
using System.Collections.Generic;
using System.Security;
using UnityEngine;
using UnityEngine.UI;

public class TutorialSVChooseShipCaptain : Framework.StateMachine.State
{
	#region declarations
	/// <summary>
	/// The owning tutorial machine, set in Enter; all listeners call back into it.
	/// </summary>
	TutorialStateMachine instance;
	public Animator animator;
	GameObject continueButton;
	GameObject buttonBackground;
	/// <summary>
	/// Overwritten for every item built, so after Enter these hold the last item's images.
	/// </summary>
	Image officerImageHead;
	Image officerImageBody;
	InputField inputField;
	Text placeHolderText;
	public Toggle allToggle;
	public Toggle noFLToggle;
	public Toggle PVPToggle;
	public Toggle noSVTggle;
	public Toggle noSys;
	/// <summary>
	/// Colours and period of the placeholder pulse in Execute.
	/// </summary>
	public Color colorStart = Color.green;
	public Color colorEnd = Color.black;
	public float duration = 0.3f;
	#endregion
	public override void Enter()
	{
		instance = (TutorialStateMachine)GetMachine<TutorialStateMachine>();
		base.Enter();
		STGameManager.Instance().TriggerTutorialEventForKongregate(STGameManager.TUTORIAL_TYPE.SHIP_VIEW.ToString(), "TutorialSVChooseShipCaptain", 2, false); //Kongregate

		// The pop-up is built only when no ship-view step is saved or only the intro video is
		// done. Otherwise inputField stays null and Execute does nothing.
		if (MainDriver.Instance()._tutManager.tutorialLastCompletedForShipView == string.Empty || MainDriver.Instance()._tutManager.tutorialLastCompletedForShipView == "INTROVIDEOCOMPLETE")
		{
			instance.getPlayerNameGO = (GameObject)GameObject.Instantiate(ResourceDatabase.Instance().GetPrefab("TutorialStepOne"));
			instance.getPlayerNameGO.transform.SetParent(MainDriver.Instance()._tutManager._tutorialGO.transform, false);

			Sprite[] shipImageSheet = ResourceDatabase.Instance().GetSpriteArray("PvPShips");


			buttonBackground = instance.getPlayerNameGO.transform.Find("PopUpBG/Scroll View/ContinueButton").gameObject;
			continueButton = instance.getPlayerNameGO.transform.Find("PopUpBG/Scroll View/Continue").gameObject;
			// Hidden until Execute sees both a typed name and a selected item.
			continueButton.SetActive(false);
			buttonBackground.SetActive(false);

			GameObject contentHolder = instance.getPlayerNameGO.transform.Find("PopUpBG/Scroll View/Viewport/Content").gameObject;
			inputField = instance.getPlayerNameGO.transform.Find("PopUpBG/Scroll View/InputField").GetComponent<InputField>();
			placeHolderText = inputField.transform.Find("Placeholder").GetComponent<Text>();
			string tutorialString = MVController.Instance().getTutorialInfo();
			char[] charSeparators = new char[] { ':' };
			// Each entry is "ship,officer"; for example "A,B:C,D" yields two items, with ship code
			// A and officer id B, then C and D.
			string[] twoPlayerInfoString = tutorialString.Split(charSeparators);

			for (int i = 0; i < twoPlayerInfoString.Length; i++)
			{
				GameObject newItem = GameObject.Instantiate(ResourceDatabase.Instance().GetPrefab("CapAndShip")) as GameObject;
				newItem.transform.SetParent(contentHolder.transform, false);
				Image shipImage = newItem.transform.Find("ShipImage").GetComponent<Image>();
				officerImageHead = newItem.transform.Find("OfficerImage/HeadImage").GetComponent<Image>();
				officerImageBody = newItem.transform.Find("OfficerImage/BodyImage").GetComponent<Image>();
				Text shipName = newItem.transform.Find("ShipName").GetComponent<Text>();
				Text officerName = newItem.transform.Find("OfficerName").GetComponent<Text>();
				string[] playerPart = twoPlayerInfoString[i].Split(',');
				// The item keeps its raw entry, such as "A,B", as its name.
				newItem.name = twoPlayerInfoString[i];
				string officerId = playerPart[1];
				SessionOfficerData sod = SessionOfficerSavedData.Instance().getOfficerData(officerId);
				shipName.text = SessionShipSavedData.Instance().getShipData(playerPart[0]).label;
				officerName.text = sod.label;
				officerImageHead.sprite = ResourceDatabase.Instance().GetIdleSprite(Const.HeadSpriteSheet(sod));
				officerImageBody.sprite = ResourceDatabase.Instance().GetSprite(Const.BodyIdleSpriteWithColor(sod.code));

				// The ship sprite is the one named with the ship code plus "_1". If several match,
				// the last one wins; if none match, the prefab's own sprite stays.
				for (int j = 0; j < shipImageSheet.Length; j++)
				{
					if (shipImageSheet[j].name == playerPart[0] + "_1")
					{
						shipImage.sprite = shipImageSheet[j];
					}
				}
				// Clearing first makes each click run exactly one handler.
				newItem.GetComponent<UnityEngine.UI.Button>().onClick.RemoveAllListeners();
				// The handler captures newItem, shipName and officerName from this loop pass, so
				// each item reports its own pair.
				newItem.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
				{
					SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC, false, false, 1f);
					this.instance.ClickedImage(newItem);
					Dictionary<string, object> values = new Dictionary<string, object>
						{
							{"Ship_name",shipName.text},
							{"Officer_name",officerName.text},

						};
					STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.SHIP_TUT_3, values);
				}
				);

			}

			continueButton.GetComponent<UnityEngine.UI.Button>().onClick.RemoveAllListeners();
			// The continue button only appears once both a name and a selection exist, so by then
			// SetShipAndCaptain receives a non-empty name.
			continueButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
			{

				SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM, false, false, 1f);
				MainDriver.Instance()._tutManager._tutorialGO.GetComponent<Image>().enabled = false;
				this.instance.SetShipAndCaptain(inputField.text);
				MainDriver.Instance().Unload(instance.getPlayerNameGO, false, true, 3f);
				instance.StartCoroutine(MainDriver.Instance().StartGameAfterGameinfoLoaded());
				instance.tutorialSessionData.SaveTutorialData("CHOOSESHIPCAP", true);
				TutorialCheck();

				Dictionary<string, object> values = new Dictionary<string, object>
						{
							{"Current_level",Hud.Instance()._currentLevel},
						};
				STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.NAME_EDIT, values);
				STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.SHIP_TUT_4, values);

			});
		}
	}

	public override void Execute()
	{
		// Null whenever Enter skipped building the pop-up.
		if (inputField != null)
		{
			if (string.IsNullOrEmpty(inputField.text))
			{
				continueButton.SetActive(false);
				buttonBackground.SetActive(false);

			}
			// If there is a name but nothing is selected yet, neither branch runs and the button
			// keeps its hidden state.
			if (!string.IsNullOrEmpty(inputField.text) && instance.previousSelectedGO != null)
			{
				continueButton.SetActive(true);
				buttonBackground.SetActive(true);
			}

			// PingPong moves between 0 and duration, so t runs from 0 to 1 and back. With duration
			// 0.3 at time 0.45, PingPong gives 0.15 and t is 0.5, halfway from green to black.
			float t = Mathf.PingPong(Time.time, duration) / duration;
			placeHolderText.color = Color.Lerp(colorStart, colorEnd, t);
		}
	}
	public override void Exit()
	{
		base.Exit();
	}
	public void TutorialCheck()
	{
	}
}
