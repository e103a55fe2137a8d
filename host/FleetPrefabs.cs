// The prefabs of the fleet battles, in SceneRoots' notation (see Contents): the ship, its shots and
// effects from the battle's bundle (PVPGameAsset), the ability rows and their preview under
// Prefabs/PvP, and the prefabs that the battle's and the lobby's components link to in the
// inspector. What the code finds in each by path, the components it takes, the links it uses. Art
// stays blank; colliders are sized in world units of the battle map (a tile one unit wide and half a
// unit high).
using System.Reflection;
using UnityEngine;

public static partial class SceneRoots
{
	static void FleetPrefabs()
	{
		// ---- PVPGameAsset ----

		// A ship of the battle (both sides): its body, the bars and direction buttons on its
		// canvas, the two selection outlines and the tile under it, the repair effect, the
		// explosions its attack and death play, and a body that taps and shots hit and ranges see.
		BundlePrefab("FBPlayerShip", go =>
		{
			go.GetComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.15f);
			go.GetComponent<Rigidbody2D>().isKinematic = true;
			foreach (ParticleSystemRenderer fx in go.GetComponentsInChildren<ParticleSystemRenderer>(true))
				fx.sharedMaterial = new Material(Shader.Find("Mobile/Particles/Additive"));
		},
			". : BoxCollider2D, Rigidbody2D, PVPShipInBattle, FBShipStateMachine",
			"Anim : SpriteRenderer, SortingOrderAutoCalculator",
			"Canvas : RectTransform, Canvas",
			"Canvas/StatsBg/Panel : Image", "Canvas/StatsBg/HP : Image", "Canvas/StatsBg/SP : Image",
			"Canvas/ShipStats", "Canvas/DirectionButtonPanel",
			"SelectionSprite1/Selection/Tile : SpriteRenderer", "SelectionSprite2/Selection/Tile : SpriteRenderer",
			"SelectionTile : SpriteRenderer -> FBShipStateMachine.selectionTileRenderer",
			"Repair : Animator", "Repair/SheildRepair ", "Repair/HullRepair", "Repair [hidden]",
			"Explosion Multiple : ParticleSystem, ParticleSystemRenderer",
			"Explosion Die : ParticleSystem, ParticleSystemRenderer, DestroyByTime",
			"Explosion New : ParticleSystem, ParticleSystemRenderer");
		// A long-range shot: it flies to the target, its trigger tells the hit.
		BundlePrefab("FBBullet", Shot, ShotEntries);
		// The torpedoes a ship with the torpedo upgrade fires instead of its shot.
		BundlePrefab("Torpedoes", null);
		// A mine laid on a tile: it moves to the nearest enemy and blows up (its explosion).
		BundlePrefab("Mines", null, ". : MovingMines, DWStateMachine", "Explosion : ParticleSystem -> MovingMines.explosionParicle");
		// The effects played on a ship or a tile: the nanite cloud, the nuclear blast, the repair
		// (its animator plays the repair's kind), the shield, the boarding party, and the officer's
		// portrait that flies up when the officer is hurt.
		BundlePrefab("NaniteSwarm", null);
		BundlePrefab("NuclearExplosion", null);
		BundlePrefab("ShipRepair", null, ". : Animator");
		BundlePrefab("ShipShield", null);
		BundlePrefab("BoardingPlanC", null);
		BundlePrefab("OfficerHealthFly", null, "OfficerPortrait : SpriteRenderer");

		// ---- Prefabs/PvP: the ability panels ----

		// A ship's row in the ship and officer ability panels, and a button of each row (its
		// label, cost, picture, the frame while it is in use and the cooldown fill).
		Prefab("Prefabs/PvP/ShipAbilityContentElement", ". : RectTransform");
		Prefab("Prefabs/PvP/OfficerAbilityContentElement", ". : RectTransform");
		Prefab("Prefabs/PvP/ShipAbilityButtonElement", AbilityButton("AbilityImage"));
		Prefab("Prefabs/PvP/OfficerAbilityButtonElement", AbilityButton("OfficerImage"));
		// The preview of an ability with its Engage and Cancel buttons (their clicks are set by
		// FBShipManager).
		Prefab("Prefabs/PvP/AbilitiesPopup", ". : RectTransform", "AbilityText : Text", "AbilityInfo : Text",
			"EngageButton : Image, Button", "CancelButton : Image, Button");
	}

	static readonly string[] ShotEntries =
	{
		". : FBBullet, CircleCollider2D, AudioSource -> FBBullet.bullet", ". -> FBBullet.bulletGO", "RocketBlue : SpriteRenderer",
	};

	static void Shot(GameObject go)
	{
		CircleCollider2D body = go.GetComponent<CircleCollider2D>();
		body.radius = 0.05f;
		body.isTrigger = true;
	}

	static string[] AbilityButton(string image) =>
	[
		". : RectTransform, Image, Button", "Text : Text", "AP : Text", image + " : Image",
		"SelectedState [hidden]", "CoolDownImage : Image",
	];

	/// <summary>
	/// The prefabs that the battle's turn handler links to: for each beam style the short-range
	/// shot, and the long-range beam's start, end and line.
	/// </summary>
	static void FleetBattleLinks(FBGameplayHandler handler)
	{
		handler.shortRangePrefab = [MakePrefab("ShortRangeShot", Shot, ShotEntries)];
		handler.beamStartPrefab = [MakePrefab("BeamStart", null, [])];
		handler.beamEndPrefab = [MakePrefab("BeamEnd", null, [])];
		handler.beamLineRendererPrefab = [MakePrefab("Beam", go => go.GetComponent<LineRenderer>().sharedMaterial = new Material(Shader.Find("Sprites/Default")), [". : LineRenderer"])];
	}

	/// <summary>The player object that the network manager spawns for each player of an online match.</summary>
	static void FleetLobbyLinks(FBNetworkManager manager)
	{
		// The player prefab the manager spawns, also its playerPrefab (which a joining game spawns).
		manager.playerPrefab = MakePrefab("FBNetworkPlayer", null, [". : NetworkIdentity, FBNetworkPlayer"]);
		typeof(FBNetworkManager).GetField("m_NetworkPlayerPrefab", BindingFlags.Instance | BindingFlags.NonPublic)
			.SetValue(manager, manager.playerPrefab.GetComponent<FBNetworkPlayer>());
	}
}
