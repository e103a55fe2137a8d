using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// The officer training window of the HUD. Hud.ShowOfficerTrainingWindoow sets the officer and
/// tweens the child "Panel" in; Hud.HideOfficerTrainingWindow tweens it out. The window shows the
/// officer's name and four skills and one option per kind of training (combat, science,
/// diplomacy, engineering, special) with its cost from the training master data (oc11). Choosing
/// an option sends the officer to a training room of that kind that is not training anyone,
/// through ShipView.CheckTrainingRoomStatusAndProceed, which confirms the cost and starts the
/// training. With no such room on the ship the room store opens on its "other" rooms.
/// </summary>
public class TrainingOfficerUI : MonoBehaviour
{
	// The kinds of training in the order of trainingButtons and trainingCostTexts, and the room
	// that trains each.
	private static readonly ShipView.TrainingType[] TRAINING_TYPES =
	{
		ShipView.TrainingType.Combat,
		ShipView.TrainingType.Science,
		ShipView.TrainingType.Diplomacy,
		ShipView.TrainingType.Engineering,
		ShipView.TrainingType.Special
	};

	private static readonly ShipView.RoomType[] TRAINING_ROOM_TYPES =
	{
		ShipView.RoomType.TrainingCombat,
		ShipView.RoomType.TrainingScience,
		ShipView.RoomType.TrainingDioplomacy,
		ShipView.RoomType.TrainingEngineering,
		ShipView.RoomType.Training
	};

	// Subcategory of Hud.OpenStoreAndRedirectToSubcategory with the training rooms.
	private const int STORE_SUBCATEGORY_OTHER = 3;

	public Transform CloseButton;
	public Text officerNameText;
	public Text combatSkillText, scienceSkillText, diplomacySkillText, engineeringSkillText;
	public Button[] trainingButtons;
	public Text[] trainingCostTexts;

	private string currentOfficerCode;

	/// <summary>
	/// Fills the window for the officer and wires the option and close buttons.
	/// </summary>
	public void SetCurrentOfficer(string officerCode)
	{
		currentOfficerCode = officerCode;
		SessionOfficerData officerData = SessionOfficerSavedData.Instance().getOfficerData(officerCode);
		officerNameText.text = officerData.label;
		combatSkillText.text = officerData.combatSkills.ToString();
		scienceSkillText.text = officerData.scienceSkills.ToString();
		diplomacySkillText.text = officerData.diplomacySkills.ToString();
		engineeringSkillText.text = officerData.engineeringSkills.ToString();

		for (int i = 0; i < TRAINING_TYPES.Length; i++)
		{
			TrainingCost cost = GameInfoController.Instance().GetTrainingCost(TRAINING_TYPES[i]);
			trainingCostTexts[i].text = CostText(cost);
			int option = i;
			// Listeners are cleared first because the window is filled again for each officer.
			trainingButtons[i].onClick.RemoveAllListeners();
			trainingButtons[i].onClick.AddListener(() =>
			{
				TweenAnimationManager.Instance().ButtonFeedback(trainingButtons[option].transform, Vector3.one, Vector3.one * 0.8f);
				SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM, false, false, 1f, false);
				TrainInRoom(TRAINING_ROOM_TYPES[option]);
			});
		}

		Button closeButton = CloseButton.GetComponent<Button>();
		closeButton.onClick.RemoveAllListeners();
		closeButton.onClick.AddListener(Hud.Instance().HideOfficerTrainingWindow);
	}

	/// <summary>
	/// Hands the officer to the first room of the type that is not training; when every such room
	/// is training, says so; with none built, opens the room store.
	/// </summary>
	private void TrainInRoom(ShipView.RoomType roomType)
	{
		List<RoomStateMachine> rooms = Ship.Instance().GetAllStorageRoomsInShipByType(roomType);
		if (rooms.Count == 0)
		{
			Hud.Instance().OpenStoreAndRedirectToSubcategory(STORE_SUBCATEGORY_OTHER);
			return;
		}
		for (int i = 0; i < rooms.Count; i++)
		{
			if (!rooms[i].IsCurrentState<RoomStateTraining>())
			{
				SVPlayerStateMachine psm = SVPlayerManager.Instance().getPlayer(currentOfficerCode);
				ShipView.Instance().CheckTrainingRoomStatusAndProceed(psm, rooms[i]);
				return;
			}
		}
		Hud.Instance().ShowPopUpMsg("SV_TRAININGROOM_FULL", Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_ALERT);
	}

	/// <summary>
	/// The non-zero parts of the cost, one a line.
	/// </summary>
	private static string CostText(TrainingCost cost)
	{
		List<string> parts = new List<string>();
		if (cost.command > 0)
			parts.Add(cost.command + " " + LocalizationManager.Instance.GetText("UI_COMMAND"));
		if (cost.research > 0)
			parts.Add(cost.research + " " + LocalizationManager.Instance.GetText("UI_RESEARCH"));
		if (cost.power > 0)
			parts.Add(cost.power + " " + LocalizationManager.Instance.GetText("UI_POWER"));
		if (cost.dilithium > 0)
			parts.Add(cost.dilithium + " " + LocalizationManager.Instance.GetText("UI_DILITHIUM"));
		return string.Join("\n", parts.ToArray());
	}
}
