/*
 * Drives the HUD's bottom menu. Awake caches five child buttons and the fleet button's damage
 * marker. ShowCommonBottomPanel slides the panel in and out with animator triggers, and
 * HighlightSelectedButton recolours the button labels. Two flags track the up animation and are
 * set by animation callbacks.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HUDBottomPanel : MonoBehaviour {

	[HideInInspector]
	public GameObject systemButton;
	[HideInInspector]
	public GameObject fleetButton;
	[HideInInspector]
	public GameObject shipButton;
	[HideInInspector]
	public GameObject quarksButton;
	[HideInInspector]
	public GameObject storeButton;
	[HideInInspector]
	public GameObject damagedShipIndicator;
	public bool isCommonHudPanelUpFinished = true;
	public bool isCommonHudPanelUpStarted;
	public Color unselectedButtonTextColor;

	// Use this for initialization
	void Awake () 
	{
		// Children are found by exact name; if one is missing, Find returns null and the
		// .gameObject access throws.
		systemButton = this.transform.Find("UI_SYSTEM").gameObject;
		fleetButton = this.transform.Find("UI_FLEET").gameObject;
		shipButton = this.transform.Find("UI_SHIP").gameObject;
		quarksButton = this.transform.Find("UI_QUARK").gameObject;
		storeButton = this.transform.Find("UI_STORE_TITLE").gameObject;
		damagedShipIndicator = fleetButton.transform.Find("DamagedShipIndicator").gameObject;
		damagedShipIndicator.SetActive(false);
	}

	public void ShowCommonBottomPanel(bool isBottomPanelShown) {
		if (isBottomPanelShown) {
			// The load sound is skipped while the System scene is active, but the panel still
			// rises.
			if (SceneManager.GetActiveScene().name != Const.SCENE.System.ToString())
				SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_BOTTOM_MENU_LOAD); //Soundmanager

			this.GetComponent<Animator>().SetTrigger("isUp");
			Hud.Instance().UpdateNotificationCounter();
		}
		else if (!Hud.Instance().hudBottomPanel.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("CommonBottomPanelDown"))
		{
			this.GetComponent<Animator>().SetTrigger("isDown");
		}
	}

	public void HighlightSelectedButton(GameObject button) {
		GameObject[] buttonArray = new GameObject[]{systemButton, fleetButton, shipButton, quarksButton, storeButton, };
		for (int i= 0; i < buttonArray.Length; ++i) {
			// Exactly the passed button gets white text and the other four get the unselected
			// colour; a button outside the set leaves all five unselected.
			if (button.Equals(buttonArray[i])) {
				HighlightButton(buttonArray[i], true);
			} else {
				HighlightButton(buttonArray[i], false);
			}
		}
	}

	void HighlightButton(GameObject button, bool shouldHighlight) {
		if (shouldHighlight) {
			button.transform.Find("Text").GetComponent<Text>().color = Color.white;
		} else {
			button.transform.Find("Text").GetComponent<Text>().color = unselectedButtonTextColor;
		}
	}

	public void ShowOrHideDamagedShipIndicator(bool shouldShow) {
		Hud.Instance().hudBottomPanel.damagedShipIndicator.SetActive(shouldShow);
	}

	//Callback by bottom panel up end animation
	public void panelUpEnded()
	{
		// After either callback the two flags hold opposite values; they begin as not started and
		// finished.
		isCommonHudPanelUpStarted = false;
		isCommonHudPanelUpFinished = true;
	}
	
	//Call this at the start of Up animation
	public void panelUpStart()
	{
		isCommonHudPanelUpStarted = true;
		isCommonHudPanelUpFinished = false;
	}
}
