// The prefabs of the star system and the away missions, in SceneRoots' notation (see Contents):
// what the code finds in each by path, the components it takes, the links it uses, and the editor's
// wiring of their buttons and animations. Art stays blank. Colliders are sized in world units of the
// maps (a tile one unit wide and half a unit high, its neighbours half a unit across and a quarter up).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneRoots
{
	static void AwayPrefabs()
	{
		// ---- shared with the fleet battle ----

		// The turn's banner line (AMManager / FBMapManager.showTurnText).
		Prefab("Prefabs/Common/turnInfoText", ". : RectTransform, Text");
		// The range of one tile around a character: a trigger over the tile and its four neighbours
		// (the code scales its path for longer ranges).
		Prefab("Prefabs/PvP/PlayerTileRange_1", go => Diamond(go, 1.25f), ". : PolygonCollider2D");
		// One dot of a character's action-point bar, its colour sprite the first child
		// (CommonGameplayAsset).
		BundlePrefab("ActionPoint", null, ". : SpriteRenderer, Animator", "Color : SpriteRenderer");
		// The bulb over an interactable or alien that opens its action popup when tapped: on the
		// "Player" layer that the taps' raycasts test (CommonGameplayAsset).
		BundlePrefab("popupAction", go =>
		{
			go.layer = LayerMask.NameToLayer("Player");
			go.GetComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.3f);
		}, ". : SpriteRenderer, BoxCollider2D");

		// ---- the star system ----

		// A planet of the sector map (PlanetAnimAsset): its button (PSectorManager adds the click) and
		// the "Planet" tag the probe's drop looks for, its title and state, the locked and occupied
		// badges, the fleets' row, the progress bar's three levels with the level colours (bronze,
		// silver, gold) and the rewards button.
		BundlePrefab("planetPrefab", go =>
		{
			go.tag = "Planet";
			go.GetComponent<PSectorStateMachine>().progressColorList = new[] { new Color(0.8f, 0.5f, 0.2f), new Color(0.75f, 0.75f, 0.75f), new Color(1f, 0.84f, 0f) };
		}, ". : RectTransform, Image, Button, PSectorStateMachine", "Title : Text", "StatusText : Text", "Locked Panel", "Occupied Panel",
			"fleets/Scroll View/Viewport/Content", "Progress : Animator", "Progress/Level1/Fill : Image", "Progress/Level1/Badge : Image",
			"Progress/Level2/Fill : Image", "Progress/Level2/Badge : Image", "Progress/Level3/Fill : Image", "Progress/Level3/Badge : Image",
			"ProgressRewardsButton : Image, Button");
		// Each planet's picture with its animator (PlanetAnimAsset, "<code>_Anim").
		foreach (string planet in new[] { "o74", "o401", "o402" })
			BundlePrefab(planet + "_Anim", null, ". : RectTransform, Image, Animator");
		// The probing film over the HUD: the planet's picture and name, the "probing" line.
		Prefab("Prefabs/System/ProbingPlanetAnimation", ". : RectTransform", "PlanetImage : Image", "PlanetName : Text", "ProbingText : Text");
		// The offer to finish a probing at once for dilithium: probe, instant probe and close.
		Prefab("Prefabs/System/InstantProbePopUp", ". : RectTransform, ProbingPopUp",
			"Panel/ProbeButton : Image, Button -> ProbingPopUp.probeBtn => ProbingPopUp.OnClickProbeButton",
			"Panel/InstantProbeButton : Image, Button -> ProbingPopUp.instantProbeBtn => ProbingPopUp.OnClickInstantProbeButton",
			"Panel/InstantProbeButton/Text : Text -> ProbingPopUp.instantProbeBtnText", "Panel/Dilithium/Value : Text -> ProbingPopUp.requiredDilithiumValueText",
			"Panel/CloseButton : Image, Button => ProbingPopUp.OnClickCloseButton");
		// One fleet's slot on an occupied planet, its glow while the fleet is to fight.
		Prefab("Prefabs/System/fleetsBattleSectorUI", ". : RectTransform, Image", "glow : Image [hidden]");
		// The planet's progress rewards (ProgressRewardPopup adds the buttons' clicks).
		Prefab("Prefabs/System/ProgressRewardsPopup", ". : RectTransform, ProgressRewardPopup");
		// The probe and the officer dragged from the HUD onto a planet or a mission slot.
		Prefab("Prefabs/Common/ProbeDragAnim", ". : SpriteRenderer, Animator");
		Prefab("Prefabs/AwayMission/AM_OfficerDragAnim", ". : Animator, DraggedOfficerForSelection", "{officerImage} : SpriteRenderer");
		// The warp to the planet before the mission: the planet's zoom clip tells the sector manager
		// when it is over; the system tutorial's line shows on it (CutScene).
		Prefab("Prefabs/AwayMission/AwayMissionCutScenePrefab", ". : RectTransform, Canvas, CutScene", "WarpCanvas/Panel/Warp/Planet : Image, Animator, AnimationEvent @ Zoom entry after 2: OnPlanetZoomAnimationComplete");
		// A map of the cheat list (PSectorManager.showCheatPanel): its name and objectives.
		Prefab("Prefabs/AwayMission/MapCheatButton", ". : RectTransform, Image, Button", "Text : Text", "ObjectiveText : Text");

		// ---- the away mission's Resources ----

		// The objectives window under the HUD (AMManager.Start, Hud.ShowObjectivePanel) and one row of
		// it per objective (AMObjective).
		Prefab("Prefabs/AwayMission/ObjectivesPanel", ". : RectTransform", "Scroll View/Viewport/Content",
			"PopupBG/Story/Mission Brief : Text", "PopupBG/Story/Scroll View/Viewport/Content/Text : Text", "PopupBG/Close : Image, Button");
		Prefab("Prefabs/AwayMission/ObjectivesContent", ". : RectTransform", "DescFrame/Desctxt : Text", "DescFrame/ProgressInfotxt : Text",
			"DescFrame/ProgressFame/Progresstxt : Text", "DescFrame/ProgressFame/Fill : Image", "ThumbFrame/ThumbImage : Image", "select/done : Image");
		// The range circle under a character, the platform a character stands on in the attack
		// close-up, the close-up's sparks (the enemy's with a particle system the attack slows).
		Prefab("Prefabs/AwayMission/AMRange", ". : SpriteRenderer");
		Prefab("Prefabs/AwayMission/tile_platform", ". : SpriteRenderer");
		Prefab("Prefabs/AwayMission/BattleParticleSystem");
		Prefab("Prefabs/AwayMission/BattleParticleSystem_Enemy", ". : ParticleSystem");
		// The timer over the officer while science or diplomacy runs.
		Prefab("Prefabs/AwayMission/infoText", ". : GUIText");
		// The tiles within range of an alien or an interactable (a trigger over them, one tile sprite
		// the code colours), for each range the data gives (0 to 2).
		for (int range = 0; range <= 2; range++)
		{
			float r = range + 0.5f;
			Prefab("Prefabs/AwayMission/EnemyTileRange_" + range, go => Diamond(go, r), ". : PolygonCollider2D", "tile : SpriteRenderer");
			Prefab("Prefabs/AwayMission/InteractableTileRange_" + range, go => Diamond(go, r), ". : PolygonCollider2D", "tile : SpriteRenderer");
		}
		// The officer's phaser beam: the line, its start and end sparks, and its clip, whose end tells
		// the shooting officer that the beam has reached the enemy.
		Prefab("Prefabs/AwayMission/PhaserBeam", go =>
		{
			PhaserProperty beam = go.GetComponent<PhaserProperty>();
			beam.playerSidePhaserPositions = new[] { Vector3.zero, new Vector3(2, 0, 0) };
			beam.enemySidePhaserPositions = new[] { new Vector3(2, 0, 0), Vector3.zero };
			beam.phaserSpeed = 10;
			beam.phaserStartParticle = new ParticleEffectsData { particleEffect = go.transform.Find("Start").gameObject };
			beam.phaserEndParticle = new ParticleEffectsData { particleEffect = go.transform.Find("End").gameObject };
		}, ". : AnimationEvent, PhaserProperty", ". @ Beam entry after 0.5: OnPhaserBeamAttackComplete",
			"LaserBeam : LineRenderer", "Start : ParticleSystemRenderer", "End : ParticleSystemRenderer");
		// The result of the mission: its title and rewards, the double-reward video, the injured
		// officers (a row copied from the hidden first one) with the button that heals them for
		// dilithium, the officer found (shown when one was); Continue stays on the map, Beam Out
		// leaves it (the tween closes child 1).
		Prefab("Prefabs/AwayMission/WinLoosePopUp", ". : RectTransform, WinLoosePopUp", "Shade",
			"PopUpBG/DoubleFrame/Title : Text", "PopUpBG/DoubleFrame/DoubleRewardsText : Text",
			"PopUpBG/DoubleFrame/Scroll View/Viewport/Content/MissionCompletionText : Text",
			"PopUpBG/DoubleFrame/videoButton : Image, Button", "PopUpBG/DoubleFrame/videoButton/Text : Text",
			"PopUpBG/DoubleFrame/Continue : Image, Button => WinLoosePopUp.OnClickContinueButton", "PopUpBG/DoubleFrame/Continue/Text : Text",
			"PopUpBG/DoubleFrame/BeamOut : Image, Button => WinLoosePopUp.OnClickExit", "PopUpBG/DoubleFrame/BeamOut/Text : Text",
			"{officerGO}/OfficerImage : Image", "{officerGO} [hidden]", "{officerFound} : Image",
			"{injuredPanel}/Officer : Image, Animator -> WinLoosePopUp.injuredOfficerGO", "{injuredPanel}/Officer/OfficerImage : Image",
			"{injuredPanel}/Officer [hidden]", "{injuredPanel} [hidden]", "{healButton} : Image, Button", "{healButton}/Image/Cost : Text", "{healButton} [hidden]");
		// The offer to revive a fallen officer (dilithium, video) or let it go.
		Prefab("Prefabs/AwayMission/RevivePopUp", ". : RectTransform", "Panel/Timer : Text", "Panel/OfficerName : Text", "Panel/VideoAdDescription : Text",
			"Panel/OfficerImage/body : Image", "Panel/OfficerImage/head : Image", "Panel/Button1 : Image, Button", "Panel/Button1/Cost/Text : Text",
			"Panel/Button2 : Image, Button", "Panel/Button3 : Image, Button");
		// The officer found behind a cloak: name, skills and picture, ok and close.
		Prefab("Prefabs/AwayMission/OfficerFound", ". : RectTransform, Image, OfficerPopUp", "Shade",
			"Panel/titleText : Text", "Panel/descText : Text", "Panel/OfficerName : Text",
			"Panel/SkillsPanel/Combat/Text : Text", "Panel/SkillsPanel/Combat/Add : Text", "Panel/SkillsPanel/Science/Text : Text",
			"Panel/SkillsPanel/Science/Add : Text", "Panel/SkillsPanel/Diplomacy/Text : Text", "Panel/SkillsPanel/Diplomacy/Add : Text",
			"Panel/SkillsPanel/Engineering/Text : Text", "Panel/SkillsPanel/Engineering/Add : Text",
			"Panel/Character/Body : Image", "Panel/Character/Head : Image",
			"Panel/OkButton : Image, Button -> OfficerPopUp.okButton", "Panel/CloseButton : Image, Button -> OfficerPopUp.closeButton");

		// ---- the away mission's bundles (AMGameAsset) ----

		// The officer on the map (PlayerManager spawns it by the ship view character's name, which
		// adds its body's box collider): body and head with their animators, the fire point, the
		// health bar, the effects over it, the collider at its feet, its range of one tile and its
		// sight (3 tiles: the enemies and interactables it sees). The body clips whose events the
		// officer's own script receives (the phaser's fire frame, the end of kneeling at a device)
		// play on the root's animator.
		BundlePrefab("AMGameAsset/SVPlayer_officer_multi", go =>
		{
			go.tag = "Player";
			CircleCollider2D feet = go.GetComponent<CircleCollider2D>();
			// 0.1 on the map (y -0.4..-0.2 of the officer), which STGameManager.createCharacter
			// scales by 1.2: the feet touch the next tile's edge and stay on their own.
			feet.radius = 0.1f / 1.2f;
			feet.offset = new Vector2(0, -0.25f);
			Diamond(go.transform.Find("SightRange").gameObject, 3.5f);
		}, ". : SpriteRenderer, SortingOrderAutoCalculator, Animator, PlayerStateMachine, CircleCollider2D, Rigidbody2D",
			". -> PlayerStateMachine.anim_body @ Body_Stand-Fire-Phaser after 0.5: AttackAnim",
			". @ Body_Kneel-use-tool: PlayerKneelUseToolAnimationEnded",
			"MaleOfficer_Body : SpriteRenderer, Animator, SkinController, SortingOrderAutoCalculator", "MaleOfficer_Body/firePoint",
			"MaleOfficer_Head : SpriteRenderer, Animator, SkinController, SortingOrderAutoCalculator -> PlayerStateMachine.anim_head",
			"healthbarbg : SpriteRenderer", "healthbarbg/healthbarfg : SpriteRenderer",
			"{hitEffect} : SpriteRenderer, Animator", "{beamOutEffect} : SpriteRenderer, Animator", "{speechBubbleEffect} : SpriteRenderer, Animator",
			"{bodyOutline} : SpriteRenderer", "{headOutline} : SpriteRenderer",
			"PlayerTileRange_2 : PolygonCollider2D", "SightRange : PlayerSightRange, PolygonCollider2D");
		// The aliens by entity code: the sprite and its animator (the shooting clip's end takes the
		// "Shoot" pose off), the tile under it, health and step bars, selection ring and collider.
		foreach (string code in new[] { "o1001" })
			BundlePrefab(code, go =>
			{
				go.tag = "Enemy";
				go.layer = LayerMask.NameToLayer("Enemy");
				go.GetComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
			}, ". : SpriteRenderer, SortingOrderAutoCalculator, Animator, EnemyStateMachine, BoxCollider2D",
				". -> EnemyStateMachine.anim @ _stand-shoot: StopShoot",
				"healthbarfg : SpriteRenderer", "healthbarbg : SpriteRenderer", "ProgressBar/ActionPtsBarBg : SpriteRenderer",
				"ProgressBar/ActionPtsBar/ActionPtsBar1 : SpriteRenderer", "ProgressBar/ActionPtsBar/ActionPtsBar2 : SpriteRenderer",
				"ProgressBar/ActionPtsBar/ActionPtsBar3 : SpriteRenderer", "ProgressBar/ActionPtsBar/ActionPtsBar4 : SpriteRenderer",
				"ProgressBar/ActionPtsBar/ActionPtsBar5 : SpriteRenderer", "Collision : CircleCollider2D",
				"tile : SpriteRenderer, Animator -> EnemyStateMachine.tilesAnimator", "selection : SpriteRenderer -> EnemyStateMachine.enemySelection");
		// The interactables by entity code ("IO_" + code): the machine with its animator, the picture
		// and the order badge; the stranger's reveal clip tells of its end, the outcrop leaves rubble.
		var machines = new Dictionary<string, string> { { "o1002", "AlienDeviceStateMachine" }, { "o1003", "BlockageStateMachine" },
			{ "o1004", "AlienTransponderStateMachine" }, { "o1005", "CloakedStateMachine" }, { "o1006", "DilithiumOutcropStateMachine" } };
		foreach (var io in machines)
			BundlePrefab("IO_" + io.Key, null, new[] { ". : " + io.Value, "renderImage : SpriteRenderer",
					"orderNumber : SpriteRenderer", "orderNumber/Canvas : Canvas", "orderNumber/Canvas/orderText : Text",
					io.Value == "CloakedStateMachine"
						? "body : SpriteRenderer, Animator, AnimationEvent -> CloakedStateMachine.anim @ Active after 1: CloakedOfficerActiveAnimationEnded"
						: ". : Animator -> " + io.Value + ".anim" }
				.Concat(io.Value == "DilithiumOutcropStateMachine" ? new[] { "renderImage/pile-of-rubble : SpriteRenderer" } : new string[0]).ToArray());
		// The command pick-up: its sprite, and the trigger that an officer stepping on its tile enters.
		BundlePrefab("CollectibleCommand", go =>
		{
			BoxCollider2D box = go.transform.Find("trigger").GetComponent<BoxCollider2D>();
			box.transform.localPosition = new Vector3(0, 0.25f, 0);
			box.size = new Vector2(0.2f, 0.2f);
			box.isTrigger = true;
		}, ". : SpriteRenderer, CollectibleStateMachine", "trigger : TriggerCollectible, BoxCollider2D");
		// The spike floor (o961): the trigger on its tile tells the machine who steps on it.
		BundlePrefab("o961", go =>
		{
			BoxCollider2D box = go.transform.Find("trigger").GetComponent<BoxCollider2D>();
			box.size = new Vector2(0.2f, 0.2f);
			box.isTrigger = true;
		}, ". : SpriteRenderer, Animator, FloorHazardStateMachine", "trigger : FloorHazardTriggerScript, BoxCollider2D", ". -> FloorHazardTriggerScript.fHStateMachine");
		// An alien's shot (the plant's for a lifeform): its clip flies to the target and tells the
		// attack that it landed.
		foreach (string shot in new[] { "BulletAnimation", "AlienPlantprojectile" })
			BundlePrefab(shot, null, ". : SpriteRenderer, Animator, AnimationEvent", ". @ Fly entry after 0.5: EnemyPhaserAttackAnim");
		// Over each character: the speech bubble of diplomacy and the target cross-hair (attack
		// mode); the grenade's blink and explosion.
		BundlePrefab("speechBubble", null, ". : SpriteRenderer, Animator");
		BundlePrefab("CrossHair", null, ". : SpriteRenderer, Animator");
		BundlePrefab("GrenadeBlink", null, ". : SpriteRenderer, Animator");
		BundlePrefab("GrenadeExplosion", null, ". : SpriteRenderer, Animator");
	}

	// The System scene's canvas (PSectorManager): the sector map with the planets' panel, its pan
	// boundary and the rift's labels; the message line; the PvP mode button; and the mission panel
	// (AwayMissionInfoManager, closed) with the planet's briefing, the objective row PSectorManager
	// copies (hidden), four officer slots (tagged for the officer drop, each pressed to take its
	// officer off), engage and back.
	static void SectorMapContents(GameObject canvas)
	{
		const string mission = "AwayMissionPanel/AwayMission/";
		Contents(canvas, "{SectorMap}/Planets", "{SectorMap}/Boundary/TopLeft", "{SectorMap}/Boundary/TopRight",
			"{SectorMap}/Boundary/BottomLeft", "{SectorMap}/Boundary/BottomRight",
			"{SectorMap}/RiftButton/LockedText : Text", "{SectorMap}/RiftButton/StatusText : Text",
			"PopUpMsg : Image", "PopUpMsg/Text : Text", "PopUpMsg [hidden]",
			"PvPModeButton : Image, Button => PSectorManager.OnOnlineModeBalltButtonClicked", "PvPModeButton/Text : Text -> PSectorManager.pvpModeText",
			mission + "Title : Text -> PSectorManager.planetTitleText", mission + "MissionCount : Text -> PSectorManager.missionCountText",
			mission + "PlanetImage : Image -> PSectorManager.planetImage", mission + "Story/Mission Brief : Text -> PSectorManager.missionBrieftext",
			mission + "Story/Scroll View/Viewport/Content/Text : Text -> PSectorManager.planetStoryText",
			mission + "Objectives/Objective -> PSectorManager.go_PlanetObjective", mission + "Objectives/Objective/Text : Text",
			mission + "Objectives/Objective [hidden]",
			mission + "NextButton : Image, Button -> AwayMissionInfoManager.engageButton", mission + "BackButton : Image, Button");
		for (int i = 0; i < 4; i++)
		{
			GameObject slot = Contents(canvas, mission + "Slots/Slot" + i + " : Image, Button, OfficerSlot -> AwayMissionInfoManager.officerSlots")
				.transform.Find(mission + "Slots/Slot" + i).gameObject;
			slot.tag = "officerselection";
			Contents(slot, "Image : Image -> OfficerSlot.officerFace", "SlotGlowImage : Image -> OfficerSlot.slotGlowImage", ". => OfficerSlot.UnAssignOfficer");
		}
	}

	// A trigger diamond collider over the tiles within half-width w of the centre.
	static void Diamond(GameObject go, float w)
	{
		PolygonCollider2D area = go.GetComponent<PolygonCollider2D>();
		area.points = new[] { new Vector2(0, -w / 2), new Vector2(-w, 0), new Vector2(0, w / 2), new Vector2(w, 0) };
		area.isTrigger = true;
	}

	// An officer's button in the away mission's officer panel (AwayMissionPlayerInfoHud.player).
	static string[] OfficerButton(string at) => new[] { ". : Image, Button -> AwayMissionPlayerInfoHud.player", "StepCount/maxCount : Text", "StepCount/stepCount : Text",
		"PlayerInfo/HP/value : Text", "PlayerInfo/AP/value : Text", "PlayerInfo/Combat/value : Text", "PlayerInfo/Science/value : Text",
		"PlayerInfo/Diplomacy/value : Text", "PlayerInfo/Engineering/value : Text", "name : Text", "Face : Image", "DisabledLayer" }
		.Select(e => e.StartsWith(".") ? at + e.Substring(1) : at + "/" + e).ToArray();
}
