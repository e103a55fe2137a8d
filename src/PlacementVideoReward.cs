/*
 * Grants the reward for a finished rewarded video through one shared instance. A caller sets
 * sourceType, and onSuccessCallback where needed, before the video plays. When the video
 * completes, CheckAndRewardOnVideoCompleteSuccess dispatches on that type and then resets it to
 * NONE. The revive and resource-double rewards run the stored callback once and then clear it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PlacementVideoReward 
{
    /// <summary>
    /// Shared instance, created on the first call to Instance() and reused afterwards.
    /// </summary>
    static PlacementVideoReward _instance;
    private int TWO_X_VALUE = 2;
    /// <summary>
    /// Run by the revive and resource-double paths, then set to null so it fires at most once per
    /// assignment.
    /// </summary>
    public Action onSuccessCallback;
    private GameObject sourceObj;

    /// <summary>
    /// Stays NONE until a caller sets it; RewardPlacement returns it to NONE after every dispatch.
    /// </summary>
    public RewardScreenType sourceType = RewardScreenType.NONE;

    public PlacementVideoReward()
    {

    }

    public static PlacementVideoReward Instance()
    {
        if (_instance == null)
            _instance = new PlacementVideoReward();

        return _instance;
    }

    public void CheckAndRewardOnVideoCompleteSuccess()
    {
        // Rewards whatever type was stored before the video started.
        RewardPlacement(sourceType);
    }

    public void RewardPlacement(RewardScreenType type)
    {
        Debug.Log("------Reward placement------" + type);
        // LEVEL_UP, NONE and any other unlisted type grant nothing here but still reach ResetData.
        switch (type)
        {
            case RewardScreenType.LEVEL_UP:
                break;

            case RewardScreenType.SPIN_WHEEL:
                TwoExtraSpin();
                break;

            case RewardScreenType.AM_REVIVE:
                RevivePlayerOnSuccess();
                break;

            case RewardScreenType.AM_RESOURCE_DOUBLE:
                AMDoubleTheResource();
                break;

            default:
                break;
        }

        // Runs for every type, so a repeated completion call finds NONE and grants nothing.
        ResetData();
    }

    private void TwoExtraSpin()
    {
        // The spin wheel is taken from the HUD's close-button object; if either is missing, no
        // spins are granted.
        if(Hud.Instance().go_closeButton != null)
        {
            GameObject gm = Hud.Instance().go_closeButton;
            if (gm != null)
            {
                SpinWheel wheel = gm.GetComponent<SpinWheel>();
                if (wheel != null)
                {
                    wheel.CollectRewardAfterSuccessReward();

                }
            }
        }
    }

    private void UpdateLevelUpUI()
    {
        int currentLevel = Hud.Instance()._currentLevel;
        // Level data is read for the previous level, e.g. current level 5 reads level 4.
        int prevLevel = currentLevel - 1;

        GameObject prefabReward = sourceObj;
        Text textLevel = prefabReward.transform.Find("PopUpBG/Level/LevelText").GetComponent<Text>();
        Text levelTitle = prefabReward.transform.Find("PopUpBG/LevelTitleText").GetComponent<Text>();

        LevelDataStruct levelDataStruct = STGameManager.Instance().GetLevelData(prevLevel);

        GameObject commandGm = prefabReward.transform.Find("PopUpBG/Rewards Panel/Command").gameObject;
        GameObject scienceGm = prefabReward.transform.Find("PopUpBG/Rewards Panel/Research").gameObject;
        GameObject powerGm = prefabReward.transform.Find("PopUpBG/Rewards Panel/Power").gameObject;

        if (levelDataStruct.rewards.command > 0)
        {
            TweenAnimationManager.Instance().LoopBump(commandGm.transform.transform, false, Vector3.one, Vector3.one * 0.5f);
            // The label shows the reward times TWO_X_VALUE, e.g. command 30 displays "60".
            commandGm.transform.Find("#count").GetComponent<Text>().text = (levelDataStruct.rewards.command * TWO_X_VALUE).ToString();
        }
        if (levelDataStruct.rewards.research > 0)
        {
            TweenAnimationManager.Instance().LoopBump(scienceGm.transform, false, Vector3.one, Vector3.one * 0.5f);
            scienceGm.transform.Find("#count").GetComponent<Text>().text = (levelDataStruct.rewards.research * TWO_X_VALUE).ToString();
        }

        if (levelDataStruct.rewards.power > 0)
        {
            TweenAnimationManager.Instance().LoopBump(powerGm.transform, false, Vector3.one, Vector3.one * 0.5f);
            powerGm.transform.Find("#count").GetComponent<Text>().text = (levelDataStruct.rewards.power * TWO_X_VALUE).ToString();
        }

        Button closeBtn = prefabReward.GetComponent<Button>();
        // Each call adds another listener; clicking passes the level's reward values to
        // UpdateResources.
        closeBtn.onClick.AddListener(delegate
        {
            Hud.Instance().UpdateResources(levelDataStruct.rewards.command,
            levelDataStruct.rewards.research,
            levelDataStruct.rewards.power,
            levelDataStruct.rewards.dilithium,
            false, false, false, true, true);
        });
    }

    private void RevivePlayerOnSuccess()
    {
        if (onSuccessCallback != null)
        {
            onSuccessCallback();
            onSuccessCallback = null;
        }
    }

    private void AMDoubleTheResource()
    {
        if (onSuccessCallback != null)
        {
            onSuccessCallback();
            onSuccessCallback = null;
        }
    }

    private void ResetData()
    {
        sourceType = RewardScreenType.NONE;
    }

}
