/*
 * Builds the quest popup. Start localizes the title and empty-state text, creates one quest item
 * per unclaimed quest from QuestManager under questContentPanel, and sets the HUD quest counter
 * from the completed and new quest tallies. It then calls updateQuests to unlock claim buttons
 * whose progress is full and to move those items to the top. closeButtonAction is registered with
 * ExitTheGame, and both it and OnDestroy unregister it and clear the panel-active flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class QuestUIManager : MonoBehaviour {

	public GameObject questContentPanel;
	public GameObject closeButtonObj;
	public Text noQuestText;

	void Start () {
		// Clearing first means one click runs the close action once, even if listeners were
		// attached before.
		closeButtonObj.GetComponent<Button>().onClick.RemoveAllListeners();
		closeButtonObj.GetComponent<Button>().onClick.AddListener(() =>
		{
			TweenAnimationManager.Instance().ButtonFeedback(closeButtonObj.transform, Vector3.one, Vector3.one * 0.8f);
			closeButtonAction();
		});

		Text titleText = this.gameObject.transform.Find("TitleParent/Title").GetComponent<Text>();
		titleText.text = LocalizationManager.Instance.GetText("UI_TASK").ToUpper();
		LocalizationManager.Instance.AddText(titleText, "UI_TASK");

		noQuestText.text = LocalizationManager.Instance.GetText("UI_TASK_COMPLETED");
		LocalizationManager.Instance.AddText(noQuestText, "UI_TASK_COMPLETED");
		List<Quest> questList = new List<Quest>();

		questList = QuestManager.Instance().getUnclaimedList();

		if(questList.Count == 0)
		{
			noQuestText.gameObject.SetActive(true);
		}
		else
		{
			noQuestText.gameObject.SetActive(false);
		}

		// Walking backward while appending each child at the end shows the quests in reverse list
		// order.
		for (int i = questList.Count - 1; i >= 0 ; i--) {
			GameObject iQuest = Instantiate(Resources.Load ("Prefabs/Common/Quests")) as GameObject;

			QuestItem iQuestItem = iQuest.GetComponent<QuestItem> ();

			if (QuestManager.Instance().completedQuestList.Contains(questList[i].code)) 
			{
				iQuestItem.isCompleted = true;
				// completedQuest serves as a running tally here; it feeds COUNTER_QUEST below and
				// is reset to zero right after.
				QuestManager.Instance().completedQuest++;
			}

			iQuestItem.Init (questList[i]);

			iQuest.name = questList [i].code;

			iQuest.transform.SetParent (questContentPanel.transform);

			iQuest.GetComponent<RectTransform>().localPosition = new Vector3(0f,0f,0f);

			iQuest.transform.localScale = Vector3.one;

			iQuest.transform.Find ("ClaimButton").gameObject.SetActive (true);

		}
		Hud.Instance().COUNTER_QUEST = QuestManager.Instance().completedQuest + QuestManager.Instance().newQuest;
		Hud.Instance().UpdateNotificationCounter();

		QuestManager.Instance().completedQuest = 0;

		updateQuests ();

		ExitTheGame.Instance ().AddActionToList (this.closeButtonAction);
	}

	public void updateQuests()
	{
		for (int i = 0; i < questContentPanel.transform.childCount; i++) {

			Transform iChild = questContentPanel.transform.GetChild (i);

			if( iChild.gameObject.GetComponent<QuestItem>().isCompleted)
			{
				iChild.SetAsFirstSibling ();

			}
			else
			{
				Button claimButton = iChild.Find ("ClaimButton").GetComponent<Button> ();
				Image progressBar =  iChild.Find ("ProgressBg/ProgressBar").GetComponent<Image> ();

				// The not-yet-interactable check stops repeated calls from counting the same quest
				// twice in COUNTER_QUEST.
				if (!claimButton.IsInteractable() && progressBar.fillAmount == 1) 
				{
					claimButton.interactable = true;

					iChild.SetAsFirstSibling ();

					Hud.Instance ().COUNTER_QUEST++;
				}
			}
		}

		Hud.Instance().UpdateNotificationCounter();
	}

	public void closeButtonAction()
	{
		ExitTheGame.Instance () .RemoveActionFromList (this.closeButtonAction);
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE, false, false, 1.0f, false);
		Hud.Instance().BlackOutBackground(false, false);
		QuestManager.Instance().isQuestPanelActive = false;
		// Destroy runs only from the tween's completion callback, so without a
		// TweenAnimationManager the panel object stays.
		if(TweenAnimationManager.Instance() != null)
		{	
			TweenAnimationManager.Instance().PopUpOutgoing(this.gameObject.transform, 0.15f, () =>  {
				Destroy(this.gameObject);
			});
		}

		if( MainDriver.Instance()._tutManager != null && !(bool)TutorialSessionSavedData.Instance().GetTutorialData ("SHIPVIEWCOMPLETED")) 
		{
			MainDriver.Instance()._tutManager.FireEvent("SVEND");
		}

	}

	public void OnDestroy()
	{
		// Unregistering here also covers a panel destroyed without going through
		// closeButtonAction.
		ExitTheGame.Instance () .RemoveActionFromList (this.closeButtonAction);
		QuestManager.Instance().isQuestPanelActive = false;
	}
		
}
