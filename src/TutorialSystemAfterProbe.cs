/*
 * Tutorial state that points the hand gesture at planet o74 after probing and waits for the player
 * to open it. On the SYSPROBE checkpoint Enter hides other buttons and panels. If the planets
 * panel already exists, Enter also places the hand and adds a tap handler that sets a flag.
 * Execute then changes to TutorialSystemAssignOfficer once the officer scroll content has more
 * than one child. If planetObj was not set in Enter, Execute finds o74 later and adds a handler
 * that changes state directly, and Exit removes that handler.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Framework.StateMachine;

public class TutorialSystemAfterProbe : State
{
	TutorialStateMachine instance;
	GameObject planetObj;
	GameObject awayMissionPanel;
	Button planetButton;
	RectTransform rect;
	/// <summary>
	/// Added to the hand's local position after reparenting, so a hand at (0,0,0) ends at
	/// (80,-50,0) from the planet's centre.
	/// </summary>
	Vector3 handGestureOffset = new Vector3(80,-50,0);
	/// <summary>
	/// Set by the planet tap. Execute then waits for the officer list to fill before changing
	/// state.
	/// </summary>
	bool checkForOfficerPanelIsOpened = false;
	/// <summary>
	/// Kept so Exit can remove exactly this handler from the planet button.
	/// </summary>
	UnityAction latePlanetTapAction;

	public override void Enter()
	{
		instance = this.GetMachine<TutorialStateMachine>();
		base.Enter ();

        STGameManager.Instance().TriggerTutorialEventForKongregate(STGameManager.TUTORIAL_TYPE.SYSTEM.ToString(), "TutorialSystemAfterProbe", 3, false);

        // Cleared on each entry so a tap from an earlier visit does not change state at once.
        checkForOfficerPanelIsOpened = false;

		if(MainDriver.Instance()._tutManager.tutorialLastCompletedForSystem == "SYSPROBE") {
			instance.ShowAllButton(false);
			instance.EnableDisableUIPanels (false,"o2"); 
			instance.EnableDisableAssinButton(false);
			instance.DisablePlanet ("o74", false,false);

			rect = instance.TutorialHandTapGesture.GetComponent<RectTransform>();
			if (PSectorManager.Instance().planetsPanel != null) {
				planetObj = PSectorManager.Instance().planetsPanel.transform.Find ("o74").gameObject;
				instance.TutorialHandTapGesture.transform.SetParent (planetObj.transform, false);

				rect.sizeDelta = new Vector2 (200, 200);
				instance.TutorialHandTapGesture.transform.localPosition = instance.TutorialHandTapGesture.transform.localPosition + handGestureOffset;
				planetButton = planetObj.GetComponent<Button> ();
				instance.TutorialHandTapGesture.SetActive (true);
			}
		}

		if (planetButton != null) {
			planetButton.onClick.AddListener (() => { checkForOfficerPanelIsOpened = true;});
		}
	}

	public override void Execute()
	{
		// Late path for when the planets panel did not exist at Enter. Here the tap changes state
		// at once instead of waiting for the officer list.
		if (planetObj == null && PSectorManager.Instance().planetsPanel != null) {
			planetObj = PSectorManager.Instance().planetsPanel.transform.Find ("o74").gameObject;
			instance.TutorialHandTapGesture.transform.SetParent (planetObj.transform, false);
			instance.TutorialHandTapGesture.transform.localScale = Vector3.one;
			instance.TutorialHandTapGesture.transform.localPosition = instance.TutorialHandTapGesture.transform.localPosition + handGestureOffset;
			planetButton = planetObj.GetComponent<Button> ();
			instance.TutorialHandTapGesture.SetActive (true);

			latePlanetTapAction = () => {
				instance.ChangeState<TutorialSystemAssignOfficer> ();
			};
			planetButton.onClick.AddListener (latePlanetTapAction);
		}

		if (checkForOfficerPanelIsOpened) {
			GameObject officerContentPanelobj = Hud.Instance().roomStorePanel.transform.Find ("OfficersScroll View/Viewport/Content").gameObject;
			if(officerContentPanelobj != null && officerContentPanelobj.transform.childCount > 1) { //content panel will have atleast one official child
				checkForOfficerPanelIsOpened = false;
				instance.ChangeState<TutorialSystemAssignOfficer>();
			}
		}
	}

	public override void Exit()
	{
		base.Exit();
		instance.TutorialHandTapGesture.SetActive (false);
		// Only the late handler is removed, and the reference is nulled so a later Exit skips it.
		if (planetButton != null && latePlanetTapAction != null) {
			planetButton.onClick.RemoveListener (latePlanetTapAction);
			latePlanetTapAction = null;
		}
	}

	#region Private Functions

	#endregion
}
