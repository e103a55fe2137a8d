using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// The user interface of the fleet battle (a component of the PvP scene, found with Instance()):
/// the two players' names and pictures, the ability icon panels, the win and loss screens and the
/// exit back to the star system.
///
/// The objects are looked up under the battle canvas "FleetBattleCanvas" (_canvasObj) when they are
/// not set in the inspector: "ShipAbilityPanel/Viewport", "OfficerAbilityPanel/Viewport",
/// "AbilityPreviewHolder", "PlayerProfile/ProfileName", "PlayerProfile/ProfileImage",
/// "OpponentProfile/ProfileName", "OpponentProfile/ProfileImage", "WinScreen", "LooseScreen" and
/// "ExitButton".
///
/// The end of a battle: the screen is shown, the battle stops (FBGameplayHandler.GameOver) and the
/// result is recorded: rank points (won: rankPointsRewardsValue, lost: rankPointsPenaltyValue),
/// experience for a win, the battle history (SessionCommon.UpdatePvPBattleData) and, outside the
/// tutorial, the damage the fleet took (STGameManager.damageRooms, makeOfficersSick). The exit
/// button comes up when the screen's animation has played (AnimationEvent.
/// OnPvPWinScreenAnimationComplete) or, for a screen without that animation, after
/// EXIT_BUTTON_DELAY seconds; it takes the player back to the star system.
/// </summary>
public class FBUIManager : MonoBehaviour
{
	private static FBUIManager _instance;

	// Seconds from the end screen to its exit button when no animation event brings it first.
	public float EXIT_BUTTON_DELAY = 3f;

	public GameObject _canvasObj;
	public GameObject _shipAbilityIconsViewport;
	public GameObject _officerAbilityIconsViewport;
	public Transform abilityPreviewHolder;

	public Text playerNameText;
	public Text opponentNameText;
	public Image playerProfileImage;
	public Image opponentProfileImage;
	public GameObject winScreen;
	public GameObject looseScreen;
	public Button exitButton;

	private bool isResultShown;
	private bool isExiting;

	public static FBUIManager Instance()
	{
		if (_instance == null)
		{
			_instance = FindObjectOfType<FBUIManager>();
		}
		return _instance;
	}

	void Awake()
	{
		_instance = this;
		if (_canvasObj == null)
		{
			_canvasObj = GameObject.Find("FleetBattleCanvas");
		}
		if (_canvasObj == null)
			return;
		Transform canvas = _canvasObj.transform;
		if (_shipAbilityIconsViewport == null) _shipAbilityIconsViewport = FindObject(canvas, "ShipAbilityPanel/Viewport");
		if (_officerAbilityIconsViewport == null) _officerAbilityIconsViewport = FindObject(canvas, "OfficerAbilityPanel/Viewport");
		if (abilityPreviewHolder == null) abilityPreviewHolder = canvas.Find("AbilityPreviewHolder");
		if (playerNameText == null) playerNameText = FindComponent<Text>(canvas, "PlayerProfile/ProfileName");
		if (opponentNameText == null) opponentNameText = FindComponent<Text>(canvas, "OpponentProfile/ProfileName");
		if (playerProfileImage == null) playerProfileImage = FindComponent<Image>(canvas, "PlayerProfile/ProfileImage");
		if (opponentProfileImage == null) opponentProfileImage = FindComponent<Image>(canvas, "OpponentProfile/ProfileImage");
		if (winScreen == null) winScreen = FindObject(canvas, "WinScreen");
		if (looseScreen == null) looseScreen = FindObject(canvas, "LooseScreen");
		if (exitButton == null) exitButton = FindComponent<Button>(canvas, "ExitButton");
	}

	void Start()
	{
		if (winScreen != null) winScreen.SetActive(false);
		if (looseScreen != null) looseScreen.SetActive(false);
		if (exitButton != null) exitButton.gameObject.SetActive(false);
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	private static GameObject FindObject(Transform root, string path)
	{
		Transform t = root.Find(path);
		return t != null ? t.gameObject : null;
	}

	private static T FindComponent<T>(Transform root, string path) where T : Component
	{
		Transform t = root.Find(path);
		return t != null ? t.GetComponent<T>() : null;
	}

	/// <summary>
	/// The names of the player (the host's side) and of the opponent.
	/// </summary>
	public void setNames(string playerName, string opponentName)
	{
		if (playerNameText != null)
			playerNameText.text = playerName;
		if (opponentNameText != null)
			opponentNameText.text = opponentName;
		STGameManager.Instance().FBPlayerName = playerName;
		STGameManager.Instance().FBEnemyName = opponentName;
	}

	/// <summary>
	/// The pictures of the player and of the opponent, by sprite name (avatar or officer portrait).
	/// </summary>
	public void SetPlayerProfilePictures(string playerImageCode, string opponentImageCode)
	{
		if (playerProfileImage != null && !string.IsNullOrEmpty(playerImageCode))
			playerProfileImage.sprite = ResourceDatabase.Instance().GetSprite(playerImageCode);
		if (opponentProfileImage != null && !string.IsNullOrEmpty(opponentImageCode))
			opponentProfileImage.sprite = ResourceDatabase.Instance().GetSprite(opponentImageCode);
	}

	/// <summary>
	/// The player has won: every ship of the other side is destroyed.
	/// </summary>
	public void WinScreen()
	{
		ShowResult(true);
	}

	/// <summary>
	/// The player has lost: all of the player's ships are destroyed.
	/// </summary>
	public void LooseScreen()
	{
		ShowResult(false);
	}

	/// <summary>
	/// The opponent of an online battle has left before the end: a win for the player still there.
	/// </summary>
	public void OnlineWinScreen()
	{
		if (isResultShown)
			return;
		Hud.Instance().ShowPopUpMsg(LocalizationManager.Instance.GetText("PVP_OPPONENTS_LEFT"), Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_NORMAL);
		ShowResult(true);
	}

	/// <summary>
	/// Shows the exit button of the end screen (from the screen's animation or after the delay).
	/// </summary>
	public void EnableExitButton()
	{
		CancelInvoke("EnableExitButton");
		if (exitButton == null)
			return;
		exitButton.gameObject.SetActive(true);
		exitButton.interactable = true;
		exitButton.onClick.RemoveAllListeners();
		exitButton.onClick.AddListener(ExitButtonAction);
	}

	/// <summary>
	/// Leaves the battle for the star system.
	/// </summary>
	public void ExitButtonAction()
	{
		if (isExiting)
			return;
		isExiting = true;
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC, false, false, 1f, false);
		SoundManager.Instance().stopSound((int)SoundManager.SOUND_ID.LOOP_PVP_BATTLE);

		FBGameplayHandler handler = FBGameplayHandler.Instance();
		if (handler != null)
		{
			handler.GameOver();
			handler.DestroyVfx();
		}
		if (FBGameplayHandler.Instance() != null && FBGameplayHandler.Instance()._battleMode == FBGameplayHandler.BattleMode.ONLINE_MODE && FBNetworkManager.Instance != null)
		{
			FBNetworkManager.Instance.Disconnect();
		}
		if (FBShipManager.Instance()._playerList != null)
		{
			FBMapManager.Instance().Destroy();
		}

		bool inTutorial = !(bool)TutorialSessionSavedData.Instance().GetTutorialData("PVPCOMPLETED");
		if (MainDriver.Instance()._tutManager != null && inTutorial)
		{
			MainDriver.Instance()._tutManager.FireEvent("LOADSYSTEM");
		}

		MainDriver.Instance().sceneLoading = Const.SCENE.System.ToString();
		Hud.Instance().enableCommonHudCanvas(true);
		MainDriver.Instance().enableLoading(true, true);
		MainDriver.Instance().setLoadingHint(3);
		MainDriver.Instance().systemAssetDownloader.LoadAssetBundle(new Dictionary<int, object>(), null);
	}

	private void ShowResult(bool won)
	{
		if (isResultShown)
			return;
		isResultShown = true;

		FBGameplayHandler handler = FBGameplayHandler.Instance();
		bool againstBots = handler == null || handler._battleMode != FBGameplayHandler.BattleMode.ONLINE_MODE;
		if (handler != null)
		{
			handler.GameOver();
		}

		FBShipManager shipManager = FBShipManager.Instance();
		shipManager.DeleteAbilityPreview(true);
		if (shipManager.shipIconsiSUIContentRoots != null)
			shipManager.DisableAllShipAbilityIcons();
		if (shipManager.officerIconsiSUIContentRoots != null)
			shipManager.DisableAllShipOfficerAbilityIcons();

		if (winScreen != null) winScreen.SetActive(won);
		if (looseScreen != null) looseScreen.SetActive(!won);
		SoundManager.Instance().stopSound((int)SoundManager.SOUND_ID.LOOP_PVP_BATTLE);
		SoundManager.Instance().playSound(won ? SoundManager.SOUND_ID.PVP_WIN : SoundManager.SOUND_ID.PVP_LOOSE, false, false, 1f, false);

		RecordResult(won, againstBots);

		Invoke("EnableExitButton", EXIT_BUTTON_DELAY);
	}

	private void RecordResult(bool won, bool againstBots)
	{
		Hud hud = Hud.Instance();
		if (won)
		{
			hud.UpdatePublicRankPoints(hud.PVP_RANKPOINTS_REWARD);
			hud.UpdateRewardsXP(Hud.XP_PVP_SUCCESS);
		}
		else
		{
			hud.UpdatePublicRankPoints(-hud.PVP_RANKPOINTS_PENALTY);
		}
		SessionCommon.Instance().UpdatePvPBattleData(won);

		STAnalytics.EVENT_NAME eventName;
		if (againstBots)
			eventName = won ? STAnalytics.EVENT_NAME.BATTLE_WIN_BOT : STAnalytics.EVENT_NAME.BATTLE_LOST_BOT;
		else
			eventName = won ? STAnalytics.EVENT_NAME.BATTLE_WIN_REALPLAYER : STAnalytics.EVENT_NAME.BATTLE_LOST_REALPLAYER;
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("Current_level", hud._currentLevel);
		parameters.Add("No.of_ships", STGameManager.Instance().getAvailableShipsforBattle().Count);
		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, eventName, parameters);

		// The fleet's damage stays with the ships: rooms of a hit flag ship break and the officers
		// of a destroyed ship fall sick. The tutorial fleet is not the player's own.
		if ((bool)TutorialSessionSavedData.Instance().GetTutorialData("PVPCOMPLETED"))
		{
			STGameManager.Instance().damageRooms();
			STGameManager.Instance().makeOfficersSick();
		}
	}
}
