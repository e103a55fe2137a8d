/*
 * Shows one quest entry in a list and lets the player claim its reward. Init fills in the title,
 * progress text and bar from QuestManager counters, then calls SetRewardProperty once for each
 * nonzero reward kind; that method fills the reward slots in order and stores each amount in a
 * field. claimButtonAction reads those fields later. It refuses the claim in some resource cases;
 * otherwise it records the claim, schedules the item's destruction, updates the HUD, plays sounds,
 * saves, toggles the empty-list text and logs analytics. Init must run before a claim, because the
 * reward fields start at zero.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using UnityEngine.Events;

public class QuestItem : MonoBehaviour
{
    /// <summary>
    /// Kept from Init so that claimButtonAction can pass the quest description on to the
    /// task-complete event.
    /// </summary>
    private Quest questData;
    public GameObject ClaimButton;
    public Text questTitle;
    public Text progressText;
    public Image progressBar;
    public List<GameObject> rewards;
    /// <summary>
    /// Not set in this class; Init copies it to the claim button's interactable state.
    /// </summary>
    public bool isCompleted;
    public string code;
    /// <summary>
    /// The six amount fields below are written only by SetRewardProperty and read by
    /// claimButtonAction.
    /// </summary>
    private int command;
    private int research;
    private int power;
    private int dilithium;
    private int xp;
    private int probe;
    /// <summary>
    /// Index of the next free reward slot; Init resets it to 0 before the slots are filled.
    /// </summary>
    private int rewardIndex;

    private void UpdateProgressBar(float currentValue, float totalvalue)
    {
        // Image.fillAmount clamps to 0..1, so a count of 12 against a total of 10 gives 1.2 and
        // shows a full bar.
        progressBar.fillAmount = currentValue / totalvalue;
    }

    public void Init(Quest quest)
    {
        rewardIndex = 0;
        questData = quest;
        code = quest.code;
        questTitle.text = LocalizationManager.Instance.GetText(quest.label);
        LocalizationManager.Instance.AddText(questTitle, quest.label);
        // Clearing listeners first means an item that is initialised again still claims only once
        // per click.
        ClaimButton.GetComponent<Button>().onClick.RemoveAllListeners();
        ClaimButton.GetComponent<Button>().onClick.AddListener(() => this.claimButtonAction());

        // Gives non-COLLECT quests a 0/1 default. The completed branch or a matching subtype
        // branch below overwrites it.
        if (quest.type != "COLLECT")
        {
            UpdateProgressBar(0, 1);
            progressText.text = LocalizationManager.Instance.GetText("COMMON_PROGRESS") + " : 0" + "/" + "1" + " ";
        }

        // A completed quest shows full progress and the completed label, and no subtype branch
        // runs.
        if (QuestManager.Instance().completedQuestList.Contains(quest.code))
        {
            UpdateProgressBar(1, 1);
            progressText.text = LocalizationManager.Instance.GetText("UI_COMPLETED_LABEL");
        }
        else
        {
            // The subtype is upper-cased before it is compared with the enum name, so "command"
            // and "Command" both match COMMAND. A subtype that matches none of the four branches
            // keeps the default text.
            if (quest.subType.ToUpper() == QuestManager.QUEST_SUBTYPE.COMMAND.ToString())
            {
                //if command collected more than task amount
                progressText.text = LocalizationManager.Instance.GetText("COMMON_PROGRESS") + " : "
                + (QuestManager.Instance().commandCollectedQuest > quest.value ? quest.value : QuestManager.Instance().commandCollectedQuest)
                + "/" + quest.value;
                // The text caps the count at the quest value, but the bar does not. With 12
                // collected out of 10, the text reads 10/10 and the bar gets 1.2, which is clamped
                // to full.
                UpdateProgressBar(QuestManager.Instance().commandCollectedQuest, quest.value);
            }
            else if (quest.subType.ToUpper() == QuestManager.QUEST_SUBTYPE.RESEARCH.ToString())
            {
                progressText.text = LocalizationManager.Instance.GetText("COMMON_PROGRESS") + " : "
                + (QuestManager.Instance().researchCollectedQuest > quest.value ? quest.value : QuestManager.Instance().researchCollectedQuest)
                + "/" + quest.value;
                UpdateProgressBar(QuestManager.Instance().researchCollectedQuest, quest.value);
            }
            else if (quest.subType.ToUpper() == QuestManager.QUEST_SUBTYPE.POWER.ToString())
            {
                progressText.text = LocalizationManager.Instance.GetText("COMMON_PROGRESS") + " : "
                + (QuestManager.Instance().powerCollectedQuest > quest.value ? quest.value : QuestManager.Instance().powerCollectedQuest)
                + "/" + quest.value;
                UpdateProgressBar(QuestManager.Instance().powerCollectedQuest, quest.value);
            }
            else if (quest.subType.ToUpper() == QuestManager.QUEST_SUBTYPE.PROBE.ToString())
            {
                progressText.text = LocalizationManager.Instance.GetText("COMMON_PROGRESS") + " : "
                + (QuestManager.Instance().probeCountQuest > quest.value ? quest.value : QuestManager.Instance().probeCountQuest)
                + "/" + quest.value;
                UpdateProgressBar(QuestManager.Instance().probeCountQuest, quest.value);
            }
        }

        ClaimButton.GetComponent<Button>().interactable = isCompleted;

        // Expects the claim button to have a direct child named "Text" that carries a Text
        // component.
        Text claimText = ClaimButton.transform.Find("Text").GetComponent<Text>();
        claimText.text = (LocalizationManager.Instance.GetText("UI_CLAIM")).ToUpper();

        // The key joins the quest code with UI_CLAIM, so the claim label of each quest item is
        // registered under its own key.
        LocalizationManager.Instance.AddText(claimText, quest.code + "-" + "UI_CLAIM");

        // The order of these checks sets the slot order. A quest that rewards only research and XP
        // fills slot 0 with research and slot 1 with XP.
        if (quest.rewards.command > 0)
        {
            SetRewardProperty("commandIcon", "COMMAND", quest.rewards);
        }
        if (quest.rewards.research > 0)
        {
            SetRewardProperty("researchIcon", "RESEARCH", quest.rewards);
        }
        if (quest.rewards.power > 0)
        {
            SetRewardProperty("powerIcon", "POWER", quest.rewards);
        }
        if (quest.rewards.dilithium > 0)
        {
            SetRewardProperty("dilithiumIcon", "DILITHIUM", quest.rewards);
        }
        if (quest.rewards.points > 0)
        {
            SetRewardProperty("xpIcon1", "XP", quest.rewards);
        }
        if (quest.rewards.probes > 0)
        {
            SetRewardProperty("probe", "PROBE", quest.rewards);
        }

        // Some quests may not contain full reward item, so inactivate those at Quest Prefab
        if (rewardIndex < rewards.Count)
        {
            // Hides every slot from the first unused one to the end of the list.
            for (int loop = rewardIndex; loop < rewards.Count; loop++)
            {
                rewards[loop].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Assumes the prefab has at least as many reward slots as the quest has nonzero reward kinds,
    /// because each call uses the next slot.
    /// </summary>
    void SetRewardProperty(string spriteName, string rewardType, Cost reward)
    {
        rewards[rewardIndex].SetActive(true);
        rewards[rewardIndex].GetComponent<Image>().sprite = ResourceDatabase.Instance().GetSprite(spriteName);
        int rewardAmount = 0;
        switch(rewardType)
        {
            case "COMMAND":
                rewardAmount = reward.command;
                command = rewardAmount;
                break;
            case "RESEARCH":
                rewardAmount = reward.research;
                research = rewardAmount;
                break;
            case "POWER":
                rewardAmount = reward.power;
                power = rewardAmount;
                break;
            case "DILITHIUM":
                rewardAmount = reward.dilithium;
                dilithium = rewardAmount;
                break;
            case "XP":
                rewardAmount = reward.points;
                xp = rewardAmount;
                break;
            case "PROBE":
                rewardAmount = reward.probes;
                probe = rewardAmount;
                break;
        }
        // Concatenating with an empty string turns the amount into its decimal text.
        rewards[rewardIndex].transform.Find("Value").GetComponent<Text>().text = "" + rewardAmount;
        rewardIndex++;
    }

    public void claimButtonAction()
    {
        TweenAnimationManager.Instance().ButtonFeedback(ClaimButton.transform,Vector3.one,Vector3.one * 0.8f);

        // The claim is refused if, for command, research or power, the HUD total is at most its
        // collectible value and this quest grants that resource. Nothing is recorded or destroyed
        // in that case.
        if ((Hud.Instance()._commandTotal <= Hud.Instance()._CollectibleCommand && command > 0) || 
            (Hud.Instance()._researchTotal <= Hud.Instance()._CollectibleResearch && research > 0) || 
            (Hud.Instance()._powerTotal <= Hud.Instance()._CollectiblePower && power > 0))
        {
            Hud.Instance().ShowPopUpMsg("RESOURCE_CANT_CLAIM", 1.5f, Color.green);
            return;
        }

        // Claims are keyed by the GameObject's name, not by the quest code, and the Contains check
        // keeps duplicates out.
        if (!QuestManager.Instance().claimedQuestList.Contains(gameObject.name))
        {
            QuestManager.Instance().claimedQuestList.Add(gameObject.name);
        }

        bool active = false;

        // The destroy is delayed by 0.35 s, so the object and its parent stay reachable for the
        // rest of this method.
        Destroy(gameObject, 0.35f);

        for(int i = 0; i < gameObject.transform.parent.childCount; i++)
        {
            if (gameObject.transform.parent.GetChild(i).gameObject.activeSelf)
            {
                active = true;
                break;
            }
        }
        Hud.Instance().COUNTER_QUEST--;
        // Resource amounts are passed negated.
        Hud.Instance().UpdateResources(-command, -research, -power, -dilithium, true, false, false,true,false);
        if (command > 0)
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_SV_COMMAND);
            Hud.Instance().MoveResourceIconToHUD(ShipView.RESOURCE.COMMAND, ClaimButton.transform.position);
        }
        if (research > 0)
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_SV_RESEARCH);
            Hud.Instance().MoveResourceIconToHUD(ShipView.RESOURCE.RESEARCH, ClaimButton.transform.position);
        }
        if (power > 0)
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_SV_POWER);
            Hud.Instance().MoveResourceIconToHUD(ShipView.RESOURCE.POWER, ClaimButton.transform.position);
        }
        if (dilithium > 0)
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_DILITHIUM_ADDTOHUD);
            Hud.Instance().MoveResourceIconToHUD(ShipView.RESOURCE.DILITHIUM, ClaimButton.transform.position);
        }
        // When the quest gives XP, the XP update receives the claim button's transform; otherwise
        // it receives null and the generic collection sound plays.
        if (xp > 0)
        {
            Hud.Instance().UpdateRewardsXP(xp, ClaimButton.transform);
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_FLY_XP);
        }
        else
        {
            Hud.Instance().UpdateRewardsXP(xp,null);
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_AM_GENERIC_COLLECTION);
        }

        Hud.Instance().UpdateNotificationCounter();

        // Saves the quests first, then refreshes the shared hashed data, so the claim is part of
        // what gets hashed.
        QuestSessionSavedData.Instance().saveQuests(true);
        SessionCommon.Instance().UpdateAllCommonDataToHash();

        Transform questContentPanel = QuestManager.Instance().questUIManager.GetComponent<QuestUIManager>().questContentPanel.transform;
        int childCounter = 0;

        // This item counts as inactive, since it stays active in the hierarchy until the delayed
        // destroy runs.
        for (int i = 0; i < questContentPanel.childCount; i++)
        {
            // This item still counts as a child until the delayed destroy runs, so it is counted
            // as if it were already gone.
            if (!questContentPanel.GetChild(i).gameObject.activeInHierarchy || questContentPanel.GetChild(i) == transform)
                childCounter++;
        }

        // With 3 children, 2 of them hidden plus this item, the counter reaches 3 >= 3 and the
        // no-quest text is shown.
        if (childCounter >= questContentPanel.childCount)
        {
            QuestManager.Instance().questUIManager.GetComponent<QuestUIManager>().noQuestText.gameObject.SetActive(true);
        }
        else
        {
            QuestManager.Instance().questUIManager.GetComponent<QuestUIManager>().noQuestText.gameObject.SetActive(false);
        }

        Dictionary<string, object> parameter;

        var dictionary = new Dictionary<string, object>();
        dictionary.Add("Current_level", Hud.Instance()._currentLevel);
        dictionary.Add("Task_code", code);
        dictionary.Add("Command", command);
        dictionary.Add("Research", research);
        dictionary.Add("Power", power);
        dictionary.Add("Dilithium", dilithium);
        dictionary.Add("XP", xp);
        // Probe is logged as the constant 1, not as the stored probe amount.
        dictionary.Add("Probe", 1);

        parameter = dictionary;

        STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.TASK_CLAIM, parameter);

        // The amounts are passed in the order dilithium, command, research, power, which differs
        // from the order of the analytics dictionary.
        STGameManager.Instance().TriggerTaskCompletesEvent(code, "Quest", questData.description, dilithium, command, research, power, null);
    }
}
