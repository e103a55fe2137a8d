/*
 * Runs the away-mission combat HUD. It handles the four diagonal move buttons, the attack toggle,
 * ending a turn, quitting through a confirmation popup, and reloading the mission scene. Most
 * handlers first read state held by singletons (PopUp, PlayerManager, AMManager) and return early
 * when a popup is open or an animation is playing. Quit calls ShowConfirmationPopUp, which wires
 * listeners onto the popup's buttons. Its confirm path starts YesButtonAction, which beams players
 * out, waits, unloads asset bundles and moves the mission state machine into its quit state. The
 * class also moves the player info HUD between this canvas and a challenge popup, slides the
 * current player toward a fixed point while bStartAnim is set, and shows a reattack countdown with
 * a sliding banner.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;

public class HUDUI : MonoBehaviour 
{	
	/// <summary>
	/// Cached instance, filled lazily by Instance() from the object named "CombatCanvas"; the shown
	/// code assigns it nowhere else.
	/// </summary>
	private static HUDUI 			hudUI;
	public GameObject 				moveDirectionPanel;
	public Animator 				objectiveAnim;

	private GameObject 				hudDown;

	/// <summary>
	/// World position that Update pulls the current player toward while bStartAnim is true.
	/// </summary>
	private Vector3 				destPos = new Vector3(7.5f, -1.5f, 0);
	/// <summary>
	/// Lerp factor per second, not a fixed speed: at 50 fps each frame covers 2 × 0.02 = 4% of the
	/// remaining distance.
	/// </summary>
	private float speed = 2f;
	
	/// <summary>
	/// Set by callers to start the slide in Update; Update clears it once the player is within 0.1
	/// units of destPos.
	/// </summary>
	public bool 					bStartAnim;
	
	//Button icon has to be green instead of blue while tutorial
	public Sprite _greenButton;
	public RuntimeAnimatorController _greenButtonAnimController;

	//FOR reattack timer
	public Text autoFadeoutTimerText;
	public Text attackAgainInstructionText;
	/// <summary>
	/// Center anchor for the reattack banner: the entry and exit points are computed in its local
	/// space, and HideReattackTimer puts the text back here.
	/// </summary>
	public Transform centralPoint;
		
	/// <summary>
	/// Requires an object named "CombatCanvas" carrying this component in the loaded scene the
	/// first time it is called.
	/// </summary>
	public static HUDUI Instance()
	{
		if (hudUI == null)
		{
			hudUI = GameObject.Find("CombatCanvas").GetComponent<HUDUI> ();
		}

		return hudUI;
	}
	
	// Use this for initialization
	void Start () 
	{
		// Replaces any inspector value with the DirectionButtonPanel found under CombatCanvas.
		moveDirectionPanel 		= GameObject.Find("CombatCanvas").transform.Find("DirectionButtonPanel").gameObject;
		// Turning the resource panel's parent off and then on leaves it active but runs the
		// disable and enable callbacks of its components.
		Hud.Instance().go_ResourcePanel.transform.parent.gameObject.SetActive(false);
		Hud.Instance().go_ResourcePanel.transform.parent.gameObject.SetActive(true);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(bStartAnim)
		{
			Transform player 				= PlayerManager.Instance().currentPlayerGO.transform;
			// Lerp only closes a fraction of the gap each frame, so the player never lands exactly
			// on destPos; the 0.1 threshold is what ends the slide.
			if (Vector3.Distance(player.position, destPos) >= 0.1f) 
			{
				player.position 			= Vector3.Lerp(player.position, destPos, speed * Time.deltaTime);
			} 
			else 
			{
				bStartAnim 					= false;
			}
		}
	}

	Vector3 prevPos;
	/// <summary>
	/// Stops any pending WaitForPopUpAnimationComplete so a late move onto the popup cannot undo
	/// this one. It then puts the HUD back under this canvas at sibling index 2, which sets its
	/// draw order among the canvas children.
	/// </summary>
	public void MovePlayeInfoHUDToOrigin()
	{
		if (popupAnimCompleteCoroutine != null) 
		{
            StopCoroutine(popupAnimCompleteCoroutine);
		}

		AwayMissionPlayerInfoHud playerHUD 	= AwayMissionPlayerInfoHud.Instance();
		playerHUD.transform.SetParent(this.transform);
		playerHUD.transform.SetSiblingIndex(2);
	}

	/// <summary>
	/// Handle of the last delayed move; it stays null until BringPlayerInfoHUDToFrontLayer first
	/// runs.
	/// </summary>
	Coroutine popupAnimCompleteCoroutine;
	// avoiding code duplication here 
	//Had to do this way 
	//could not find any other method to check if tween has completed for show popup , show popups can happen frem multiple ios
	public void BringPlayerInfoHUDToFrontLayer()
	{
        popupAnimCompleteCoroutine = StartCoroutine(WaitForPopUpAnimationComplete());
	}

    /// <summary>
    /// Waits 0.5 s for the popup tween, then looks the popup up by name. If no "ChallengePopup"
    /// exists yet, the HUD stays where it is. Otherwise it becomes the popup's second child, drawn
    /// after the first.
    /// </summary>
    IEnumerator WaitForPopUpAnimationComplete()
    {
        yield return new WaitForSeconds(0.5f);
        GameObject challengePopup       = GameObject.Find("ChallengePopup");
        if (challengePopup != null)
        {
            AwayMissionPlayerInfoHud playerHUD = AwayMissionPlayerInfoHud.Instance();
            playerHUD.transform.SetParent(challengePopup.transform);
            playerHUD.transform.SetSiblingIndex(1);
        }
    }

	//button callback
	public void ambienceEffect()
	{
	}

	/// <summary>
	/// Same steps as LoadCombat plus a tap sound: free unreferenced assets, enable the common HUD,
	/// record the target scene on MainDriver, hide the loading hint, then start the async load.
	/// </summary>
	public void RestartScene()
	{
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC);
		Resources.UnloadUnusedAssets();
		
		Hud.Instance().enableCommonHudCanvas(true);
		MainDriver.Instance().sceneLoading = Const.SCENE.AwayMission.ToString();
		MainDriver.Instance().setLoadingHint(0);
		SceneManager.LoadSceneAsync(Const.SCENE.AwayMission.ToString());
	}
	
	/*
	 * Load the AwayMissionCombat
	 */
	public void LoadCombat()
	{
		Resources.UnloadUnusedAssets();

		Hud.Instance().enableCommonHudCanvas(true);	
		MainDriver.Instance().sceneLoading = Const.SCENE.AwayMission.ToString();

		//forcefully hiding the loading hint on AM scene load
		MainDriver.Instance().setLoadingHint(0);

		SceneManager.LoadSceneAsync(Const.SCENE.AwayMission.ToString());
	}
	

	public void Quit()
	{
		//As of now the following cases we cant press quit button
		//1) rewards popup is shown , We are closing it without touching close button with the help of EventTrigger component 
		//2) We are already in the beamout/quit state
		//3) attack animation is playing , at this point we must not allow player have to wait to make the move
		//4) Someother popup is shown ,this may occur when tutorial popup shows somemore instructions
		//5a) any skill popup shows up not it wont hit any if conditions ,popups are created via prefab now
		if(AMManager.Instance().isRewardsPopupShown)
		{
			return;
		}
		if(AMManager.Instance().IsBeamOutFromAM())
		{
			return;
		}
		if(PlayerManager.Instance().isAttackAnimRunning())
		{
			return;
		}
		if(PopUp.IsPopupExists())
		{
			return;
		}
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC);
		// Reached only when none of the guards above apply; always opens the three-button layout.
		ShowBeamOutPopup();

		//THIS IS SO THAT WE CAN CLOSE THIS POPUP WHEN ESC IS PRESSED
		ExitTheGame.Instance().RemoveActionFromList(Instance().Quit);
	}
	
	public void ShowBeamOutPopup()
	{
		// The title and description can still be swapped inside ShowConfirmationPopUp when the
		// mission is in its win state.
		ShowConfirmationPopUp("ALERT_TITLE", "POPUP_MISSION_ABORT", 3);
	}

	/// <summary>
	/// Builds the popup through PopUp, then reads the buttons back from its _popupObject by child
	/// path and attaches click handlers. noofButtons == 3 and every other value lead to different
	/// button layouts.
	/// </summary>
	void ShowConfirmationPopUp(string title, string description, int noofButtons = 2)
	{


		// Win state (win/lose flag set, rewards not yet shown): beam-out text and looping music
		// replace the abort text. The listeners check the same condition again at click time, so
		// they act on the state at that moment.
		if (AMManager.Instance().showWinLoosePopup && !AMManager.Instance().isRewardsPopupShown)
		{
			title = "TITLE_BEAMOUT";
			description = "POPUP_ALL_MISSIONS_COMPLETED";
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.MUSIC_LOOP_BEAM_OUT, true);
		}

		PopUp.Instance().CreatePopUp (noofButtons, title, description, "UI_CONTINUE", "UI_CLOSE", "TITLE_BEAMOUT", null);

		GameObject _alertObj 				= PopUp.Instance ()._popupObject;
		Button buttonYes 					= null; 
		Button buttonNo 					= null;

		if (noofButtons == 3) 
		{
			// Button3 is hidden, so the three-button layout shows two buttons: Button2 confirms
			// and Button1 closes.
			if(_alertObj.transform.Find("Panel/Button3") != null)
			{
				Button _button 				= _alertObj.transform.Find("Panel/Button3").GetComponent<Button>(); 
				_button.gameObject.SetActive(false);
			}
			buttonYes 						= _alertObj.transform.Find("Panel/Button2").GetComponent<Button>();
			buttonNo 						= _alertObj.transform.Find("Panel/Button1").GetComponent<Button>(); //close button

			// Clears whatever listeners the buttons already carry, so each click runs only the
			// handlers added below.
			buttonYes.onClick.RemoveAllListeners();
			buttonNo.onClick.RemoveAllListeners();

			// Win state: stop sounds, close the popup, enter the mission success state and send
			// tutorial and beam-out analytics. Otherwise it sends abort analytics and starts the
			// beam-out coroutine.
			buttonYes.onClick.AddListener(() => {
				if (AMManager.Instance().showWinLoosePopup && !AMManager.Instance().isRewardsPopupShown)
				{
					SoundManager.Instance().stopAllSounds();
				}
                PopUp.Instance().SetPopupExistsStatus(false);
                PopUp.Instance().Destroy();
				if (AMManager.Instance().showWinLoosePopup && !AMManager.Instance().isRewardsPopupShown)
				{
					AMManager.Instance().amsm.ChangeState<AMStateMissionSuccess>();
					if(!MainDriver.Instance().IsAwayMissionTutorialCompleted())
					{
						STAnalytics.EVENT_NAME ename = STAnalytics.EVENT_NAME.MISSION1_TUT_18;
						// int.Parse throws if the saved value is not an integer. Mapping: 0 or
						// less gives MISSION1_TUT_18, 1 gives MISSION2_TUT_23, 2 gives
						// MISSION3_TUT_12, and 3 or more keeps the MISSION1_TUT_18 default.
						int setIndex = int.Parse(TutorialSessionSavedData.Instance().GetTutorialData("NOOFTUTMAPFINISHED").ToString());
						if(setIndex < 1)
							ename = STAnalytics.EVENT_NAME.MISSION1_TUT_18;
						else if(setIndex < 2)
							ename = STAnalytics.EVENT_NAME.MISSION2_TUT_23;
						else if(setIndex < 3)
							ename = STAnalytics.EVENT_NAME.MISSION3_TUT_12;

						STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(ename);
					}
					STGameManager.Instance().TriggerMissionAnalyticsEvents(STAnalytics.EVENT_NAME.MISSION_BEAMOUT,AMManager.Instance().mapCode);
				}
				else
				{
					STGameManager.Instance().TriggerMissionAnalyticsEvents(STAnalytics.EVENT_NAME.MISSION_ABORT,AMManager.Instance().mapCode);
					StartCoroutine (YesButtonAction(_alertObj));
				}
			});

			// Closing resumes random away-mission music and records a continue event; in the win
			// state it stops all sounds first.
			buttonNo.onClick.AddListener(() => {
				if (AMManager.Instance().showWinLoosePopup && !AMManager.Instance().isRewardsPopupShown)
				{
					SoundManager.Instance().stopAllSounds();
				}
				SoundManager.Instance().PlayRandomAMMusic(false);
				PopUp.Instance().Destroy();
				if(!MainDriver.Instance().IsAwayMissionTutorialCompleted())
				{
					STAnalytics.EVENT_NAME ename = STAnalytics.EVENT_NAME.MISSION1_TUT_19;
					// Same lookup for the close path: 0 or less gives MISSION1_TUT_19, 1 gives
					// MISSION2_TUT_24, 2 gives MISSION3_TUT_13, and 3 or more keeps the default.
					int setIndex = int.Parse(TutorialSessionSavedData.Instance().GetTutorialData("NOOFTUTMAPFINISHED").ToString());
					if(setIndex < 1)
						ename = STAnalytics.EVENT_NAME.MISSION1_TUT_19;
					else if(setIndex < 2)
						ename = STAnalytics.EVENT_NAME.MISSION2_TUT_24;
					else if(setIndex < 3)
						ename = STAnalytics.EVENT_NAME.MISSION3_TUT_13;

					STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(ename);
				}
				STGameManager.Instance().TriggerMissionAnalyticsEvents(STAnalytics.EVENT_NAME.MISSION_CONTINUE,AMManager.Instance().mapCode);
			});

			// While the tutorial is incomplete the close button is disabled, so confirming is the
			// only choice; otherwise close is registered on PopUp as its negativeActionButton.
			if (!MainDriver.Instance().IsAwayMissionTutorialCompleted())
			{
				buttonNo.interactable = false;
			}
			else 
			{
				buttonNo.interactable = true; 
				PopUp.Instance ().negativeActionButton = buttonNo;
			}
		} 
		else
		{
			// The order is reversed from the three-button layout: Button1 confirms and Button2
			// closes.
			buttonYes 						= _alertObj.transform.Find("Panel/Button1").GetComponent<Button>();
			buttonNo 						= _alertObj.transform.Find("Panel/Button2").GetComponent<Button>(); //close button

			// Win state: close the popup and enter mission success without analytics; otherwise
			// take the same abort path as above.
			buttonYes.onClick.AddListener(() => {
				if (AMManager.Instance().showWinLoosePopup && !AMManager.Instance().isRewardsPopupShown)
				{
					PopUp.Instance().SetPopupExistsStatus(false);
                    PopUp.Instance().Destroy();
					AMManager.Instance().amsm.ChangeState<AMStateMissionSuccess>();
				}
				else
				{
					STGameManager.Instance().TriggerMissionAnalyticsEvents(STAnalytics.EVENT_NAME.MISSION_ABORT,AMManager.Instance().mapCode);
					StartCoroutine (YesButtonAction(_alertObj));
				}
			});
			buttonNo.onClick.AddListener(() => {
				SoundManager.Instance().PlayRandomAMMusic(false);
				NoButtonAction(_alertObj);
			});
			PopUp.Instance ().negativeActionButton = buttonNo;
		}
	}
	
	/// <summary>
	/// Sets the beam-out flag first, so Quit's IsBeamOutFromAM guard rejects further presses. It
	/// then disables mission and side buttons and closes the popup before any waiting.
	/// </summary>
	public IEnumerator YesButtonAction(GameObject popUpObj)
	{
		AMManager.Instance().SetBeamOutFromAMStatus(true);
		
		AMManager.Instance().enableButtons(false);
		Hud.Instance().go_SideButtonPanel.SetSideButtonsInteractivity(false);
		SoundManager.Instance().playSound (SoundManager.SOUND_ID.SFX_TAP_CONFIRM);

		PopUp.Instance().SetPopupExistsStatus(false);
        PopUp.Instance().Destroy();
		// With no living players there is nobody to beam out, so it only hides the direction
		// arrows and shows the common HUD.
		if(PlayerManager.Instance()._alivePlayersCount <= 0)
		{
			AMManager.Instance().enableDirectionalArrowObj(false);
			Hud.Instance().enableCommonHudCanvas(true);
		}
		else
		{	
			for(int i = 0; i < PlayerManager.Instance()._playerList.Count; i++)
			{
				PlayerManager.Instance()._playerList[i].GetComponent<PlayerStateMachine>().ChangeState<PlayerStateBeamOut>();
				CloakedManager.Instance().BeamOutAllCloakedOfficers();
			}
		}

		// The 1.5 s pause gives the beam-out states time to run before their map and officer asset
		// bundles are unloaded.
		yield return new WaitForSeconds(1.5f);

		MainDriver.Instance().amMapAssetDownloader.UnloadAssetBundle();
		MainDriver.Instance().officerAssetDownloader.UnloadAssetBundle();

		AMManager.Instance().amsm.ChangeState<AMStateQuit>();
		// Clears PlayerManager's static instance after the quit state has been entered.
		PlayerManager._instance = null;
	}
	
	/// <summary>
	/// Plays the close sound and destroys the popup; the popup object argument is not read.
	/// </summary>
	void NoButtonAction(GameObject popUpObj)
	{
		SoundManager.Instance().playSound (SoundManager.SOUND_ID.SFX_POPUP_CLOSE);
        PopUp.Instance().Destroy();
	}

	/// <summary>
	/// Refuses while a popup, attack animation or diplomacy animation is active. During the
	/// tutorial it fires "SKIPBUTTON" before the turn actually ends.
	/// </summary>
	public void EndTurn()
	{
		if(PopUp.IsPopupExists())
		{
			return;
		}
		if(PlayerManager.Instance().isAttackAnimRunning())
		{
			return;
		}
		if(AMManager.Instance().isDiplomacyAnimRunning)
			return;

		if(!MainDriver.Instance().IsAwayMissionTutorialCompleted())
		{
			MainDriver.Instance()._tutManager.FireEvent("SKIPBUTTON");
		}

        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_AM_TURN_INDICATOR, false, false, 0.4f);
    	PlayerManager.Instance().EndPlayerTurn();
	}

	/// <summary>
	/// Closes the popup, shows the common HUD, hides the loading hint, then asks the system asset
	/// downloader to load with an empty parameter dictionary.
	/// </summary>
	void OkButtonAction()
	{	
		PopUp.Instance().SetPopupExistsStatus(false);
        PopUp.Instance().Destroy();	
		Hud.Instance().enableCommonHudCanvas(true);

		//forcefully hiding the loading hint on AM scene load
		MainDriver.Instance().setLoadingHint(0);

		MainDriver.Instance().systemAssetDownloader.LoadAssetBundle(new Dictionary<int,object>());	
	}

	
	/// <summary>
	/// Works as a toggle. In the attack state it cancels back to idle, except during the tutorial,
	/// where the press is ignored; otherwise it enters the attack state. Combat music starts before
	/// this branch, even on the paths that return.
	/// </summary>
	public void playerAttack()
	{
		if(PlayerManager.Instance().isAttackAnimRunning())
		{
			return;
		}
		if(PopUp.IsPopupExists())
		{
			return;
		}
		PlayRandomCombatMusic();

		if(AMManager.Instance().amsm.IsCurrentState<AMStateAttack>() )
		{
			//Here we are not attacking with actual logic
			//if this happens then we are in testing mode
			//i.e canceling the attack plan
			//else we are on a attack state and we want to cancel it
			if(!MainDriver.Instance().IsAwayMissionTutorialCompleted())
			{
				return;
			}
            SoundManager.Instance().PlayRandomAMMusic(false);
			AMManager.Instance().amsm.ChangeState<AMStateIdle>();
		}
		else
		{
			PlayerStateMachine player 	= PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>();
			// A null list means no targets were computed, so the attack state is not entered.
			if(player.inRangeEnemies == null)
			{
				return;
			}

			//remove any allied NPCs before reattack 
			for(int i = 0;i < player.inRangeEnemies.Count;i++)
			{
				EnemyStateMachine enemy = player.inRangeEnemies[i]; 
				if(enemy._subType == EnemyStateMachine.SubType.AlliedNPC)
				{
					// Stepping i back after RemoveAt re-checks the element that slid into slot i.
					// For [A, Ally, Ally, B], removing index 1 leaves i at 0 after the decrement;
					// the next pass checks the second Ally.
					player.inRangeEnemies.RemoveAt(i);
					i--;
				}
			}

			if(MainDriver.Instance()._tutManager != null)
			{
				if(!MainDriver.Instance().IsAwayMissionTutorialCompleted())
				{
					MainDriver.Instance()._tutManager.FireEvent("COMBATBUTTON");
				}
			}

			AMManager.Instance().amsm.ChangeState<AMStateAttack>();
		}
	}

	void  PlayRandomCombatMusic()
	{
		// The int overload excludes the upper bound, so rnd is 1, 2 or 3. Each value comes up
		// about one third of the time, and 3 falls to the default case.
		int rnd = UnityEngine.Random.Range(1,4);
		switch(rnd)
		{
		   case 1 : SoundManager.Instance().playSound(SoundManager.SOUND_ID.LOOP_COMBAT_TWO, true);
		   			break;
		   case 2 : SoundManager.Instance().playSound(SoundManager.SOUND_ID.LOOP_COMBAT_THREE, true);
		   			break;
		   default : SoundManager.Instance().playSound(SoundManager.SOUND_ID.LOOP_AM_COMBAT_BEGIN, true);
		   			break;
		}

	}

	
	/// <summary>
	/// The Animator's "ComeIn" bool decides the direction; only the hide branch has any effect in
	/// ShowObjectiveWindow.
	/// </summary>
	public void OnObjectiveButtonClick()
	{
		if (objectiveAnim.GetBool ("ComeIn"))
		{
			ShowObjectiveWindow (false);
		} 
		else 
		{
			ShowObjectiveWindow (true);
		}
	}
	
	
	[HideInInspector]
	public GameObject 				objectivePanelObj;
	public List<Text> 				_ObjectiveTexts;
	public Button 					playerAttackButton;
	
	/// <summary>
	/// Only hiding does anything: AMManager hides the panel after timeToHide seconds (0 by
	/// default). show == true returns without action.
	/// </summary>
	public void ShowObjectiveWindow(bool show, float timeToHide = 0.0f)
	{
		if(!show)
		{
			AMManager.Instance().hideObjectivePanelAutomatically(timeToHide);
		}
		
	}

	/// <summary>
	/// Every direction button follows one pattern: canMove guard, sound, an inputDirection code (NE
	/// 0, SE 2, SW 4, NW 6), animDir +1 without flip for east or -1 with flip for west, MovePlayer,
	/// and a lastDirection for FloorHazardManager. This one records SOUTH.
	/// </summary>
	public void NorthEast()
	{
		if(!canMove()) return;

		SoundManager.Instance().playSound (SoundManager.SOUND_ID.SFX_TAP_MOVE_CHARACTER);
		PlayerManager.Instance().inputDirection 							= 0;
		PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>().animDir 		= 1;
		PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>().playerFlip(false);

		PlayerManager.Instance().MovePlayer(PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>());
		FloorHazardManager.Instance().lastDirection = Const.DIRECTIONS.SOUTH;
	}
	
	/// <summary>
	/// Records EAST as FloorHazardManager's lastDirection for this north-west move.
	/// </summary>
	public void NorthWest()
	{
		if(!canMove()) return;

		SoundManager.Instance().playSound (SoundManager.SOUND_ID.SFX_TAP_MOVE_CHARACTER);
		PlayerManager.Instance().inputDirection 							= 6;
		PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>().animDir 		= -1;
		PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>().playerFlip(true);
		PlayerManager.Instance().MovePlayer(PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>());
		FloorHazardManager.Instance().lastDirection = Const.DIRECTIONS.EAST;
	}
	
	/// <summary>
	/// Records WEST as FloorHazardManager's lastDirection for this south-east move.
	/// </summary>
	public void SouthEast()
	{
		if(!canMove()) return;

		SoundManager.Instance().playSound (SoundManager.SOUND_ID.SFX_TAP_MOVE_CHARACTER);
		PlayerManager.Instance().inputDirection								= 2;
		PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>().animDir 	= 1;
		PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>().playerFlip(false);
		PlayerManager.Instance().MovePlayer(PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>());
		FloorHazardManager.Instance().lastDirection = Const.DIRECTIONS.WEST;
	}
	
	/// <summary>
	/// Records NORTH as FloorHazardManager's lastDirection for this south-west move.
	/// </summary>
	public void SouthWest()
	{
		if(!canMove()) return;

		SoundManager.Instance().playSound (SoundManager.SOUND_ID.SFX_TAP_MOVE_CHARACTER);
		PlayerManager.Instance().inputDirection								= 4;
		PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>().animDir		= -1;
		PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>().playerFlip(true);
		PlayerManager.Instance().MovePlayer(PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>());
		FloorHazardManager.Instance().lastDirection = Const.DIRECTIONS.NORTH;
	}

	/// <summary>
	/// Casts from the mouse's camera ray, with origin and direction reduced to 2D, up to 1000 units
	/// on the "Player" layer only. It reports true only when the hit collider is named
	/// "popupAction".
	/// </summary>
	public bool IsTappedOnInteractableBulb()
	{
		RaycastHit2D hitInfo = Physics2D.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition).origin, Camera.main.ScreenPointToRay(Input.mousePosition).direction, 1000, (1 << LayerMask.NameToLayer("Player")));
		if (hitInfo != null && hitInfo.collider != null && hitInfo.collider.name == "popupAction")
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// The checks run in order and the first match blocks movement. The currentPlayerGO null check
	/// shields the direction methods, which read currentPlayerGO right after this returns true.
	/// </summary>
	bool canMove()
	{
		bool value = true;
		if(PopUp.IsPopupExists())
		{
			value = false;
		}
		else if(PlayerManager.Instance().isAttackAnimRunning())
		{
			value = false;
		}
		else if(AMManager.Instance().isDiplomacyAnimRunning)
		{
			value = false;
		}
		else if(PlayerManager.Instance().currentPlayerGO == null)
		{
			value = false;
		}
		// Avoid player movement while touching interactable bulb
		else if (IsTappedOnInteractableBulb())
		{
			value = false;
		}
		return value;
	}

	public void sessionLoad()
	{
	}
	
	public void CheatUnlockAllObjectives()
	{
	}	

	/// <summary>
	/// When this HUD is disabled, the main HUD's bottom panel and its quest, achievements, info and
	/// social elements come back, and the objective button is hidden.
	/// </summary>
	void OnDisable()
	{
		if(Hud.Instance() == null)return; // Started from WorkshopScene
		
		GameObject[] tobeEnabledArr = new GameObject[]{Hud.Instance().go_HUDBottomPanel, Hud.Instance().go_QuestButton, 
														Hud.Instance().go_AchievementsButton, Hud.Instance().go_HUDInfoBoxMiddlePanel, 
														Hud.Instance().go_SocialButton} ;
		Hud.Instance().EnableOrDisableGameobjects(tobeEnabledArr, true);
		
		GameObject[] tobeDisbledArr = new GameObject[]{Hud.Instance().go_ObjectiveButton} ;
		Hud.Instance().EnableOrDisableGameobjects(tobeDisbledArr, false);
	}


	/// <summary>
	/// Meant to be called repeatedly. Only the first call, while the text is inactive, activates
	/// the texts, localizes the instruction and starts the banner; later calls just update the
	/// countdown text.
	/// </summary>
	public void DisplayReattackTimer(string timer)
	{
		if(!autoFadeoutTimerText.gameObject.activeInHierarchy)
		{
			autoFadeoutTimerText.gameObject.SetActive(true);
			attackAgainInstructionText.gameObject.SetActive(true);
			attackAgainInstructionText.text 	= LocalizationManager.Instance.GetText("AM_REATTACK_TEXT_KEY");
            LocalizationManager.Instance.AddText(attackAgainInstructionText, "AM_REATTACK_TEXT_KEY");

			Vector3 centralPos 					= centralPoint.position ;
			// Entry lies right of center by half the screen plus the text width; exit lies left by
			// a full screen plus the text width. With a 1080 px screen and 400 px text, x is 940
			// and -1480. Screen.width / 2 is integer division.
			Vector3 entryPos 					= centralPoint.TransformPoint(new Vector3(Screen.width / 2  + attackAgainInstructionText.GetComponent<RectTransform>().sizeDelta.x , 0, 0));
			Vector3 exitPos 					= centralPoint.TransformPoint(new Vector3(-(Screen.width + attackAgainInstructionText.GetComponent<RectTransform>().sizeDelta.x) , 0, 0));
			TweenAnimationManager.Instance().EntryStayExitBanner(attackAgainInstructionText.transform , entryPos , centralPos,exitPos, 3f );
            
            if(!MainDriver.Instance().IsAwayMissionTutorialCompleted())
			    AMManager.Instance().Invoke("FireTutorialEventForReattackTextDisplayed", 3);
		}

		autoFadeoutTimerText.text 				= timer;
		
	}

	/// <summary>
	/// Hides both texts and puts the banner back at the center point for the next
	/// DisplayReattackTimer.
	/// </summary>
	public void HideReattackTimer()
	{
		autoFadeoutTimerText.gameObject.SetActive(false);
		attackAgainInstructionText.gameObject.SetActive(false);
		attackAgainInstructionText.transform.position 	= centralPoint.position;
	}
}
