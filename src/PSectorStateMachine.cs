using Framework.StateMachine;
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Each planet runs one of these machines; every state's Enter writes the planet's saved
/// planetState code and refreshes its label before saving the planet data back.
/// </summary>
public class PSectorStateMachine : Framework.StateMachine.MachineBehaviour
{
    public PSectorManager.SECTOR_STATE_SAVE state;
    public string label;
    public string planetCode = string.Empty;
    public int planetIndex;
    public int missionIndex; 		//Variable 'missionIndex' used to hold the current active mission by the user.
	public int missionTotalCount; 	//Variable 'missionTotalCount' used to decide the mission total count  among the planet.

    public Animator progressAnim;

    public PlanetDataStruct planetDataStruct;

    public Color[] progressColorList;

    public enum ProgressLevel { Bronze, Silver, Gold, Count };
    public enum ProgressStage { StageOne, StageTwo, StageThree, Count };

    public ProgressLevel currentProgressLevel;
    public ProgressStage currentProgressStage;

    public int statusOfProgressReward;

    public bool isMissionWon;                     // This variable currently not in use.

    public float percentageCompleted;
    public float progressionIndex;
    public float progressionTotalCount;
    public const int TOTAL_PERCENTAGE_PLANET_COMPLETED = 100;
    public const int TOTAL_NUM_PROGRESS_LEVELS = 3;
    public string currentActiveMission;

    //Locking system.
    public bool isPlanetUnLocked; // Use to lock the planet. let say the starter planet is unlocked in beginning there is no need to 
    //unlocked for the user side but some other planets are should be unlocked first and then they can use them.
    public int unlockType;
    public int unlockValue;	// for number to be unlocked .
    public int pvpLevel;		// This variable used to enter the game in the pvp level perspective.
    public int pvpTotalCount;	// Total pvp level ,regardless to the planets selection.


    public Text planetStateLabel;
    public Timer timer;

    public GameObject occupiedPanelObj; // this is the area which includes fleets counter, when planet is occupied.
    public GameObject lockedPanelObj;

    public GameObject fleetsCountContentObj;
    public GameObject glowObj;					// The glowing effect in the start play phase.

    public string stateName; //For setting Fill Amount

    public GameObject fleetSlot;


    public GameObject progressRewardButtonGO;
    public GameObject progressPanel;
    public GameObject[] progressBadges;
    public GameObject[] progressFiller;

    /// <summary>
    /// Init must run before SetInitialState, since the idle state may touch the progress badges and
    /// fillers that Init looks up.
    /// </summary>
    public override void AddStates()
    {
        AddState<PSectorIdleState>();              // this is planet in a neutral state , once planet is selected then planet mission begins.
        AddState<PSectorProbingState>();
        AddState<PSectorProbingCompleteState>();
		AddState<PSectorMissionCompleteState>();
        AddState<PSectorMissionActiveState>();		// Mission in action.
        AddState<PSectorOccupiedState>();
        AddState<PSectorPVPActiveState>();
        AddState<PSectorLockedState>();
        Init();
        SetInitialState<PSectorIdleState>();
    }

    public void Init()
    {
        currentProgressStage = ProgressStage.StageOne;

        percentageCompleted = 0;
        
        // Init expects child objects named "Progress", "ProgressRewardsButton" and
        // "Progress/Level1..3/Fill" and "/Badge"; if one is missing, .gameObject throws before any
        // null check is reached.
        progressPanel = transform.Find("Progress").gameObject;
        progressAnim = progressPanel.transform.GetComponent<Animator>();

        progressBadges = new GameObject[TOTAL_NUM_PROGRESS_LEVELS];
        progressFiller = new GameObject[TOTAL_NUM_PROGRESS_LEVELS];
        progressRewardButtonGO = transform.Find("ProgressRewardsButton").gameObject;
        if (progressRewardButtonGO != null)
        { progressRewardButtonGO.SetActive(false); }
        // Level children are numbered from 1, so index i maps to "Level" + (i + 1): i = 0 finds
        // "Progress/Level1".
        for (int i = 0; i < TOTAL_NUM_PROGRESS_LEVELS; i++)
        {
            progressFiller[i] = transform.Find("Progress/Level" + (i + 1) + "/Fill").gameObject;
            progressBadges[i] = transform.Find("Progress/Level" + (i + 1) + "/Badge").gameObject;
            progressBadges[i].transform.GetComponent<Image>().enabled = true;
        }

    }
    /* Method 'addFleetSlots' take the input parameter as the obj which we want create the fleet counter
     * Once fleet created, it then adjusted in the grid layout group offered by the unity.
     * The counter initialized from the prefab file, and new counter will be added from the prefab.*/
    public void addFleetSlots(int index, GameObject obj, int glowCount)
    {
        fleetSlot = Instantiate(Resources.Load("Prefabs/System/fleetsBattleSectorUI")) as GameObject; //status bar number slot
        fleetSlot.name = "fleetSlot" + index;
        // Parenting under a GridLayoutGroup resets the layout, and the scale is reset afterwards
        // because reparenting can leave a non-unit scale.
        fleetSlot.transform.SetParent(obj.transform); // Set parent as per the GridLayoutGroup display them accordingly.
        fleetSlot.transform.localScale = new Vector3(1f, 1f, 1f);
        if(index < glowCount)
        {
            glowObj = fleetSlot.transform.Find("glow").gameObject;
            glowObj.SetActive(true);
        }
    }

    public override void Execute()
    {
        base.Execute();

        // stateName is refreshed every frame after the base Execute has run, so it always names
        // the state in force after any change made this frame.
        stateName = currentState.ToString();
    }

    /// <summary>
    /// Sets the planet progress based on the state of the planet
    /// </summary>
    public void SetPlanetProgress(int level, int stage, float progress)
	{
        if (level >= TOTAL_NUM_PROGRESS_LEVELS)
        {
            level = TOTAL_NUM_PROGRESS_LEVELS - 1;
        }
        if (stage >= TOTAL_NUM_PROGRESS_LEVELS)
        {
            stage = TOTAL_NUM_PROGRESS_LEVELS - 1;
            progress = 1.0f;
        }

        for (int i = 0; i < TOTAL_NUM_PROGRESS_LEVELS; i++)
        {
            progressBadges[i].transform.GetComponent<Image>().color = progressColorList[level];
        }

        // Every filler before the current stage is shown full in the level colour, and every
        // filler after it is emptied; the current stage is then set to the partial progress.
        for (int i = 0; i < TOTAL_NUM_PROGRESS_LEVELS; i++)
        {
            progressFiller[i].transform.GetComponent<Image>().fillAmount = 1.0f;
            
            if (i < stage)
            {
                progressFiller[i].transform.GetComponent<Image>().color = progressColorList[level];
            }
            else
            {
                progressFiller[i].transform.GetComponent<Image>().fillAmount = 0;
            }
        }
        progressFiller[stage].transform.GetComponent<Image>().fillAmount = progress;
        progressFiller[stage].transform.GetComponent<Image>().color = progressColorList[level];
	}

    public void OnClickProgressRewardsButton()
    {
        GameObject progressRewardPopUpGO = PopUp.Instance().CreateProgressRewardPopUp();

        ProgressRewardPopup progressRewardPopup = progressRewardPopUpGO.GetComponent<ProgressRewardPopup>();
        int energyAmount    = 0;
        int recallAmount    = 0;
        int creditAmount    = 0;
        int dilithiumAmount = 0;

        // Reward strings are "#"-separated in the order energy, recall, credit, dilithium, for
        // example "10#2#500#0". The string needs at least four numeric fields, or the parse below
        // throws.
        string[] Rewards = null;
        if (currentProgressLevel == ProgressLevel.Bronze)
        {
            Rewards = planetDataStruct.bronzeRewards.Split('#');
        }
        else if (currentProgressLevel == ProgressLevel.Silver)
        {
            Rewards = planetDataStruct.silverRewards.Split('#');
        }
        else if (currentProgressLevel == ProgressLevel.Gold)
        {
            Rewards = planetDataStruct.goldRewards.Split('#');
        }
        else
        {
            string s = "0#0#0#0";
            Rewards = s.Split('#');
        }
        // A statusOfProgressReward of -1 blocks claiming. Otherwise claiming needs full completion
        // (percentageCompleted of at least 1.0) and the last stage.
        if (statusOfProgressReward != -1)
        {
            if (percentageCompleted >= 1.0f && currentProgressStage == ProgressStage.StageThree)
            {
                progressRewardPopup.EnableClaim(this.GetComponent<PSectorStateMachine>());
            }
        }
        // This branch only matches once the stage has moved past StageThree to Count on Gold,
        // which means every tier has been claimed; the text is then re-centred because the
        // subtitle is hidden.
        if (currentProgressLevel >= ProgressLevel.Gold && currentProgressStage >= ProgressStage.Count)
        {
            progressRewardPopup.descriptionText.text = LocalizationManager.Instance.GetText("PROGRESS_REWARD_ALLCLAIMED");
            progressRewardPopup.subtitleText.gameObject.SetActive(false);
            RectTransform rect = progressRewardPopup.descriptionText.GetComponent<RectTransform>();
            rect.anchorMin = new Vector2(0.5f, 0.5f);
            rect.anchorMax = new Vector2(0.5f, 0.5f);
            rect.pivot = new Vector2(0.5f, 0.5f);
            rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, -50);
        }
        if (Rewards != null)
        {
            energyAmount    = int.Parse(Rewards[0]);
            recallAmount    = int.Parse(Rewards[1]);
            creditAmount    = int.Parse(Rewards[2]);
            dilithiumAmount = int.Parse(Rewards[3]);
            progressRewardPopup.UpdateRewards(energyAmount, recallAmount, creditAmount, dilithiumAmount);
        }
    }
}
