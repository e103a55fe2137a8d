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
		// The result of the mission: its title and rewards, the double-reward video, the officers
		// to heal; Continue stays on the map, Beam Out leaves it (the tween closes child 1).
		Prefab("Prefabs/AwayMission/WinLoosePopUp", ". : RectTransform, WinLoosePopUp", "Shade",
			"PopUpBG/DoubleFrame/Title : Text", "PopUpBG/DoubleFrame/DoubleRewardsText : Text",
			"PopUpBG/DoubleFrame/Scroll View/Viewport/Content/MissionCompletionText : Text",
			"PopUpBG/DoubleFrame/videoButton : Image, Button", "PopUpBG/DoubleFrame/videoButton/Text : Text",
			"PopUpBG/DoubleFrame/Continue : Image, Button => WinLoosePopUp.OnClickContinueButton", "PopUpBG/DoubleFrame/Continue/Text : Text",
			"PopUpBG/DoubleFrame/BeamOut : Image, Button => WinLoosePopUp.OnClickExit", "PopUpBG/DoubleFrame/BeamOut/Text : Text",
			"{healButton} : Image, Button", "{healButton}/Image/Cost : Text",
			"{officerGO}/OfficerImage : Image", "{injuredOfficerGO}/OfficerImage : Image", "{officerFound} : Image");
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

		// The officer on the map (PlayerManager spawns it by the ship view character's name): body
		// and head with their animators, the fire point, the health bar, the effects over it, its
		// range of one tile and its sight (3 tiles: the enemies and interactables it sees). The body
		// clips whose events the officer's own script receives (the phaser's fire frame, the end of
		// kneeling at a device) play on the root's animator.
		BundlePrefab("AMGameAsset/SVPlayer_officer_multi", go =>
		{
			go.tag = "Player";
			go.GetComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
			go.GetComponent<CircleCollider2D>().radius = 0.1f;
			Diamond(go.transform.Find("SightRange").gameObject, 3.5f);
		}, ". : SpriteRenderer, SortingOrderAutoCalculator, Animator, PlayerStateMachine, BoxCollider2D, CircleCollider2D, Rigidbody2D",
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
