/*
 * Shows a sick bed's canvas only while the bed is occupied, and binds its speed-up button, cost
 * text, health bar and timer text to a healing player. Occupy and Vacate flip isEmpty and resync
 * the canvas. OnEnable resyncs it whenever the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SickBed : MonoBehaviour
{
    #region public property

    public GameObject _ptrCanvas;
    public GameObject _ptrDilithiumImage;
    public Button _ptrSpeedUpButton;
    public Text _ptrTimerText;
    public Text _ptrSpeedUpCostText;
    public Text _ptrSpeedUpButtonName;
    public Image _ptrHealthBar;

    #endregion

    #region state

    /// <summary>
    /// Starts true, so the canvas stays hidden until Occupy is called.
    /// </summary>
    public bool isEmpty = true;

    #endregion

    #region MonoBehaviour Functions

    private void OnEnable()
    {
        ShowOrHideCanvas();
    }

    #endregion

    #region general functions
    void ShowOrHideCanvas()
    {
        _ptrCanvas.SetActive(!isEmpty);
    }
    
    public void Occupy(SVPlayerStateMachine player)
    {
        isEmpty = false;
        ShowOrHideCanvas();
    }

    public void Vacate()
    {
        isEmpty = true;
        ShowOrHideCanvas();
    }

    public void InitSickBedElements(SVPlayerStateMachine player)
    {
        _ptrSpeedUpCostText.text = player.GetPlayerHealingSpeedUpCost().ToString();
        _ptrSpeedUpButtonName.text = LocalizationManager.Instance.GetText("UI_FINISH");
        // Earlier runtime listeners are removed on each call, so only the latest player is bound to
        // this bed's button.
        _ptrSpeedUpButton.onClick.RemoveAllListeners();
        _ptrSpeedUpButton.onClick.AddListener(() => 
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
            player.SpeedUpHealing();
        });
    }

    /// <summary>
    /// The cost text is refreshed only when a player is passed in.
    /// </summary>
    public void UpdateOfficerHealthbar(float progressBarLength, SVPlayerStateMachine player = null)
    {
        _ptrHealthBar.fillAmount = progressBarLength;
        if (player != null)
        {
            _ptrSpeedUpCostText.text = player.GetPlayerHealingSpeedUpCost().ToString();
        }
    }

    /// <summary>
    /// Time_HHMMSS gets false as its second argument here, while the room clocks pass true.
    /// </summary>
    public void UpdateTimer(int leftTime)
    {
        _ptrTimerText.text = (new Time_HHMMSS(leftTime, false)).formattedTime;
    }

    public void TappedOnOfficer()
    {
        ShowSpeedUpOption(true);
    }

    public void ShowSpeedUpOption(bool shouldShow)
    {
        
    }

    #endregion
}
