// The prefabs of the star system and the away missions, in SceneRoots' notation (see Contents):
// what the code finds in each by path, the components it takes, the links it uses, and the editor's
// wiring of their buttons and animations. Art stays blank. Colliders are sized in world units of the
// maps (a tile one unit wide and half a unit high, its neighbours half a unit across and a quarter up).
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
		Prefab("Prefabs/PvP/PlayerTileRange_1", go => Diamond(go, 1.25f, true), ". : PolygonCollider2D");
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
	}

	// A trigger (or plain) diamond collider over the tiles within half-width w of the centre.
	static void Diamond(GameObject go, float w, bool trigger)
	{
		PolygonCollider2D area = go.GetComponent<PolygonCollider2D>();
		area.points = new[] { new Vector2(0, -w / 2), new Vector2(-w, 0), new Vector2(0, w / 2), new Vector2(w, 0) };
		area.isTrigger = trigger;
	}
}
