// The prefabs of the ship view, the fleet setup and a friend's ship, in SceneRoots' notation (see
// Contents): the room tile's overlays, the room store's and the ship store's cards, the officers'
// popups and characters, the rooms' animations from the room bundle, with what the code finds in
// each by path, the components it takes, the links it uses, and the editor's wiring of their
// buttons and animations. Art stays blank.
using UnityEngine;

public static partial class SceneRoots
{
	static void ShipPrefabs()
	{
		// ---- on each room tile (RoomStateMachine) ----

		// The task overlay (building, upgrading, training ...): the frame sized to the room, its
		// colour, the task's label and the animated process bar.
		Prefab("Prefabs/ShipView/SVRooms_Anim", ". : SpriteRenderer",
			"Canvas/Frame : RectTransform, Image", "Canvas/Frame/Overlay : Image",
			"Canvas/Frame/Process Bg : Animator", "Canvas/Frame/Process Bg/Txt panel/Text : Text",
			"Canvas/Frame/BG/FG : Image", "Canvas/Frame/Timer : Text");
		// The frame of a burning room and its flames.
		Prefab("Prefabs/ShipView/RoomFireAlert", "Canvas/Frame : RectTransform, Image");
		Prefab("Prefabs/ShipView/FireFX", ". : RectTransform");
		// The glow round a room whose output is ready.
		Prefab("Prefabs/ShipView/ResourceCollectionFX_Anim", "Canvas/Frame : RectTransform, Image", "Canvas/Frame/ResourceCollection : Image");
		// The icon over a room whose output is ready: tapped (its collider) to collect.
		Prefab("Prefabs/ShipView/collectibleIcons", ". : BoxCollider2D, CollectResources",
			"Command : SpriteRenderer [hidden]", "Research : SpriteRenderer [hidden]", "Power : SpriteRenderer [hidden]",
			"Probe : SpriteRenderer [hidden]", "Dilithium : SpriteRenderer [hidden]");
		// A storage room's silo and the bar of its resource.
		Prefab("Prefabs/ShipView/StorageRooms",
			"silo : SpriteRenderer", "yellow : SpriteRenderer", "red : SpriteRenderer", "blue : SpriteRenderer");
		// The skill a training room adds, floating up.
		Prefab("Prefabs/ShipView/LevelTextPrefab", ". : TextMesh");
		// A bed of the sick bay: its canvas (shown while taken) with the healing bar, the time left
		// and the finish button; a tap on the officer lying there.
		Prefab("Prefabs/ShipView/SickBed", ". : SickBed", "{_ptrCanvas}/Officer : Image, Button => SickBed.TappedOnOfficer");
		// The copy of a room that follows the finger while it is moved: up to two rows of three tiles.
		Prefab("Prefabs/ShipView/tileToMove", "tile_0 : SpriteRenderer", "tile_1 : SpriteRenderer [hidden]", "tile_2 : SpriteRenderer [hidden]",
			"tile_3 : SpriteRenderer [hidden]", "tile_4 : SpriteRenderer [hidden]", "tile_5 : SpriteRenderer [hidden]");

		// ---- the room bundle (roomasset): each room's animation, by room code, or by room type for
		// the ship's fixed rooms; o163 is what a friend's ship falls back to ----

		foreach (string room in new[] { "o1", "o2", "o3", "o16", "o20", "o163", nameof(ShipView.RoomType.BridgeRoom), nameof(ShipView.RoomType.SickBayRoom),
			nameof(ShipView.RoomType.EngineeringRoom), nameof(ShipView.RoomType.TransporterRoom), nameof(ShipView.RoomType.ShuttleBay),
			nameof(ShipView.RoomType.ConferenceRoom) })
			BundlePrefab(room, null, ". : Animator");

		// ---- the ship view's officers ----

		// The character of an officer or a crew member in the ship view (CommonGameplayAsset): the
		// body and the head, each drawn and animated by its own controller, and the sick icon's place.
		BundlePrefab("SVPlayer_officer_multi", null, ". : SVPlayerStateMachine",
			"MaleOfficer_Body : SpriteRenderer, SkinController, Animator -> SVPlayerStateMachine.anim_body",
			"MaleOfficer_Head : SpriteRenderer, SkinController, Animator -> SVPlayerStateMachine.anim_head", "SickIconHolder");
		// An officer dragged from the officer list.
		Prefab("Prefabs/ShipView/DragAnimation", ". : GhostPlayer");
		// What an officer says on a tap: the bubble's text.
		Prefab("Prefabs/ShipView/SpeechBubble", "Bubble/Text : Text");
		// The officer list's row (the room store's officer tab); the fleet tutorial finds its assign button by path.
		Prefab("Prefabs/Common/OfficerNew", ". : RectTransform, OfficerStatsItem",
			"BG/AssignButton : Image, Button, Animator -> OfficerStatsItem.assignButton", "BG/AssignButton/Text : Text", "{infoButton} : Image");
		// The training-complete popup (PopUp.ShowTrainedOfficerPopUp): child 1 is the panel that
		// tweens; one trained officer's card per training, with arrows between them.
		Prefab("Prefabs/AwayMission/CloakedOfficerPopUp", ". : RectTransform, OfficerPopUp", "Background",
			"Panel/titleText : Text", "Panel/descText : Text", "Panel/OfficerName : Text",
			"Panel/SkillsPanel/Combat/Text : Text", "Panel/SkillsPanel/Science/Text : Text",
			"Panel/SkillsPanel/Diplomacy/Text : Text", "Panel/SkillsPanel/Engineering/Text : Text",
			"Panel/SkillsPanel/Combat/Add : Text", "Panel/SkillsPanel/Science/Add : Text",
			"Panel/SkillsPanel/Diplomacy/Add : Text", "Panel/SkillsPanel/Engineering/Add : Text",
			"Panel/Character/Body : Image", "Panel/Character/Head : Image",
			"Panel/Content -> OfficerPopUp.trainedOfficerContent",
			"Panel/OkButton : Image, Button -> OfficerPopUp.okButton", "Panel/CloseButton : Image, Button -> OfficerPopUp.closeButton",
			"Panel/RightArrow : Image, Button -> OfficerPopUp.rightArrowKey => OfficerPopUp.ArrowButtonAction(RIGHT)",
			"Panel/LeftArrow : Image, Button -> OfficerPopUp.leftArrowKey => OfficerPopUp.ArrowButtonAction(LEFT)");
		// A trained officer's card in that popup.
		Prefab("Prefabs/Common/TrainedOfficer", ". : RectTransform, TrainedOfficerPanel");
		// The story's reward: the rows of what it pays (shown when it pays them), OK and continue.
		Prefab(SV_OfficerStorymanager.REWARD_POPUP_PREFAB, ". : RectTransform, SV_OfficerStoryRewardPopUp",
			"PopUpBG/DoubleFrame/Title : Text",
			"PopUpBG/DoubleFrame/Continue : Image, Button => SV_OfficerStoryRewardPopUp.OnClickOkButton", "PopUpBG/DoubleFrame/Continue/Text : Text",
			"PopUpBG/DoubleFrame/BeamOut : Image, Button => SV_OfficerStoryRewardPopUp.OnClickOkButton", "PopUpBG/DoubleFrame/BeamOut/Text : Text",
			"{commandGO} [hidden]", "{powerGO} [hidden]", "{researchGO} [hidden]", "{dilithiumGO} [hidden]", "{XpGO} [hidden]");

		// ---- the ship view's popups and the room store ----

		// Rush: the chance, the output it gives, RUSH and the two ways out; child 1 is the panel that tweens.
		Prefab("Prefabs/ShipView/RushAlertPopUp", ". : RectTransform", "Background",
			"Panel/titleText : Text", "Panel/descText : Text", "Panel/Success : Text", "Panel/Failure : Text",
			"Panel/#sucessValue : Text", "Panel/#redAlertStatus : Text", "Panel/#sucessRateValue : Text",
			"Panel/Resource/#resourceResearchImage", "Panel/Resource/#resourceCommandImage",
			"Panel/Resource/#resourcePowerImage", "Panel/Resource/#resourceProbeImage",
			"Panel/Button1 : Image, Button", "Panel/Button2 : Image, Button", "Panel/Button2/Text : Text", "Panel/Button3 : Image, Button");
		// A room's card in the room store: its name, counts, lock, size, costs, info and build.
		Prefab("Prefabs/ShipView/RoomNew", ". : RectTransform, LayoutElement, RoomThumbnail",
			"RoomName : Text", "countBg/totalCount : Text", "countBg/placedCount : Text", "Function txt : Text",
			"LockedPanel/LockText : Text", "LockedPanel/LockImage : Image",
			"Bg/image : Image", "Bg/image/RoomSize/1x1 [hidden]", "Bg/image/RoomSize/1x2 [hidden]", "Bg/image/RoomSize/2x1 [hidden]",
			"Bg/image/RoomSize/1x3 [hidden]", "Bg/image/RoomSize/2x2 [hidden]",
			"DropDownPanel/desc : Text", "DropDownPanel/Room size : Text", "noArt",
			"CostPanel/CommandBg/count : Text", "CostPanel/ResearchBg/count : Text", "CostPanel/PowerBg/count : Text", "CostPanel/DilithiumBg/count : Text",
			"InfoButton : Image, Button", "BuildButton : Image, Button => RoomThumbnail.BuildButtonAction", "BuildButton/Text : Text");

		// ---- fleet setup ----

		// A ship's card in the ship store (its stats by ShipStatsUI) and in the hangar.
		Prefab("Prefabs/FleetSetup/ShipNew", ". : RectTransform, LayoutElement, ShipThumbnail, ShipStatsUI",
			"ShipName : Text", "DropDownPanel/desc : Text", "LockedPanel",
			"Bg/image : Image", "Bg/Background/To Unlock : Text", "Bg/sightRange/RangeCount : Text",
			"CostPanel /CommandBg/count : Text", "CostPanel /ResearchBg/count : Text", "CostPanel /PowerBg/count : Text", "CostPanel /DilithiumBg/count : Text",
			"InfoButton : Image, Button", "BuyButton : Image, Button", "BuyButton/Text : Text");
		// An upgrade's card in the ship upgrade store.
		Prefab("Prefabs/FleetSetup/ShipUpgradeNew", ". : RectTransform, LayoutElement, ShipUpgradeThumbnail",
			"ComponentName : Text", "DropDownPanel/desc : Text", "Bg/image : Image",
			"CostPanel /CommandBg/count : Text", "CostPanel /ResearchBg/count : Text", "CostPanel /PowerBg/count : Text", "CostPanel /DilithiumBg/count : Text",
			"InfoButton : Image, Button", "UpgradeButton : Image, Button", "UpgradeButton/Text : Text");
		// A bought ship flying in to its platform; at the end the ship shows on the platform.
		Prefab("Prefabs/FleetSetUp/ShipFlyIN", ". : RectTransform, Image, AnimationEvent @ FlyIn entry: OnShipLandingAnimationOver");
		// An officer's place on a fleet ship (the ship options panel): the face (a tap shows the
		// officer) and the button that takes the officer off.
		Prefab("Prefabs/FleetSetUp/FleetOfficerSlot", ". : RectTransform, OfficerSlot",
			"Image : Image, Button => OfficerSlot.ShowOfficerDetails", "SlotGlowImage : Image",
			"RemoveButton : Image, Button => OfficerSlot.UnAssignOfficer");
		// A ship's construction is done: the ship's stats.
		Prefab("Prefabs/FleetSetUp/ConstructionCompletePopup", ". : RectTransform, ShipStatsUI", "Background",
			"Panel/titleText : Text", "Panel/DescText : Text", "Panel/Button1 : Image, Button", "Panel/Button2 : Image, Button");
	}

	// The ship view's and the fleet's panels on the HUD canvas (HudContents): the room store with
	// its tabs, the room options over a tapped room, the fleet ship's options, the bought ship's
	// flight, the story icon; with the editor's wiring of their buttons.
	static void ShipHudContents(Hud hud)
	{
		// The room store (its colour follows the tab): the lists scroll; the tabs choose what the
		// list shows; the officer list's sort buttons.
		Contents(hud.transform.Find("StorePanelRoot/StorePanel").gameObject, ". : Image",
			"RoomsScroll View : ScrollRect", "ShipsScroll View : ScrollRect", "ShipsUpgradeScroll View : ScrollRect",
			"InventoryRoomsScroll View : ScrollRect", "InventoryShipsScroll View : ScrollRect", "OfficersScroll View : ScrollRect",
			"TabHolder/CommandTab : Image, Button -> RoomStore.commandTab => RoomStore.CommandButtonAction",
			"TabHolder/ResearchTab : Image, Button -> RoomStore.reserachTab => RoomStore.ResearchButtonAction",
			"TabHolder/PowerTab : Image, Button -> RoomStore.powerTab => RoomStore.PowerButtonAction",
			"TabHolder/OtherTab : Image, Button -> RoomStore.otherTab => RoomStore.OtherButtonAction",
			"TabHolder/InventoryTab : Image, Button -> RoomStore.inventoryTab => RoomStore.InventoryRoomsButtonAction",
			"TabHolder/ShipTab : Image, Button -> RoomStore.shipTab => RoomStore.ShipButtonAction",
			"TabHolder/ShipInventoryTab : Image, Button -> RoomStore.shipInventoryTab => RoomStore.InventoryShipsButtonAction",
			"OfficersScroll View/Sort Panel/NameSort => Hud.sortByName", "OfficersScroll View/Sort Panel/JobSort  => Hud.sortByJob",
			"OfficersScroll View/Sort Panel/SkillSort => Hud.sortBySkill");

		// The options over a tapped room (Hud.ShowRoomOptions sizes its panel to the room): its name
		// and crew, and one button a task.
		Contents(hud.transform.Find("RoomOptionsPanel").gameObject,
			"Panel : RoomOptions_v3", "Panel/Top : Image", "Panel/Top/RoomName : Text", "Panel/Top/Function txt : Text",
			"Panel/#CrewCount : Text", "Panel/AssignedTxt : Text",
			"Panel/UpgradeButton : Image, Button => RoomOptions_v3.UpgradeAndSpeedUpButtonAction", "Panel/UpgradeButton/Text : Text, Outline",
			"Panel/UpgradeButton/FinishCost/CostText : Text",
			"Panel/MoveButton : Image, Button => RoomOptions_v3.MoveButtonAction", "Panel/MoveButton/Text : Text, Outline",
			"Panel/RushButton : Image, Button => RoomOptions_v3.RushButtonAction", "Panel/RushButton/Text : Text, Outline",
			"Panel/RushButton/HurryFill : Image", "Panel/RushButton/HurryTimer : Text",
			"Panel/DeconstructButton : Image, Button => RoomOptions_v3.DeconstructionButtonAction", "Panel/DeconstructButton/Text : Text, Outline",
			"Panel/InventoryButton : Image, Button => RoomOptions_v3.InventoryButtonAction", "Panel/InventoryButton/Text : Text, Outline",
			"Panel/AssignButton : Image, Button => RoomOptions_v3.AssignButtonAction", "Panel/AssignButton/Text : Text, Outline",
			"Panel/UnAssignButton : Image, Button => RoomOptions_v3.UnAssignButtonAction", "Panel/UnAssignButton/Text : Text, Outline",
			"Panel/HealAllButton : Image, Button => RoomOptions_v3.HealAllButtonAction", "Panel/HealAllButton/Text : Text, Outline",
			". [hidden]");
		// The room options' size over a room of several tiles, and over one tile (x and y crossed).
		hud.roomSizeOffsetMultiplier = new[] { new Vector2(1f, 1f), new Vector2(1f, 1f) };

		// A fleet ship's options: its stats, flagship, upgrade (or finish), hangar, scrap, and the
		// officers on board (one FleetOfficerSlot each; a tap shows the officer's details).
		GameObject shipOptions = hud.transform.Find("ShipOptionsPanel").gameObject;
		Contents(shipOptions, "Top/Ship Name : Text", "Top/HP : Text", "Top/SP : Text",
			"FlagShipButton : Image, Button", "FlagShipButton/Text : Text",
			"UpgradeButton : Image, Button", "UpgradeButton/Text : Text", "UpgradeButton/cost/#Dilithium : Text",
			"InventoryButton : Image, Button", "InventoryButton/Text : Text",
			"ScrapShipButton : Image, Button", "ScrapShipButton/Text : Text",
			"Assigned/Team Scroll/Viewport/Content", "Assigned/OfficerDetails : OfficerDetails");
		Contents(shipOptions.transform.Find("Assigned/OfficerDetails").gameObject, ". [hidden]");

		// A bought ship flying to the station: its picture and name; at the clip's end it lands.
		Contents(hud.gameObject, "{flyingShipPanel}/ShipImage : Image", "{flyingShipPanel}/ShipName : Text",
			"{flyingShipPanel} : Animator, AnimationEvent @ FlyingShip entry: OnPurchasedShipCutSceneOver", "{flyingShipPanel} [hidden]");

		// The HUD's short messages (Hud.ShowPopUpMsg: "the officer is busy", "storage full" ...).
		Contents(hud.gameObject, "PopUpMsg : Image", "PopUpMsg/Text : Text");
		// The icon that flies a reward's resource to its bar (the story's reward, a friend's output).
		Contents(hud.gameObject, "{ShopResourceIcon}/Command : Image", "{ShopResourceIcon}/Power : Image", "{ShopResourceIcon}/Research : Image",
			"{ShopResourceIcon}/Dilithium : Image", "{ShopResourceIcon}/Probe : Image");
		// The officer story's icon, shown while a story waits for its next step.
		Contents(hud.gameObject, "StoryIcon : Image, Button [hidden]");
		// Beside the resource bars: the storage's full marks (Hud.UpdateHUDData) and the flashes
		// shown while a collected resource flies in (TweenAnimationManager).
		Contents(hud.gameObject, "HudPanel/ResourcePanel/CommandBtn/MaxLimitText", "HudPanel/ResourcePanel/PowerBtn/MaxLimitText",
			"HudPanel/ResourcePanel/ResearchBtn/MaxLimitText",
			"HudPanel/ResourcePanel/CommandBtn/cmd [hidden]", "HudPanel/ResourcePanel/ResearchBtn/rsh [hidden]",
			"HudPanel/ResourcePanel/PowerBtn/pwr [hidden]", "HudPanel/ResourcePanel/DilithiumBtn/dil [hidden]");
	}
}
