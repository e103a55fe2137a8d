/*
 * Drives one ship slot on the PvP fleet-setup station screen. Awake caches its child UI pieces,
 * and Occupy places a ship, records the slot index in the session ship data and attaches an
 * FSShipStateMachine. After a two second delay, a coroutine moves that state machine into
 * construction, the damaged state or the saved session state, and Vacate clears the slot and
 * destroys the component again. The timer, animation and show/hide methods read that component, so
 * for an empty slot they do little or nothing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PVPShipPlatform : MonoBehaviour
{
    /// <summary>
    /// Slot number written into ShipSessionData.occupiedSpaceStationPlatformIndex when a ship with
    /// no recorded platform occupies this one.
    /// </summary>
    public int       index;
    /// <summary>
    /// Set false by Occupy and true by Vacate; Awake leaves it alone, so its starting value comes
    /// from the inspector.
    /// </summary>
    public bool      isEmpty;
    [HideInInspector]
    public Image     shipImage;
    /// <summary>
    /// Key for looking up this ship's ShipSessionData; Vacate resets it to an empty string.
    /// </summary>
    public string    shipCode;

    /// <summary>
    /// Parent of the timer text and bar: EnableOrDisableTimer toggles this whole object, while
    /// ShowOrHideTimer toggles only the three components inside it.
    /// </summary>
    private Transform statusHUD;
    private Text      timerText;
    private Image     timerProgressBar;
    private Image     timerProgressBarBG;

    /// <summary>
    /// Found by exact child name in Awake, including the trailing space in two of the names; a
    /// renamed child makes the gameObject access throw.
    /// </summary>
    private GameObject emptyPlatformIndicator;
    private GameObject shipProgressAnimTop;
    private GameObject shipProgressAnimBottom;
    private GameObject shipConstructAnimImage;
    private GameObject shipRepairAnimImage;
    private GameObject shipUpgradeAnimImage;

    /// <summary>
    /// Resolves every child reference once and hides all progress images and the Animator, so a new
    /// platform starts with no state animation showing.
    /// </summary>
    private void Awake()
    {
        shipImage          = transform.Find("ShipImage").GetComponent<Image>();
        statusHUD          = transform.Find("StatusHUD");

        timerText          = statusHUD.Find("TimerText").GetComponent<Text>();
        timerProgressBar   = statusHUD.Find("TimerProgressBar/FG").GetComponent<Image>();
        timerProgressBarBG = statusHUD.Find("TimerProgressBar/BG").GetComponent<Image>();

        emptyPlatformIndicator = transform.Find("AddShip").gameObject;
        shipProgressAnimTop    = transform.Find("Top").gameObject;
        shipProgressAnimBottom = transform.Find("Bottom").gameObject;

        shipConstructAnimImage = transform.Find("Construct ").gameObject;
        shipRepairAnimImage    = transform.Find("Repair ").gameObject;
        shipUpgradeAnimImage   = transform.Find("Upgrade").gameObject;

        DisableProgressAnimation();
    }

    public void Occupy(Sprite shipSprite, string shipCode, bool placedForFirstTime = false)
    {
        // The index is written back only when the ship has no platform yet (-1), so a ship that
        // already has one keeps its recorded slot.
        ShipSessionData ssd = SessionShipSavedData.Instance().getShipData(shipCode);
        if (ssd.occupiedSpaceStationPlatformIndex == -1)
        {
            ssd.occupiedSpaceStationPlatformIndex = index;
            SessionShipSavedData.Instance().UpdateShipData(
                shipCode, ssd, true);
        }

        emptyPlatformIndicator.SetActive(false);

        this.shipCode     = shipCode;
        isEmpty           = false;
        shipImage.enabled = true;
        shipImage.sprite  = shipSprite;
        // Every later GetComponent<FSShipStateMachine> call in this class reads this component,
        // and Vacate destroys it.
        gameObject.AddComponent<FSShipStateMachine>();

        // If this ship is placed for the first time in this PvP session,
        // the newly created FSShipStateMachine starts constructing the current ship.
        // Else it sets the state to the saved session state.
        if (placedForFirstTime)
        {
            StartCoroutine(ChangeStateToConstruction());
        }
        else if (FleetBattleSetup.Instance().NeedsRepair(ssd) && !ssd.isShipRepairing)
        {
            if (ssd.isShipConstructing)
            {
                StartCoroutine(ChangeStateToSavedState());
            }
            else
            {
                StartCoroutine(ChangeStateToDamagedState());
            }
        }
        else
        {
            StartCoroutine(ChangeStateToSavedState());
        }
    }

    private IEnumerator ChangeStateToConstruction()
    {
        // Needs a Button on the parent; it is disabled for the two second wait so the slot can't
        // be clicked before construction starts.
        transform.parent.GetComponent<Button>().enabled = false;
        yield return new WaitForSeconds(2f);
        transform.parent.GetComponent<Button>().enabled = true;

        gameObject.GetComponent<FSShipStateMachine>().ChangeState<FSShipStateConstruct>();
    }

    private IEnumerator ChangeStateToDamagedState()
    {
        yield return new WaitForSeconds(2f);
        // Session data is read again after the wait, so if the ship no longer needs repair, no
        // state change happens and the damaged indicator is not shown.
        ShipSessionData ssd = SessionShipSavedData.Instance().getShipData(shipCode);
        if (FleetBattleSetup.Instance().NeedsRepair(ssd))
        {
            gameObject.GetComponent<FSShipStateMachine>().ChangeState<FSShipStateDamaged>();
            Hud.Instance().hudBottomPanel.ShowOrHideDamagedShipIndicator(true);
        }
    }

    private IEnumerator ChangeStateToSavedState()
    {
        yield return new WaitForSeconds(2f);
        ShipSessionData ssd = SessionShipSavedData.Instance().getShipData(shipCode);
        // Construct, repair and upgrade are checked in that order with no else, so when several
        // flags are true, each matching ChangeState runs in turn.
        if (ssd.isShipConstructing)
        {
            gameObject.GetComponent<FSShipStateMachine>().ChangeState<FSShipStateConstruct>();
        }
        if (ssd.isShipRepairing)
        {
          gameObject.GetComponent<FSShipStateMachine>().ChangeState<FSShipStateRepair>();
        }
        if (ssd.isShipUpgrading)
        {
            // Skips the transition when the machine already reports UPGRADE, so the upgrade state
            // isn't entered a second time.
            if (this.GetComponent<FSShipStateMachine>().fs_ShipState != Const.FLEETSETUPSHIP_STATE.UPGRADE)
            {
                this.GetComponent<FSShipStateMachine>().ChangeState<FSShipStateUpgrade>();
            }
        }
    }

    public void Vacate()
    {
        // Clears only this platform; the session record's occupiedSpaceStationPlatformIndex is
        // left as it was.
        emptyPlatformIndicator.SetActive(true);
        shipCode          = string.Empty;
        isEmpty           = true;
        shipImage.sprite  = null;
        shipImage.enabled = false;
        Destroy(gameObject.GetComponent<FSShipStateMachine>());
    }

    public void UpdateTimer(Timer timer)
    {
        timerText.text         = new Time_HHMMSS(
            timer.getRemainingTime(),
            false
        ).formattedTime;
        // The bar fills as time runs out: 30 remaining of 120 gives 1 - 0.25 = 0.75.
        timerProgressBar.fillAmount = 1f - ((float)timer.getRemainingTime() / (float)timer.getDuration());
    }

    public void EnableOrDisableTimer(bool shouldEnable) {
        statusHUD.gameObject.SetActive(shouldEnable);
    }

    public void ShowOrHideTimer(bool shouldEnable)
    {
        // Guards against calls made before Awake has cached these references.
        if (timerText == null || timerProgressBar == null || timerProgressBarBG == null) return;
        timerText.enabled = shouldEnable;
        timerProgressBar.enabled = shouldEnable;
        timerProgressBarBG.enabled = shouldEnable;
    }

    public void DisableProgressAnimation()
    {
        // Requires an Animator on this object; the Animator and every image used by the state
        // animations are switched off.
        GetComponent<Animator>().enabled                                  = false;
        shipProgressAnimTop.GetComponent<Image>().enabled                 = false;
        shipProgressAnimBottom.GetComponent<Image>().enabled              = false;
        shipConstructAnimImage.GetComponent<Image>().enabled              = false;
        shipRepairAnimImage.GetComponent<Image>().enabled                 = false;
        shipUpgradeAnimImage.GetComponent<Image>().enabled                = false;
    }

    public void EnableOrDisableSelectedPlatformAnimation(bool shouldEnable)
    {
    }

    public void ShowOrHideShip(bool show)
    {
        // With no state machine (an empty slot), only the timer and Animator are toggled.
        if (GetComponent<FSShipStateMachine>() != null) {
            shipImage.enabled = show;

            FSShipStateMachine fss = this.GetComponent<FSShipStateMachine>();
            // A ship being shown with no timer runs the tutorial construction-complete coroutine
            // on its state machine, and the timer and Animator toggles below are skipped.
            if (fss._timer == null && show) {
                fss.StartCoroutine(fss.OnTutorialShipConstructionComplete(fss.GetCurrentShipSessionData()));
                return;
            }
        }

        // Whether to show the timer
        ShowOrHideTimer(show);

        // Whether to show the animation
        GetComponent<Animator>().enabled = show;
    }

    /// <summary>
    /// http://answers.unity3d.com/questions/1167893/playing-different-animations-a-single-animator.html
    /// </summary>
    public void EnableProgressAnimation()
    {
        // Names of the Animator states played directly through Animator.Play; the top and bottom
        // band images are tinted for the state first.
        string construct = "ShipConstruction";
        string repair    = "ShipRepair";
        string upgrade   = "ShipUpgrade";
        string damaged   = "ShipDamaged";

        // Does nothing for an empty slot; otherwise the Animator is enabled before the state's
        // animation is played.
        if (GetComponent<FSShipStateMachine>() != null)
        {
            GetComponent<Animator>().enabled = true;
            if (GetComponent<FSShipStateMachine>().fs_ShipState == Const.FLEETSETUPSHIP_STATE.CONSTRUCT)
            {
                shipProgressAnimTop.GetComponent<Image>().color    = new Color32(255, 186, 0, 255);
                shipProgressAnimBottom.GetComponent<Image>().color = new Color32(255, 186, 0, 255);
                GetComponent<Animator>().Play(construct);
            }
            if (GetComponent<FSShipStateMachine>().fs_ShipState == Const.FLEETSETUPSHIP_STATE.UPGRADE)
            {
                shipProgressAnimTop.GetComponent<Image>().color    = new Color32(0, 234, 255, 255);
                shipProgressAnimBottom.GetComponent<Image>().color = new Color32(0, 234, 255, 255);
                GetComponent<Animator>().Play(upgrade);
            }
            if (GetComponent<FSShipStateMachine>().fs_ShipState == Const.FLEETSETUPSHIP_STATE.DAMAGED)
            {
                // Same tint as construction but with alpha 0, so both bands are invisible while
                // the damaged animation plays.
                shipProgressAnimTop.GetComponent<Image>().color = new Color32(255, 186, 0, 0);
                shipProgressAnimBottom.GetComponent<Image>().color = new Color32(255, 186, 0, 0);
                GetComponent<Animator>().Play(damaged);
            }
            if (GetComponent<FSShipStateMachine>().fs_ShipState == Const.FLEETSETUPSHIP_STATE.REPAIR)
            {
                shipProgressAnimTop.GetComponent<Image>().color = new Color32(79, 188, 66, 255);
                shipProgressAnimBottom.GetComponent<Image>().color = new Color32(79, 188, 66, 255);
                GetComponent<Animator>().Play(repair);
            }
        }
    }
}
