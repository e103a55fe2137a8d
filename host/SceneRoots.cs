// The engine's side of the scenes and prefabs, which are not written: the build list (build index =
// Const.SCENE value), and for each scene only the objects that the code looks up there by name, tag or
// type (GameObject.Find, FindWithTag, FindObjectOfType, Camera.main, the X.Instance() lookups), with the
// components the code takes from them; under the HUD and loading canvases (and the ship view object)
// also the named children the code finds on them by path and the inspector links of their components
// as blank objects (Contents), and the values a scene file gives back for unset serialized fields.
// The prefabs that the code instantiates are held beside this file (the *Prefabs.cs files, partial
// parts of this class) in the same notation: Resources paths answer from Resources.StandInPrefabs,
// bundle prefabs from BundlePrefabs through the bundle that the code loads them from (map prefabs are
// built from the Tiled maps in data/maps). The editor's wiring comes with them: buttons and toggles
// set to their handlers, and the animator states whose animation events the Animator stand-in sends.
// Art is not there; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using X_UniTMX;
using Object = UnityEngine.Object;

public static partial class SceneRoots
{
	/// <summary>Sets the build list, the scene builder and the bundles' prefab builder.</summary>
	public static void Install()
	{
		EngineLoop.SceneNames = Enum.GetNames(typeof(Const.SCENE));
		EngineLoop.SceneBuilder = Build;
		AssetBundle.StandInPrefabBuilder = (bundle, asset) => MapPrefab(bundle, asset) ?? BundlePrefab(bundle + "/" + asset) ?? BundlePrefab(asset);
		s_BundlePrefabs.Clear();
		BootPrefabs();
		AwayPrefabs();
		ShipPrefabs();
		FleetPrefabs();
		MetaPrefabs();
	}

	/// <summary>Creates the root objects of the scene just loaded.</summary>
	public static void Build(string scene)
	{
		s_Built.Clear();
		switch (scene)
		{
			case nameof(Const.SCENE.PermissionCheck):
				Root("PermissionGranter", typeof(PermissionGranter), typeof(PermissionController));
				break;

			case nameof(Const.SCENE.Loader):
			{
				// MainDriver keeps its own object across scenes (and adds its loaders itself); the
				// service objects found by name in every scene live under it.
				GameObject driver = Root("MainDriver", typeof(MainDriver), typeof(SessionManager), typeof(FriendSessionManager), typeof(OfficerHealingManager));
				Child(driver, "Facebook", typeof(FacebookManager));
				Child(driver, "SkApiHandler", typeof(SKApiHandler));
				// The ads object: its scripts are found on it by name; IronSourceHandler starts the SDK.
				Child(driver, "IronSourceAds", typeof(ShowRewardedVideoScript), typeof(ShowOfferwallScript), typeof(ShowInterstitialScript), typeof(IronSourceHandler));
				Child(driver, "EventSystem", typeof(EventSystem));
				Contents(UIRoot("LoadingCanvas", typeof(Canvas), typeof(GraphicRaycaster), typeof(TweenAnimationManager)),
					"Panel : Fade", "Panel/Hint : Text", "UserId : Text",
					"DownloadPanel/ProgressBar : Image", "DownloadPanel/ProgressText : Text");
				UIRoot("SplashScreenCanvas", typeof(Canvas));
				// The HUD canvas is kept across scenes by its DoNotDestroy component; the level-up
				// window is taken from Hud's own object, and the screen watcher whose static events Hud
				// listens to is kept with it.
				GameObject hudCanvas = UIRoot("CommonHUDCanvas", typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster), typeof(Hud), typeof(DoNotDestroy), typeof(LevelUpUI), typeof(DeviceChange));
				Contents(hudCanvas,
					"InGameAlerts : Image, PopUp, StorePopUp",
					"FocusUI : Animator",
					"FlyResourceIconCamera : Camera",
					"HudPanel/HUD Info Box/Crew Button : HUDCrewDragManager",
					"HudPanel/HUD Info Box/Probe Button : HudProbeDragManager, Image, Button => Hud.ProbeButtonAction",
					"HudPanel/HUD Info Box/flysourcedestinationObj",
					"HudPanel/HUD Info Box/PlayerName/Text : Text",
					"HudPanel/HUD Info Box/ProfilePanel : Button",
					"HudPanel/HUD Info Box/ProfilePanel/AvtarImage : Image",
					"HudPanel/HUD Info Box/XP&Level/Level Fill : Image",
					"HudPanel/HUD Info Box/HUD Info Box Middle/UI_QUEST : Image, Button => Hud.ShowQuests",
					"HudPanel/HUD Info Box/HUD Info Box Middle/UI_QUEST/Text : Text",
					"HudPanel/HUD Info Box/HUD Info Box Middle/UI_QUEST/CounterBg/QuestCounter : Text",
					"HudPanel/HUD Info Box/HUD Info Box Middle/UI_ACHIEVEMENT : Image, Button => Hud.ShowAchievements",
					"HudPanel/HUD Info Box/HUD Info Box Middle/UI_ACHIEVEMENT/Text : Text",
					"HudPanel/HUD Info Box/HUD Info Box Middle/UI_ACHIEVEMENT/CounterBg/AchievementCounter : Text",
					"HudPanel/HUD Info Box/HUD Info Box Middle/UI_SOCIAL : Image, Button => Hud.SocialButtonAction",
					"HudPanel/HUD Info Box/HUD Info Box Middle/UI_SOCIAL/Text : Text",
					"HudPanel/HUD Info Box/HUD Info Box Middle/UI_SOCIAL/CounterBg/SocialCounter : Text",
					"HudPanel/HUD Info Box/HUD Info Box Middle/UI_OBJECTIVES : Image, Button => Hud.ShowObjectivePanel(true)",
					"HudPanel/HUD Info Box/HUD Info Box Middle/UI_OBJECTIVES/Text : Text",
					"HudPanel/HUD Info Box/HUD Info Box Middle/UI_OBJECTIVES/CounterBg",
					"HudPanel/ResourcePanel/CommandBtn/Fill : Image",
					"HudPanel/ResourcePanel/PowerBtn/Fill  : Image",
					"HudPanel/ResourcePanel/ResearchBtn/Fill : Image",
					"HudPanel/ResourcePanel/DilithiumBtn : Image, Button",
					// The counts, and beside each bar the point its flying icons land on.
					"HudPanel/ResourcePanel/CommandBtn/Count : Text -> Hud.CommandCountText", "HudPanel/ResourcePanel/CommandBtn/flysourcedestinationObj",
					"HudPanel/ResourcePanel/PowerBtn/Count : Text -> Hud.PowerCountText", "HudPanel/ResourcePanel/PowerBtn/flysourcedestinationObj",
					"HudPanel/ResourcePanel/ResearchBtn/Count : Text -> Hud.ResearchCountText", "HudPanel/ResourcePanel/ResearchBtn/flysourcedestinationObj",
					"HudPanel/ResourcePanel/DilithiumBtn/Count : Text -> Hud.DilithiumCountText", "HudPanel/ResourcePanel/DilithiumBtn/flysourcedestinationObj",
					"HudPanel/SideButtonPanel/XPcheatButton",
					"HUD BottomPanel : Animator, HUDBottomPanel",
					// Its clips: up (panelUpStart at the start, panelUpEnded at the end) and down.
					"HUD BottomPanel @ CommonBottomPanelUpStart on isUp after 0.1 then CommonBottomPanelUp: panelUpStart",
					"HUD BottomPanel @ CommonBottomPanelUp: panelUpEnded", "HUD BottomPanel @ CommonBottomPanelDown on isDown",
					"HUD BottomPanel/UI_SYSTEM : Button", "HUD BottomPanel/UI_FLEET : Button", "HUD BottomPanel/UI_SHIP : Button",
					"HUD BottomPanel/UI_QUARK : Button => Hud.ShowQuark", "HUD BottomPanel/UI_STORE_TITLE : Button => Hud.ShowShop",
					"HUD BottomPanel/UI_SYSTEM/Text : Text", "HUD BottomPanel/UI_SYSTEM/CounterBg/SystemCounter : Text",
					"HUD BottomPanel/UI_FLEET/Text : Text", "HUD BottomPanel/UI_FLEET/CounterBg/FleetCounter : Text",
					"HUD BottomPanel/UI_FLEET/FleetLock", "HUD BottomPanel/UI_FLEET/DamagedShipIndicator",
					"HUD BottomPanel/UI_SHIP/Text : Text", "HUD BottomPanel/UI_SHIP/CounterBg/ShipViewCounter : Text",
					"HUD BottomPanel/UI_QUARK/Text : Text", "HUD BottomPanel/UI_QUARK/CounterBg/QuarkCounter : Text",
					"HUD BottomPanel/UI_STORE_TITLE/Text : Text", "HUD BottomPanel/UI_STORE_TITLE/CounterBg/StoreCounter : Text",
					"{go_SideButtonPanel}/Build Button/CounterBg/ShipViewCounter : Text",
					"{go_SideButtonPanel}/Settings Button  : Button",
					"{go_SideButtonPanel}/Officer Button : Image, Button => Hud.BuildButtonAction(1)", "{go_SideButtonPanel}/Officer Button/Frame : Image",
					"{go_SideButtonPanel}/Build Button : Image, Button => Hud.BuildButtonAction(0)", "{go_SideButtonPanel}/Build Button/Frame : Image",
					"{go_SideButtonPanel}/Build Button/CounterBg : Image", "{go_SideButtonPanel}/Abort Button",
					"{go_SideButtonPanel}/Ship Button : Image, Button => Hud.BuildButtonAction(2)", "{go_SideButtonPanel}/Ship Button/Frame : Image",
					// Each button's opening clip ends in the event that opens the next one.
					"{go_SideButtonPanel}/Settings Button  : Animator, SideButtonAnimationEvent @ Open entry: OnButtonAnimationCompleted",
					"{go_SideButtonPanel}/Officer Button : Animator, SideButtonAnimationEvent @ Open entry: OnButtonAnimationCompleted",
					"{go_SideButtonPanel}/Build Button : Animator, SideButtonAnimationEvent @ Open entry: OnButtonAnimationCompleted",
					"{go_SideButtonPanel}/Abort Button : Animator, Button, SideButtonAnimationEvent @ Open entry: OnButtonAnimationCompleted",
					"{go_SideButtonPanel}/Ship Button : Animator, SideButtonAnimationEvent @ Open entry: OnButtonAnimationCompleted",
					// Its clips: open, and close, which ends in the store's storeClosed (before the 0.75 s
					// that Hud.BuildButtonAction waits for it).
					"StorePanelRoot/StorePanel : Animator @ Open on storeAnimState=1",
					"StorePanelRoot/StorePanel @ Close on storeAnimState=-1 after 0.5: storeClosed",
					"StorePanelRoot/StorePanel/CloseButton/CloseButton (1) : Button",
					"StorePanelRoot/StorePanel/TabHolder/CommandTab/CommandCounter/Text : Text",
					"StorePanelRoot/StorePanel/TabHolder/ResearchTab/ResearchCounter/Text : Text",
					"StorePanelRoot/StorePanel/TabHolder/PowerTab/PowerCounter/Text : Text",
					"StorePanelRoot/StorePanel/TabHolder/OtherTab/OtherCounter/Text : Text",
					"StorePanelRoot/StorePanel/TabHolder/InventoryTab/InventoryCounter/Text : Text",
					"PVP_ShipInfoBox/ShipName : Text", "PVP_ShipInfoBox/HP/count : Text", "PVP_ShipInfoBox/SP/count : Text",
					"PVP_ShipInfoBox/Photons/count : Text", "PVP_ShipInfoBox/Phasers/count : Text",
					"{go_HUD_SupportButton} : Image, Button => Hud.SupportButtonAction",
					"FireAlertPanel",
					"BlackBG",
					"FriendActionText/Text : Text",
					"RoomOptionsPanel",
					"ShipOptionsPanel : ShipOption [hidden]",
					"Social : SocialActivityScreen",
					"PopUpMsg : Image", "PopUpMsg/Text : Text",
					// The store's waiting text (its dots added by AddEllipsesScript), closed until a purchase waits.
					"{connectingToStoreTextPanel}/Text : Text, AddEllipsesScript", "{connectingToStoreTextPanel} [hidden]",
					// The officer-pack opening: ShopPurchaseController on the panel Hud opens.
					"{purchaseContent} : ShopPurchaseController [hidden]",
					// Found with GetComponentInChildren(true) by Hud.
					"TrainingOfficerPanel : TrainingOfficerUI [hidden]", "TrainingOfficerPanel/Panel",
					"SpecialOffer : SpecialOfferManager",
					"{go_Shop} : ShopController [hidden]",
					"{go_Shop}/Parent/Panel/TitleTab/CloseButton : Button");
				HudContents(hudCanvas.GetComponent<Hud>());
				// What the star system and the away missions use on the HUD: the probe button's count,
				// which the system tutorial pulses; the "-1 probe" line that rises from a probed planet
				// (PSectorManager), hidden until then; the message line's text; the objectives' counter;
				// the resource buttons that pulse ("scale") when a pick-up flies to them, and the marks
				// beside their bars (TweenAnimationManager).
				Contents(hudCanvas, "HudPanel/HUD Info Box/Probe Button/ProbeCount### : Animator", "ProbeUpdate/Text : Text", "ProbeUpdate [hidden]",
					"PopUpMsg : Image", "PopUpMsg/Text : Text", "HudPanel/HUD Info Box/HUD Info Box Middle/UI_OBJECTIVES/CounterBg/QuestCounter : Text",
					"HudPanel/ResourcePanel/CommandBtn : Animator", "HudPanel/ResourcePanel/PowerBtn : Animator",
					"HudPanel/ResourcePanel/ResearchBtn : Animator", "HudPanel/ResourcePanel/DilithiumBtn : Animator",
					"HudPanel/ResourcePanel/CommandBtn/cmd : Animator", "HudPanel/ResourcePanel/PowerBtn/pwr : Animator",
					"HudPanel/ResourcePanel/ResearchBtn/rsh : Animator");
				MetaContents(hudCanvas.GetComponent<Hud>());
				break;
			}

			case nameof(Const.SCENE.ShipView):
				MainCamera("Main Camera", typeof(MoveCameraWithObject));
				UIRoot("Canvas", typeof(Canvas), typeof(GraphicRaycaster));
				Contents(Root("ShipViewSceneObject", typeof(ShipView)));
				Root("GameManager", typeof(SVPlayerManager));
				Root("UIManager", typeof(UIManager));
				break;

			case nameof(Const.SCENE.FleetSetup):
			{
				// The station moves the main camera (and pauses its drift, PingPongObjectPosition).
				GameObject camera = MainCamera("MainCamera", typeof(PingPongObjectPosition));
				Root("Main CameraFG", typeof(Camera));
				GameObject canvas = UIRoot("Canvas", typeof(Canvas), typeof(GraphicRaycaster));
				SpaceStation station = UIChild(canvas, "SpaceStation", typeof(SpaceStation)).GetComponent<SpaceStation>();
				station._camera = camera.GetComponent<Camera>();
				// The platform's colour when chosen, when not, and the flagship's.
				station.platformSelectionColorArray = new[] { Color.green, Color.white, Color.yellow };
				// Five platforms (0 the flagship's), each a button with the ship's place on it: the
				// ship's image, its timer, the empty mark and the work animations; all empty at first.
				for (int i = 0; i < 5; i++)
				{
					string p = "PlatformHolder/Platform" + i;
					Contents(station.gameObject, p + " : Image, Button -> SpaceStation.allPlatformButtonArray => SpaceStation.OnClickPlatform(" + i + ")",
						p + "/FleetSetUpShip : Animator, PVPShipPlatform", p + "/FleetSetUpShip/ShipImage : Image",
						p + "/FleetSetUpShip/StatusHUD/TimerText : Text", p + "/FleetSetUpShip/StatusHUD/TimerProgressBar/FG : Image",
						p + "/FleetSetUpShip/StatusHUD/TimerProgressBar/BG : Image", p + "/FleetSetUpShip/AddShip",
						p + "/FleetSetUpShip/Top : Image", p + "/FleetSetUpShip/Bottom : Image", p + "/FleetSetUpShip/Construct  : Image",
						p + "/FleetSetUpShip/Repair  : Image", p + "/FleetSetUpShip/Upgrade : Image");
				}
				foreach (PVPShipPlatform platform in station.GetComponentsInChildren<PVPShipPlatform>()) platform.isEmpty = true;
				Contents(Root("FleetSetUp", typeof(FleetBattleSetup)));
				break;
			}

			case nameof(Const.SCENE.System):
			{
				// The fleet battle's network manager: the lobby (PSectorManager, FleetBattleUIManager)
				// takes FBNetworkManager.Instance in Start and the battle scene reads it again, so it is
				// kept across scenes as its dontDestroyOnLoad setting says (a second one, when the
				// scene loads again, removes itself).
				GameObject network = Root("NetworkManager", typeof(FBNetworkManager));
				if (network.GetComponent<FBNetworkManager>().dontDestroyOnLoad) Object.DontDestroyOnLoad(network);
				FleetLobbyLinks(network.GetComponent<FBNetworkManager>());
				MainCamera("Main Camera");
				Root("Main CameraFG", typeof(Camera));
				GameObject canvas = UIRoot("Canvas", typeof(Canvas), typeof(GraphicRaycaster), typeof(PSectorManager), typeof(FleetBattleUIManager));
				// The mission panel is closed until PSectorManager opens it through its reference.
				GameObject panel = UIChild(canvas, "AwayMissionPanel", typeof(AwayMissionInfoManager));
				panel.SetActive(false);
				canvas.GetComponent<PSectorManager>().AwayMissionSelectionPanel = panel;
				SectorMapContents(canvas);
				// The sector map and the fleet battle lobby, with the children found on them.
				Contents(canvas, "{SectorMap}/RiftButton", "{awayMissionCheatButton} : Button");
				// The rift starts the search: the lobby's (a bot when no player answers in time) and
				// the online one. The lobby: both fleets (a ship's info on a long press), both
				// profiles, engage and new opponent, the wait for the other side; the search's panel.
				Contents(canvas,
					"{SectorMap}/RiftButton : Button => FleetBattleUIManager.FindMatch(false)", "{SectorMap}/RiftButton => PSectorManager.OnRiftButtonClickUNET",
					"LobbyPanel : LobbyPanelUnet -> FleetBattleUIManager.lobbyPanel",
					"LobbyPanel/PlayerGrid/0 : Image, PVPShipInLobby", "LobbyPanel/PlayerGrid/1 : Image, PVPShipInLobby", "LobbyPanel/PlayerGrid/2 : Image, PVPShipInLobby",
					"LobbyPanel/PlayerGrid/3 : Image, PVPShipInLobby", "LobbyPanel/PlayerGrid/4 : Image, PVPShipInLobby",
					"LobbyPanel/OpponentGrid/0 : Image, PVPShipInLobby", "LobbyPanel/OpponentGrid/1 : Image, PVPShipInLobby", "LobbyPanel/OpponentGrid/2 : Image, PVPShipInLobby",
					"LobbyPanel/OpponentGrid/3 : Image, PVPShipInLobby", "LobbyPanel/OpponentGrid/4 : Image, PVPShipInLobby",
					"LobbyPanel/PlayerProfile/ProfileName : Text", "LobbyPanel/PlayerProfile/ProfileImage : Image", "LobbyPanel/PlayerProfile/Rank : Text",
					"LobbyPanel/OpponentProfile : Image", "LobbyPanel/OpponentProfile/ProfileName : Text", "LobbyPanel/OpponentProfile/ProfileImage : Image", "LobbyPanel/OpponentProfile/Rank : Text",
					"LobbyPanel/Fight : Image, Button -> FleetBattleUIManager.readyforBattleButton => FleetBattleUIManager.ReadyForBattleButtonAction_UNET", "LobbyPanel/Fight/Text : Text",
					"LobbyPanel/NewOpponent : Image, Button -> FleetBattleUIManager.newOpponentButton => FleetBattleUIManager.NewOpponentButtonAction_UNET", "LobbyPanel/NewOpponent/Text : Text",
					"LobbyPanel/WaitingPanel -> FleetBattleUIManager.waitingPanelUNET", "LobbyPanel/WaitingPanel/Text : Text", "LobbyPanel/WaitingPanel/Timer : Text", "LobbyPanel/WaitingPanel [hidden]",
					"LobbyPanel [hidden]",
					"SearchingPanel  -> FleetBattleUIManager.searchingPanel", "SearchingPanel /Text : Text",
					"SearchingPanel /CancelButton : Image, Button -> FleetBattleUIManager.searchingCancelButton", "SearchingPanel /CancelButton/Text : Text",
					"SearchingPanel /Close : Image, Button -> FleetBattleUIManager.searchCloseButton", "SearchingPanel  [hidden]");
				break;
			}

			case nameof(Const.SCENE.AwayMission):
			{
				MainCamera("Main Camera", typeof(CameraFollowPlayer));
				GameObject canvas = UIRoot("CombatCanvas", typeof(Canvas), typeof(GraphicRaycaster), typeof(HUDUI));
				DirectionButtons(canvas);
				// The move arrows, attack, end of turn and objectives buttons set to HUDUI's handlers; the
				// turn banner, the message line AMManager finds by path, the re-attack countdown (hidden
				// until an attack can be repeated), and the officers' panel: a button per officer that
				// widens into the list (its clip's end tells PlayerHUDAnimationEvent).
				Contents(canvas, "DirectionButtonPanel -> HUDUI.moveDirectionPanel",
					"DirectionButtonPanel/NE : Image => HUDUI.NorthEast", "DirectionButtonPanel/NW : Image => HUDUI.NorthWest",
					"DirectionButtonPanel/SE : Image => HUDUI.SouthEast", "DirectionButtonPanel/SW : Image => HUDUI.SouthWest",
					"AttackHUD/Attack : Image, Button, Animator -> HUDUI.playerAttackButton => HUDUI.playerAttack",
					"AttackHUD/EndTurnButton : Image, Button => HUDUI.EndTurn",
					"ObjectiveButton : Image, Button => HUDUI.OnObjectiveButtonClick",
					"Banner/Text : Text", "Banner/Image : Image", "Banner [hidden]", "PopUpMsg : Image", "PopUpMsg/Text : Text", "PopUpMsg [hidden]",
					"{autoFadeoutTimerText} [hidden]", "{attackAgainInstructionText} [hidden]",
					"PlayerInfoHudPanel : AwayMissionPlayerInfoHud",
					"PlayerInfoHudPanel/PlayerInfoHolder : Animator, PlayerHUDAnimationEvent -> AwayMissionPlayerInfoHud.playerInfoHolder @ Show on ShowPlayerHUD after 3 then Hide",
					"PlayerInfoHudPanel/PlayerInfoHolder @ Hide after 0.3: OnPlayerHUDHideAnimationComplete");
				for (int i = 0; i < 4; i++)
					Contents(canvas, OfficerButton("PlayerInfoHudPanel/PlayerInfoHolder/P" + i));
				// The gameplay: the phaser beam's animation (its speed: the value its comment gives), the
				// arrows around the officer whose turn it is and the ring under it, the objectives'
				// icons (none set).
				GameObject gameplay = Root("GameplayManager", typeof(AMManager), typeof(AMPhaserAnimationHandler));
				AMManager am = Contents(gameplay, ". -> AMManager.amPhaserAnimHandler", "{directionArrowObj}/Selection : Animator -> AMManager.selectionAnimation",
					"{directionArrowObj}/Selection/S1 : SpriteRenderer").GetComponent<AMManager>();
				gameplay.GetComponent<AMPhaserAnimationHandler>().phaserBeamSpeed = 20;
				am.playerDirectionalArrows = Enumerable.Range(0, 4).Select(i => Child(am.directionArrowObj, "Arrow" + i, typeof(SpriteRenderer), typeof(Animator))).ToArray();
				am.directionAnimator = am.playerDirectionalArrows.Select(a => a.GetComponent<Animator>()).ToArray();
				am.objectiveIcon.sprites = new Sprite[0];
				am.attackHUD = canvas.transform.Find("AttackHUD").gameObject;   // the combat canvas' attack and end-turn buttons (the AM tutorial's)
				Root("ScreenFade").tag = "Fade";
				break;
			}

			case nameof(Const.SCENE.PvP):
			{
				GameObject camera = MainCamera("Main Camera");
				GameObject canvas = UIRoot("FleetBattleCanvas", typeof(Canvas), typeof(GraphicRaycaster), typeof(FleetBattleHudUI), typeof(FBUIManager));
				// FBMapManager is found on "GameplayManager" by name, the turn handler by type; the
				// handler links to its shot and beam prefabs.
				GameObject gameplay = Root("GameplayManager", typeof(FBMapManager), typeof(FBGameplayHandler));
				FleetBattleLinks(gameplay.GetComponent<FBGameplayHandler>());
				DirectionButtons(canvas);
				// The battle's UI, found by path by FBMapManager and FleetBattleHudUI and linked to
				// FBUIManager; the ability preview is placed through the canvas' camera. The arrows
				// move the active ship, skip ends its turn, the input switch gives the arrows to the
				// ship's own panel, abort quits the battle; the win screen's animation brings the exit button at its end.
				Contents(canvas,
					"DirectionButtonPanel -> FleetBattleHudUI.moveDirectionPanel",
					"DirectionButtonPanel/NE => FBGameplayHandler.NorthEast", "DirectionButtonPanel/SE => FBGameplayHandler.SouthEast",
					"DirectionButtonPanel/SW => FBGameplayHandler.SouthWest", "DirectionButtonPanel/NW => FBGameplayHandler.NorthWest",
					"Banner/Text : Text", "Banner/Image : Image",
					"EndTurnButton : Button => FBGameplayHandler.EndTurn", "AbortButton : Button => FleetBattleHudUI.Quit", "ExitButton : Button -> FBUIManager.exitButton",
					"ChangeInputButton : Button => FleetBattleHudUI.ChangeInputMode", "ChangeInputButton/Text : Text", "inputModeText : Text",
					". -> FBUIManager._canvasObj", "ShipAbilityPanel/Viewport -> FBUIManager._shipAbilityIconsViewport",
					"OfficerAbilityPanel/Viewport -> FBUIManager._officerAbilityIconsViewport", "AbilityPreviewHolder -> FBUIManager.abilityPreviewHolder",
					"PlayerProfile/ProfileName : Text -> FBUIManager.playerNameText", "PlayerProfile/ProfileImage : Image -> FBUIManager.playerProfileImage",
					"OpponentProfile/ProfileName : Text -> FBUIManager.opponentNameText", "OpponentProfile/ProfileImage : Image -> FBUIManager.opponentProfileImage",
					"WinScreen : AnimationEvent -> FBUIManager.winScreen @ Show entry: OnPvPWinScreenAnimationComplete [hidden]",
					"LooseScreen -> FBUIManager.looseScreen");
				canvas.GetComponent<Canvas>().worldCamera = camera.GetComponent<Camera>();
				Root("ScreenFade").tag = "Fade";
				break;
			}

			case nameof(Const.SCENE.FriendShipView):
				MainCamera("Main Camera", typeof(MoveCameraWithObject));
				UIRoot("Canvas", typeof(Canvas), typeof(GraphicRaycaster));
				Contents(Root("FriendShipViewSceneObject", typeof(FriendShipView)));
				// The characters on the friend's ship are the ship view's (SVPlayerManager, found by name).
				Root("GameManager", typeof(SVPlayerManager));
				// The friend ship's taps (FriendShipUIManager) are read next to the UI manager.
				Root("UIManager", typeof(UIManager), typeof(FriendShipUIManager));
				break;
		}
		foreach (GameObject go in s_Built) SerializedValues(go);
	}

	/// <summary>
	/// Registers the prefab that Resources.Load(path) gives: an object named after the path's last
	/// part, holding what the entries say (the notation of Contents), with the values a prefab file
	/// gives back for unset serialized fields; then is handed to then for what the notation does
	/// not say.
	/// </summary>
	static GameObject Prefab(string path, params string[] entries) => Prefab(path, null, entries);

	static GameObject Prefab(string path, Action<GameObject> then, params string[] entries)
	{
		GameObject prefab = MakePrefab(path.Substring(path.LastIndexOf('/') + 1), then, entries);
		Resources.StandInPrefabs[path] = prefab;
		return prefab;
	}

	/// <summary>
	/// Registers a prefab of the asset bundles by its asset name (the bundle's folder lists it as
	/// name.prefab), or by "bundle/name" where two bundles hold different prefabs of one name.
	/// </summary>
	static void BundlePrefab(string name, Action<GameObject> then, params string[] entries) =>
		s_BundlePrefabs[name] = () => MakePrefab(name.Substring(name.LastIndexOf('/') + 1), then, entries);

	static readonly Dictionary<string, Func<GameObject>> s_BundlePrefabs = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);

	static GameObject BundlePrefab(string asset) => s_BundlePrefabs.TryGetValue(asset, out Func<GameObject> make) ? make() : null;

	static GameObject MakePrefab(string name, Action<GameObject> then, string[] entries) => EngineLoop.Prefab(name, go =>
	{
		var outer = new List<GameObject>(s_Built);
		s_Built.Clear();
		s_Built.Add(go);
		Contents(go, entries);
		then?.Invoke(go);
		foreach (GameObject built in s_Built) SerializedValues(built);
		s_Built.Clear();
		s_Built.AddRange(outer);
	});

	/// <summary>
	/// A GameObject asset of a bundle: the Tiled map data/maps/**/&lt;asset&gt;.tmx (name compared
	/// without case) as a map prefab; null for any other prefab.
	/// </summary>
	public static GameObject MapPrefab(string bundle, string asset)
	{
		string maps = Path.Combine(EngineSettings.DataDir, "maps");
		if (!Directory.Exists(maps)) return null;
		string file = Directory.EnumerateFiles(maps, "*.tmx", SearchOption.AllDirectories)
			.FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), asset, StringComparison.OrdinalIgnoreCase));
		if (file == null) return null;
		return EngineLoop.Prefab(asset, go => go.AddComponent<TiledMapComponent>().Initialize(File.ReadAllText(file), asset, Path.GetDirectoryName(file)));
	}

	// ---- what the scene editor set on a root: named children and object links ----

	/// <summary>
	/// Gives a root object what the scene or prefab held under it and the code takes from it. Each entry
	/// is a path of named children created under the root ("a/b/c"; "." or "" is the root itself),
	/// then, each optional, in this order:
	///   " : Type, Type"        the components the code takes from the last object;
	///   " -> Comp.field"       the object (its component of the field's type) set in that field of the
	///                          first Comp under the root, or added to it when the field is an array or list;
	///   " => Comp.Method(arg)" the editor's wiring: the object's button (onClick) or other control
	///                          (onValueChanged), else a component's own event (a plug-in's), calls
	///                          Method of the first Comp under the root (or, for
	///                          a scene object, in the scene), with the fixed argument when one is given;
	///   " @ State[ entry][ on Param][ after Seconds][ then Next]: Event, Event"  a state of the object's
	///                          animator controller: it plays on enable (entry), when the trigger or bool
	///                          Param is set (Param=Value: the integer set to Value), or when asked for;
	///                          its events are sent when it has played
	///                          (Seconds, else Animator.DefaultStateLength), then Next plays;
	///   " [hidden]"            a panel kept inactive until it is opened.
	/// A path starting "{field}/" is under the object that serialized field of a root component links
	/// to (made blank, with the field's type, when unset). Afterwards every serialized link of the root's
	/// components that is still null (a public or [SerializeField] field of type GameObject or an engine
	/// component) is set to the child named after the field, made blank with a component of that type
	/// where missing. Links to prefabs and the fields listed in MadeByCode stay null.
	/// </summary>
	static GameObject Contents(GameObject root, params string[] paths)
	{
		foreach (string entry in paths)
		{
			bool hidden = entry.EndsWith(" [hidden]");
			string rest = hidden ? entry.Substring(0, entry.Length - " [hidden]".Length) : entry;
			string state = Clause(ref rest, " @ "), handler = Clause(ref rest, " => "), link = Clause(ref rest, " -> ");
			string[] parts = rest.Split(" : ");
			string path = parts[0].Trim() == "." ? "" : parts[0];
			Transform at = root.transform;
			if (path.StartsWith("{"))
			{
				int close = path.IndexOf('}');
				string fieldName = path.Substring(1, close - 1);
				path = path.Substring(close + 1).TrimStart('/');
				at = LinkedObject(root, fieldName).transform;
			}
			foreach (string name in path.Split('/'))
				if (name.Length > 0) at = at.Find(name) ?? Child(at.gameObject, name, UI(root)).transform;
			if (parts.Length > 1)
				foreach (string typeName in parts[1].Split(','))
				{
					Type type = TypeNamed(typeName.Trim());
					if (at.GetComponent(type) == null) at.gameObject.AddComponent(type);
				}
			if (link != null) Link(root, at.gameObject, link);
			if (handler != null) Wire(root, at.gameObject, handler);
			if (state != null) AnimatorState(at.gameObject, state);
			if (hidden) at.gameObject.SetActive(false);
		}
		foreach (MonoBehaviour c in root.GetComponents<MonoBehaviour>())
			foreach (FieldInfo f in SerializedLinks(c.GetType()))
				if (f.GetValue(c) as Object == null && IsEngineType(f.FieldType))
					f.SetValue(c, Blank(root, f.Name, f.FieldType));
		return root;
	}

	// Takes " marker rest" off the end of an entry: the clause after the marker, or null.
	static string Clause(ref string entry, string marker)
	{
		int at = entry.IndexOf(marker, StringComparison.Ordinal);
		if (at < 0) return null;
		string clause = entry.Substring(at + marker.Length).Trim();
		entry = entry.Substring(0, at);
		return clause;
	}

	// "Comp.member" -> the first component of type Comp under the root (inactive ones too), else in the
	// object's parents, else (a scene object) in the scene; and the member's name.
	static Component Target(GameObject root, GameObject at, string reference, out string member)
	{
		int dot = reference.IndexOf('.');
		member = reference.Substring(dot + 1);
		Type type = TypeNamed(reference.Substring(0, dot));
		Component c = root.GetComponentsInChildren<Component>(true).FirstOrDefault(type.IsInstanceOfType)
			?? Parents(at).SelectMany(p => p.GetComponents<Component>()).FirstOrDefault(type.IsInstanceOfType);
		if (c == null && !EngineLoop.BuildingAsset) c = Object.FindObjectOfType(type) as Component;
		return c ?? throw new ArgumentException("no " + type.Name + " for " + reference + " under " + root.name);
	}

	static IEnumerable<GameObject> Parents(GameObject go)
	{
		for (Transform t = go.transform.parent; t != null; t = t.parent) yield return t.gameObject;
	}

	static void Link(GameObject root, GameObject at, string reference)
	{
		Component target = Target(root, at, reference, out string fieldName);
		FieldInfo f = target.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
			?? throw new ArgumentException("no field " + reference);
		Type ft = f.FieldType;
		Type element = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
		object value = Part(at, element ?? ft);
		if (ft.IsArray)
		{
			Array old = f.GetValue(target) as Array ?? Array.CreateInstance(element, 0);
			Array grown = Array.CreateInstance(element, old.Length + 1);
			old.CopyTo(grown, 0);
			grown.SetValue(value, old.Length);
			f.SetValue(target, grown);
		}
		else if (element != null)
		{
			if (f.GetValue(target) == null) f.SetValue(target, Activator.CreateInstance(ft));
			((System.Collections.IList)f.GetValue(target)).Add(value);
		}
		else f.SetValue(target, value);
	}

	// The object itself, its transform, or its component of that type (added where missing).
	static object Part(GameObject go, Type type)
	{
		if (type == typeof(GameObject)) return go;
		if (type == typeof(Transform) || type == typeof(RectTransform) && go.transform is RectTransform) return go.transform;
		return go.GetComponent(type) ?? go.AddComponent(type);
	}

	static void Wire(GameObject root, GameObject at, string handler)
	{
		object argument = null;
		bool hasArgument = handler.EndsWith(")");
		if (hasArgument)
		{
			int open = handler.IndexOf('(');
			string text = handler.Substring(open + 1, handler.Length - open - 2);
			handler = handler.Substring(0, open);
			argument = int.TryParse(text, out int n) ? n : bool.TryParse(text, out bool b) ? b : (object)text;
		}
		Component target = Target(root, at, handler, out string method);
		// A button's or control's event; else (a plug-in's component) its own event field.
		foreach (bool control in new[] { true, false })
			foreach (Component c in at.GetComponents<Component>())
			{
				PropertyInfo p = control ? c.GetType().GetProperty("onClick") ?? c.GetType().GetProperty("onValueChanged") : null;
				FieldInfo f = p != null ? null : control ? c.GetType().GetField("onValueChanged")
					: c.GetType().GetFields().FirstOrDefault(x => typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(x.FieldType));
				if ((p?.GetValue(c) ?? f?.GetValue(c)) is UnityEngine.Events.UnityEventBase e)
				{
					e.AddPersistentListener(target, method, argument, hasArgument);
					return;
				}
			}
		throw new ArgumentException("no button or control at " + at.name + " for " + handler);
	}

	// "State[ entry][ on Param][ after Seconds][ then Next]: Event, Event"
	static void AnimatorState(GameObject at, string clause)
	{
		string[] halves = clause.Split(':');
		string[] words = halves[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string Word(string key) { int i = Array.IndexOf(words, key); return i < 0 ? null : words[i + 1]; }
		string[] events = halves.Length > 1 ? halves[1].Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries) : new string[0];
		Animator animator = at.GetComponent<Animator>() ?? at.AddComponent<Animator>();
		animator.AddStandInState(words[0], Array.IndexOf(words, "entry") > 0, Word("on"),
			Word("after") == null ? 0f : float.Parse(Word("after"), System.Globalization.CultureInfo.InvariantCulture), Word("then"), events);
	}

	// What the HUD canvas' panels hold, with the links of their components: the officer training
	// window, the special offer, the room store and the officer-pack opening their purchases go to
	// (the shop's own contents: MetaContents).
	static void HudContents(Hud hud)
	{
		ShopPurchaseController purchase = Contents(hud.purchaseContent, "Next : Button", "Share").GetComponent<ShopPurchaseController>();

		TrainingOfficerUI training = hud.GetComponentInChildren<TrainingOfficerUI>(true);
		Contents(training.gameObject, "{CloseButton} : Button");
		training.trainingButtons = new Button[5];
		training.trainingCostTexts = new Text[5];
		for (int i = 0; i < 5; i++)
		{
			training.trainingButtons[i] = Child(training.gameObject, "TrainingButton" + i, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
			training.trainingCostTexts[i] = Child(training.trainingButtons[i].gameObject, "Cost", typeof(RectTransform), typeof(Text)).GetComponent<Text>();
		}

		SpecialOfferManager offer = hud.GetComponentInChildren<SpecialOfferManager>(true);
		Contents(offer.gameObject, "{specialOfferPanel}/Panel/OfferPack : ComboPackItem", "{specialOfferPanel} [hidden]");
		offer.offerPackItem = offer.specialOfferPanel.GetComponentInChildren<ComboPackItem>(true);
		ShopItemContents(offer.offerPackItem, purchase);

		Contents(hud.transform.Find("StorePanelRoot/StorePanel").gameObject.AddComponent<RoomStore>().gameObject,
			"RoomsScroll View/Viewport/Content", "ShipsScroll View/Viewport/Content", "ShipsUpgradeScroll View/Viewport/Content",
			"InventoryRoomsScroll View/Viewport/Content", "InventoryShipsScroll View/Viewport/Content",
			"OfficersScroll View/Viewport/Content",
			"OfficersScroll View/Sort Panel/NameSort : Image, Button", "OfficersScroll View/Sort Panel/JobSort  : Image, Button",
			"OfficersScroll View/Sort Panel/SkillSort : Image, Button",
			"OfficersScroll View/Sort Panel/NameSort/up arrow", "OfficersScroll View/Sort Panel/NameSort/Down arrow",
			"TabHolder/ShipTab", "TabHolder/ShipInventoryTab");
		ShipHudContents(hud);
	}

	// A shop row: its own links, and the purchase controller its officer packs go to.
	static void ShopItemContents(MonoBehaviour item, ShopPurchaseController purchase, params string[] paths)
	{
		Contents(item.gameObject, paths);
		FieldInfo link = item.GetType().GetField("shopPurchaseController");
		if (link != null) link.SetValue(item, purchase);
	}

	// Fields that the code itself fills (with a prefab it instantiates, or at run time), or only
	// tests for null: the scene leaves them empty.
	static readonly string[] MadeByCode =
	{
		"Hud.getPlayerNameGO", "Hud.rateMePopup", "Hud.go_SettingPanel", "Hud.probePopUp", "Hud.avatarPrev",
		"ShipView.tileObjToMove", "ShipView.tileToMove", "ShipView._emptyRoomClicked", "ShipView._tileToZoom", "ShipView._canvas",
		"ShipView.roomOptionsPanel", "FriendShipView.tileToMove", "FriendShipView._emptyRoomClicked", "FriendShipView._tileToZoom",
		"FriendShipView._canvas", "FriendShipView.roomOptionsPanel",
		"LevelUpUI.levelUpPopup", "ShopPurchaseController.okButton", "ShopPurchaseController.fShareButton",
		"RoomStore._currentDragableRoom", "RoomStore._roomsScrollPanel", "RoomStore._roomsContentObj",
		"RoomStore._officersScrollPanel", "RoomStore._officersContentObj", "RoomStore._shipScrollPanel", "RoomStore._shipContentObj",
		"RoomStore._shipUpgradeScrollPanel", "RoomStore._shipUpgradeContentObj", "RoomStore._inventoryRoomsScrollPanel",
		"RoomStore._inventoryRoomsContentObj", "RoomStore._inventoryShipsScrollPanel", "RoomStore._inventoryShipsConentObj",
		"RoomStore._tabHolderObj", "RoomStore.nameSortButton", "RoomStore.jobSortButton", "RoomStore.skillSortButton",
		"SVPlayerStateMachine._crewRoomParent", "SVPlayerStateMachine.associatedRoom", "SVPlayerStateMachine.associatedRoomParent",
		"SVPlayerStateMachine._canvas", "SVPlayerStateMachine.roomObj", "TutorialStateMachine.introStoryPanel", "TutorialStateMachine.tutorialpanel",
		"TutorialStateMachine.playerInfoHUD", "TutorialStateMachine.attackHUD", "TutorialStateMachine.skipTurnButton",
		"AMManager.currentAMMapObject", "AMManager._combatCanvasGO", "AMManager.fowLayerRootObject", "AMManager.objectiveContent",
		"PlayerStateMachine.playerCurrentTile", "PlayerStateMachine.healthBarGO", "PlayerStateMachine._healthBar", "PlayerStateMachine._battleEffectPS",
		"EnemyStateMachine._healthBar", "EnemyStateMachine._actionPtBarGO", "EnemyStateMachine.tileRangeObj", "EnemyStateMachine.sightRangeObj",
		"EnemyStateMachine.popupAction", "EnemyStateMachine.enemyCurrentTile", "EnemyStateMachine._battleEffectPS",
		"AlienDeviceStateMachine.popupAction", "AlienDeviceStateMachine.tileRangeObj", "AlienDeviceStateMachine.currentTile",
		"AlienTransponderStateMachine.popupAction", "AlienTransponderStateMachine.tileRangeObj", "AlienTransponderStateMachine.currentTile",
		"BlockageStateMachine.popupAction", "BlockageStateMachine.tileRangeObj", "BlockageStateMachine.currentTile",
		"CloakedStateMachine.popupAction", "CloakedStateMachine.tileRangeObj", "CloakedStateMachine.currentTile",
		"DilithiumOutcropStateMachine.tileRangeObj", "DilithiumOutcropStateMachine.currentTile",
		"CollectibleStateMachine.collectiblePopUp", "CollectibleStateMachine.currentTile", "FloorHazardStateMachine.currentTile",
		"FBShipStateMachine._sprite", "FBShipStateMachine._currentTile", "FBShipStateMachine._healthBar", "FBShipStateMachine._shieldBar",
		"FBShipStateMachine._actionPtBarGO", "FBShipStateMachine._rangeGo", "FBShipStateMachine._directionalBtnsObj",
		"FBShipStateMachine.repairAnimObj", "FBShipStateMachine.selectionRoot1", "FBShipStateMachine.selectionRoot2",
		"PSectorManager.cutSceneObj",
	};

	static IEnumerable<FieldInfo> SerializedLinks(Type type)
	{
		for (Type t = type; t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false)
					&& (f.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType))
					&& f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) < 0
					&& !MadeByCode.Contains(t.Name + "." + f.Name))
					yield return f;
	}

	static bool IsEngineType(Type type) => type.Namespace != null && type.Namespace.StartsWith("UnityEngine");

	// The object a serialized field of the root's components links to; a blank one when unset.
	static GameObject LinkedObject(GameObject root, string fieldName)
	{
		foreach (MonoBehaviour c in root.GetComponents<MonoBehaviour>())
		{
			FieldInfo f = SerializedLinks(c.GetType()).FirstOrDefault(x => x.Name == fieldName);
			if (f == null) continue;
			if (f.GetValue(c) as Object == null) f.SetValue(c, Blank(root, f.Name, f.FieldType));
			object value = f.GetValue(c);
			return value as GameObject ?? ((Component)value).gameObject;
		}
		throw new ArgumentException("no serialized link " + fieldName + " on " + root.name);
	}

	// A blank child named after a field, holding the field's type (the object itself for GameObject).
	static object Blank(GameObject root, string name, Type type)
	{
		GameObject go = root.transform.Find(name)?.gameObject ?? Child(root, name, type == typeof(RectTransform) ? [typeof(RectTransform)] : UI(root));
		return Part(go, type);
	}

	static Type[] UI(GameObject root) => root.GetComponent<RectTransform>() != null ? [typeof(RectTransform)] : [];

	static Type TypeNamed(string name) =>
		typeof(Hud).Assembly.GetTypes().Concat(typeof(GameObject).Assembly.GetTypes())
			.FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t))
		?? throw new ArgumentException("no component type " + name);

	// ---- building blocks ----

	static readonly List<GameObject> s_Built = new List<GameObject>();

	static GameObject Root(string name, params Type[] components)
	{
		var go = new GameObject(name, components);
		s_Built.Add(go);
		return go;
	}

	static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		GameObject go = Root(name, components);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	/// <summary>
	/// The values a scene or prefab file gives back for what it does not set: a serialized string
	/// of a game component is empty, not null, and a serialized array or list is empty.
	/// </summary>
	static void SerializedValues(GameObject go)
	{
		foreach (MonoBehaviour c in go.GetComponents<MonoBehaviour>())
			for (Type t = c.GetType(); t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsDefined(typeof(NonSerializedAttribute), false) || f.GetValue(c) != null)
						continue;
					Type element = f.FieldType.IsArray ? f.FieldType.GetElementType()
						: f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>) ? f.FieldType.GetGenericArguments()[0] : null;
					if (f.FieldType == typeof(string)) f.SetValue(c, "");
					else if (element != null && (element.IsPrimitive || element.IsEnum || element == typeof(string) || typeof(Object).IsAssignableFrom(element)))
						f.SetValue(c, f.FieldType.IsArray ? Array.CreateInstance(element, 0) : Activator.CreateInstance(f.FieldType));
				}
	}

	static GameObject UIRoot(string name, params Type[] components) => Root(name, [typeof(RectTransform), .. components]);

	static GameObject UIChild(GameObject parent, string name, params Type[] components) => Child(parent, name, [typeof(RectTransform), .. components]);

	static GameObject MainCamera(string name, params Type[] components)
	{
		GameObject go = Root(name, [typeof(Camera), .. components]);
		go.tag = "MainCamera";
		return go;
	}

	// The arrow buttons found by path (canvas/DirectionButtonPanel/SE ...).
	static void DirectionButtons(GameObject canvas)
	{
		GameObject panel = UIChild(canvas, "DirectionButtonPanel");
		foreach (string dir in new[] { "SE", "SW", "NE", "NW" })
			UIChild(panel, dir, typeof(Button));
	}
}
