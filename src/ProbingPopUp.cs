/*
 * Runs a probing confirmation pop-up for one sector planet, keeping the sector's state machine and
 * the dilithium cost given through SetData. A normal probe spends one probe from the cached Hud,
 * and an instant probe spends dilithium. Either success moves the state machine to
 * PSectorProbingCompleteState and refreshes the HUD. A shortfall opens an alert through PopUp
 * instead. Each button handler clears the static open flag and then destroys this pop-up.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ProbingPopUp : MonoBehaviour 
{
	#region PUBLIC_VARIABLES
	/// <summary>
	/// Static, so other code can check whether a probing pop-up is open; SetData sets it and each
	/// button handler clears it.
	/// </summary>
	public static bool isProbingPopUpActive;
	public Button probeBtn;
	public Button instantProbeBtn;
	public Text timeToProbeText;
	public Text requiredCommandValueText;
	public Text requiredPowerValueText;
	public Text requiredResearchValueText;
	public Text requiredDilithiumValueText;
	public Text instantProbeBtnText;
	public Text titleText;
	public Text descText;
	public Image planetImage;
	#endregion


	#region PRIVATE_VARIABLES
	
	/// <summary>
	/// Read by OnClickInstantProbeButton. The short SetData overload leaves it unchanged when it is
	/// given zero or less, so a fresh object keeps 0 and the dilithium check passes whenever the
	/// HUD holds at least zero.
	/// </summary>
	private int _reuiredDilithium;
	private PSectorStateMachine sectorMapStateMachine;
	private Hud _HudInstance;
	#endregion

	#region UNITY_CALLBACKS
	void Awake()
	{
		// Caches Hud once; both probe handlers read and change counts through this cached
		// reference.
		_HudInstance = Hud.Instance ();
	}
	#endregion

	#region PUBLIC_METHODS
	/// <summary>
	/// Sets the data with time and Resources.
	/// </summary>
	/// <param name="timeInSeconds">Time in seconds.</param>
	/// <param name="requiredCommand">Required command.</param>
	/// <param name="requiredPower">Required power.</param>
	/// <param name="requiredResearch">Required research.</param>
	/// <param name="requiredDilithium">Required dilithium.</param>
	/// <param name="stateMachineObj">State machine object.</param>
	public void SetData(int timeInSeconds, int requiredCommand, int requiredPower, int requiredResearch, int requiredDilithium, PSectorStateMachine stateMachineObj)
	{
		requiredCommandValueText.text = requiredCommand.ToString();
		requiredPowerValueText.text = requiredPower.ToString();
		requiredResearchValueText.text = requiredResearch.ToString();
		requiredDilithiumValueText.text = requiredDilithium.ToString();
		sectorMapStateMachine = stateMachineObj;
		isProbingPopUpActive = true;
		_reuiredDilithium = requiredDilithium;
		// The sector object must have an Image and a child named "Title" with a Text; its sprite
		// and title are copied here.
		planetImage.sprite = stateMachineObj.gameObject.GetComponent<Image> ().sprite;
		titleText.text =  stateMachineObj.transform.Find("Title").GetComponent<Text>().text;
		// SetNativeSize followed by scale 2 shows the planet at twice its sprite's pixel size.
		planetImage.SetNativeSize ();
		planetImage.transform.localScale = Vector3.one * 2;
	}
	
    /// <summary>
    /// Sets the data with the required dilithium.
    /// </summary>
    /// <param name="requiredDilithium">Required dilithium.</param>
    /// <param name="stateMachineObj">State machine object.</param>
    public void SetData(int requiredDilithium, PSectorStateMachine stateMachineObj)
	{
		// A cost of zero or less hides the whole dilithium row, which is the parent of the value
		// text.
		if (requiredDilithium <= 0)
		{
			requiredDilithiumValueText.transform.parent.gameObject.SetActive(false);
			sectorMapStateMachine = stateMachineObj;
			isProbingPopUpActive = true;
		}
		else
		{
			requiredDilithiumValueText.text = requiredDilithium.ToString();
			sectorMapStateMachine = stateMachineObj;
			isProbingPopUpActive = true;
			_reuiredDilithium = requiredDilithium;
		}
	}
		
	/// <summary>
	/// Raises the click probe button event.
	/// </summary>
	public void OnClickProbeButton()
	{
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_PROBE);

		// The probe is only spent after the state change is requested; with zero probes the alert
		// branch runs and nothing is spent.
		if(_HudInstance._probeCount > 0)
		{
			sectorMapStateMachine.ChangeState<PSectorProbingCompleteState>();
			isProbingPopUpActive = false;
		   _HudInstance.DecreaseProbeCount ();
		   _HudInstance.UpdateHUDData();
		}
		else 
		{
			isProbingPopUpActive = false;
			PopUp.Instance().CreatePopUp(1, "ALERT_TITLE", "Not enough probes. Please generate more to explore system.", "OK", string.Empty, string.Empty, null);
			GameObject popUp = PopUp.Instance()._popupObject;
			// The alert's confirm button is found by the path "Panel/Button1"; its old listeners
			// are removed so only this handler runs.
			Button popupPostiveButton= popUp.transform.Find("Panel/Button1").GetComponent<Button>();
			popupPostiveButton.onClick.RemoveAllListeners();
			popupPostiveButton.onClick.AddListener(() =>
				{
					SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
					if (TweenAnimationManager.Instance() != null)
					{
						// Tweens child 1 of the alert out, then destroys the alert and clears
						// PopUp's reference only if it still points to this alert, so a newer
						// alert is not cleared.
						TweenAnimationManager.Instance().PopUpOutgoing (popUp.transform.GetChild(1).transform, 0.15f, () => {
							popUp.SetActive(false);
							Destroy(popUp);
							if (PopUp.Instance()._popupObject == popUp)
								PopUp.Instance()._popupObject = null;
						});
					}
					
				});
		}
		// Runs on both branches; the alert's listener captures the alert object, not this pop-up,
		// so it still works after this one is gone.
		Destroy(gameObject);
	}
	/// <summary>
	/// Raises the click instant probe button event.
	/// </summary>
	public void OnClickInstantProbeButton()
	{
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_PROBE);

		// Uses >=, so an exact amount is enough: 50 dilithium against a cost of 50 succeeds and
		// leaves 0.
		if(_HudInstance._CollectibleDilithium >= _reuiredDilithium)
		{
			sectorMapStateMachine.ChangeState<PSectorProbingCompleteState>();
			isProbingPopUpActive = false;
			// Subtracts directly from the Hud field; UpdateHUDData then refreshes the display.
			_HudInstance._CollectibleDilithium -= _reuiredDilithium;

			_HudInstance.UpdateHUDData();

		}
		else 
		{
			isProbingPopUpActive = false;
			PopUp.Instance().CreatePopUp(1, "ALERT_TITLE", "You don't have enough Dilithium.", "OK", string.Empty, string.Empty, null);
			GameObject popUp = PopUp.Instance()._popupObject;
			Button popupPostiveButton= popUp.transform.Find("Panel/Button1").GetComponent<Button>();
			popupPostiveButton.onClick.RemoveAllListeners();
			popupPostiveButton.onClick.AddListener(() =>
			{
                    SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
					// This alert is closed through PopUp.Destroy rather than by a direct tween as
					// in the probe path.
					PopUp.Instance().Destroy(0, null);
			});
		}
		Destroy(gameObject);
	}
		
	/// <summary>
	/// Raises the close button event.
	/// </summary>
	public void OnClickCloseButton()
	{
        // Closes without spending probes or dilithium and without changing the sector state.
        isProbingPopUpActive = false;
		Destroy(gameObject);
	}
    #endregion
}
