/*
 * Shows a planet's progress reward. OnEnable tweens the pop-up in, localizes its text and wires
 * the close and claim buttons. UpdateRewards records each positive amount and hides the rows for
 * the others, and EnableClaim stores the sector state machine and turns claiming on. Claiming
 * grants the recorded amounts through Hud, advances the planet to the next progress level or marks
 * every level done, resets the stage and mission fields, and saves PlanetSessionData. It then
 * refreshes the planet, logs an analytics event and closes the pop-up.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
public class ProgressRewardPopup : MonoBehaviour {
    public Text titleText;
    public Text descriptionText;
    public Text subtitleText;
    public Text claimButtonText;
    public Text commandRewardText;
    public Text researchRewardText;
    public Text powerRewardText;
    public Text dilithiumRewardText;
    public Button closeButton;
    public Button claimButton;
    public GameObject commandRewardGO;
    public GameObject researchRewardGO;
    public GameObject powerRewardGO;
    public GameObject dilithiumRewardGO;

    /// <summary>
    /// These stay 0 for any resource that UpdateRewards skipped, so claiming grants nothing and
    /// flies no icon for it.
    /// </summary>
    private int commandCost;
    private int reseachCost;
    private int powerCost;
    private int dilithiumCost;
    private PSectorStateMachine _instance;
    void OnEnable ()
    {
        if (TweenAnimationManager.Instance() != null)
        {

            TweenAnimationManager.Instance().PopUpIncoming(transform, 0.4f);
        }
        titleText.text = LocalizationManager.Instance.GetText("PROGRESS_PANEL_TITLE");
        subtitleText.text = LocalizationManager.Instance.GetText("PROGRESS_PANEL_SUBTITLE");
        descriptionText.text = LocalizationManager.Instance.GetText("PROGRESS_PANEL_DESCRIPTION_INPROGRESS");
        claimButtonText.text = LocalizationManager.Instance.GetText("PROGRESS_REWARD_CLAIMBUTTON");
        // These listeners are added in OnEnable, so they are attached again each time the object
        // becomes enabled.
        closeButton.onClick.AddListener(()=> {CloseButtonAction(); });
        claimButton.onClick.AddListener(()=> {ClaimButtonAction();});
        PopUp.Instance().negativeActionButton = closeButton;
    }

    /// <summary>
    /// Updates the rewards.
    /// </summary>
    /// <param name="command">Command.</param>
    /// <param name="research">Research.</param>
    /// <param name="power">Power.</param>
    /// <param name="dilithium">Dilithium.</param>
    public void UpdateRewards(int command, int research, int power, int dilithium)
    {
        // Each resource is handled the same way. For example, UpdateRewards(100, 0, 50, 0) shows
        // 100 command and 50 power and hides the research and dilithium rows.
        if(command > 0)
        {
            commandCost = command;
            commandRewardText.text = command.ToString();
        }
        else
        {
            commandRewardGO.SetActive(false);
        }

        if(research > 0)
        {
            reseachCost = research;
            researchRewardText.text = research.ToString();
        }
        else
        {
            researchRewardGO.SetActive(false);
        }
        if(power > 0)
        {
            powerCost = power;
            powerRewardText.text = power.ToString();
        }
        else
        {
            powerRewardGO.SetActive(false);
        }
        if(dilithium > 0)
        {
            dilithiumCost = dilithium;
            dilithiumRewardText.text = dilithium.ToString();
        }
        else
        {
            dilithiumRewardGO.SetActive(false);
        }
    }

    /// <summary>
    /// This function is called when all the reward are collected.
    /// </summary>
    public void EnableClaim(PSectorStateMachine instance)
    {
        // ClaimButtonAction does nothing, not even close, until this stores a non-null state
        // machine.
        _instance = instance;
        claimButton.interactable = true;

        descriptionText.text = LocalizationManager.Instance.GetText("PROGRESS_PANEL_DESCRIPTION_COMPLETE");

    }

    void CloseButtonAction()
    {
        TweenAnimationManager.Instance().ButtonFeedback(closeButton.transform, Vector3.one, (Vector3.one * 0.8f));
        ExitTheGame.Instance().RemoveActionFromList(CloseButtonAction);
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE);
        DestroyProgressPopUp();
    }
    /// <summary>
    /// Claims the button action.
    /// Update the HUD value and Sector alert value.
    /// </summary>
    void ClaimButtonAction()
    {
        if (_instance != null)
        {

            // Saved planet data is looked up by the sector object's name.
            PlanetSessionData planetSessionData = PlanetSessionSavedData.Instance().getPlanetData(_instance.gameObject.name);
            TweenAnimationManager.Instance().ButtonFeedback(claimButton.transform, Vector3.one, (Vector3.one * 0.8f));
            // Chained assignment: the current level, as an int, goes into both the state machine
            // and the saved data. When the claim branch below runs, it overwrites both with -1.
            planetSessionData.statusOfProgressReward = (int)(_instance.statusOfProgressReward = (int)_instance.currentProgressLevel);
            for (int i = 0; i < 3; i++)
            {
                // Plays the states "Badge_1", "Badge_2" and "Badge_3" on the sector's progress
                // animator.
                _instance.progressAnim.Play("Badge_" + (i + 1)); 
            }
            // Turning interactable off before granting means a second claim can't grant again; the
            // sound and close below still run.
            if (claimButton.interactable)
            {
                claimButton.interactable = false;
                Hud.Instance().UpdateResources(commandCost, reseachCost, powerCost, dilithiumCost, false, false, false, true, true);
                if (commandCost > 0)
                {
                    // For each resource with a positive amount, an icon flies from the claim
                    // button's position to the HUD.
                    Hud.Instance().MoveResourceIconToHUD(ShipView.RESOURCE.COMMAND, claimButton.gameObject.transform.position);

                }
                if (reseachCost > 0)
                {
                    Hud.Instance().MoveResourceIconToHUD(ShipView.RESOURCE.RESEARCH, claimButton.gameObject.transform.position);
                }
                if (powerCost > 0)
                {
                    Hud.Instance().MoveResourceIconToHUD(ShipView.RESOURCE.POWER, claimButton.gameObject.transform.position);
                }
                if (dilithiumCost > 0)
                {
                    Hud.Instance().MoveResourceIconToHUD(ShipView.RESOURCE.DILITHIUM, claimButton.gameObject.transform.position);
                }


                // Below Gold, the level rises by one, for example 0 to 1. The inner Count check
                // keeps the new value at most Count. The stage then restarts at StageOne with
                // index and percentage at 0.
                if (_instance.currentProgressLevel < PSectorStateMachine.ProgressLevel.Gold)
                {
                    int progressLevel = (int)_instance.currentProgressLevel;
                    if ((int)_instance.currentProgressLevel < (int)PSectorStateMachine.ProgressLevel.Count)
                    {
                        progressLevel++;
                        _instance.currentProgressLevel = (PSectorStateMachine.ProgressLevel)progressLevel;
                        planetSessionData.currentProgressLevel = (int)progressLevel;
                    }
                    _instance.currentProgressStage = PSectorStateMachine.ProgressStage.StageOne;
                    planetSessionData.currentProgressStage = (int)_instance.currentProgressStage;
                    _instance.progressionIndex = 0;
                    _instance.percentageCompleted = 0;

                }
                else
                {
                    // At Gold or above, both level and stage are set to Count and completion to 1,
                    // marking the planet as fully claimed.
                    _instance.currentProgressStage = PSectorStateMachine.ProgressStage.Count;
                    planetSessionData.currentProgressStage =(int) PSectorStateMachine.ProgressStage.Count;
                    _instance.currentProgressLevel = PSectorStateMachine.ProgressLevel.Count;
                    planetSessionData.currentProgressLevel = (int)PSectorStateMachine.ProgressLevel.Count;
                    _instance.progressionIndex = 0;
                    _instance.percentageCompleted = 1;
                    descriptionText.text = LocalizationManager.Instance.GetText("PROGRESS_REWARD_ALLCLAIMED");

                }
                // Clears the active mission and sets the reward status to -1 in both places before
                // everything is saved in one UpdatePlanetData call.
                planetSessionData.currentActiveMission = string.Empty;
                planetSessionData.areAllMissionCompleted = true;
                planetSessionData.missionNumber = 0;
                _instance.statusOfProgressReward = planetSessionData.statusOfProgressReward = -1;
                PlanetSessionSavedData.Instance().UpdatePlanetData(planetSessionData);
                // Refreshes the planet display from the final level, stage and percentage.
                _instance.SetPlanetProgress((int)_instance.currentProgressLevel, (int)_instance.currentProgressStage, _instance.percentageCompleted);
                string reward_level;
                // A level of Count is reported as "Gold" in analytics; otherwise the new level's
                // enum name is sent.
                if (_instance.currentProgressLevel == PSectorStateMachine.ProgressLevel.Count)
                {
                    reward_level = "Gold";
                }
                else
                {
                    reward_level = _instance.currentProgressLevel.ToString();
                }

                Dictionary<string, object> flurryParams = new Dictionary<string, object>
                                {
                                    { "Planet_Name",_instance.label},
                                    { "Reward_Type",reward_level},
                                    { "Current_level",Hud.Instance()._currentLevel}
                                };
                STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.FLURRY, STAnalytics.EVENT_NAME.Planet_Progress, flurryParams);


            }
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE);
            DestroyProgressPopUp();
        }
    }

    void DestroyProgressPopUp()
    {
        // The object is destroyed in the tween's callback, after the 0.15 second outgoing
        // animation.
        TweenAnimationManager.Instance().PopUpOutgoing(this.gameObject.transform,0.15f, () => { Destroy(this.gameObject); });
    }
}
