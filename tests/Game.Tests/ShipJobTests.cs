using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using X_UniTMX;
using Object = UnityEngine.Object;
using Xunit;

/// <summary>
/// The ship-view jobs (build, room actions, officers and crew, resources, training, sick bay,
/// fleet setup, officer stories) on a ship loaded from its map (data/maps/ship/&lt;code&gt;.tmx) as
/// ShipMapAssetBundle loads it. The scene and prefabs are not written: each test builds the
/// scene's root objects and hands in the prefabs the code instantiates, with only the children
/// it looks up.
/// </summary>
public class ShipJobTests
{
	// ---- the ship view as ShipView.Start and ShipMapAssetBundle leave it ----

	static Hud hud;
	static int setupErrors;

	/// <summary>
	/// The ShipView scene with the flagship's map loaded and Ship.LoadShip run on it. The
	/// ShipView object stays inactive (its Start would fetch the bundles from the server); the
	/// test does the bundle loader's last step itself.
	/// </summary>
	internal static Ship ShipScene(string code = "o116")
	{
		hud = ShipViewTests.Game();
		hud.gameObject.AddComponent<GraphicRaycaster>();
		ShipViewTests.Child(hud.gameObject, "Crew Button").AddComponent<HUDCrewDragManager>();
		GameObject loading = new GameObject("LoadingCanvas", typeof(RectTransform), typeof(TweenAnimationManager));
		Object.DontDestroyOnLoad(loading);
		MainDriver.Instance().LoadingGO = loading;
		MainDriver.Instance().gameObject.AddComponent<SessionManager>();
		// What Hud.initValues (run by MainDriver once the master data is read) gives the room store;
		// the whole of initValues needs the HUD prefab's panels.
		hud.roomCostMultiplier = MVController.Instance().getFloatValueBasedOnKey("RoomCostIncrementValue");
		hud.roomCostDilithiumMultiplier = MVController.Instance().getFloatValueBasedOnKey("RoomCostDilithiumIncrement");
		hud._currentLevel = 1;   // a new player's level (SessionCommon defaults)
		Prefabs();
		ShipView sv = null;
		EngineLoop.SceneNames = Enum.GetNames(typeof(Const.SCENE));
		EngineLoop.SceneBuilder = scene =>
		{
			new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
			new GameObject("Canvas", typeof(RectTransform), typeof(GraphicRaycaster));
			new GameObject("GameManager", typeof(SVPlayerManager));
			UIManager ui = new GameObject("UIManager", typeof(UIManager)).GetComponent<UIManager>();
			new GameObject("SoundManager", typeof(SoundManager));
			GameObject svo = new GameObject("ShipViewSceneObject");
			svo.SetActive(false);
			sv = svo.AddComponent<ShipView>();
			sv.cameraUniverse = ShipViewTests.Child(svo, "CameraUniverse").AddComponent<Camera>();
			sv.shellFGRoot = ShipViewTests.Child(svo, "ShellFGRoot");
			sv._uiManager = ui;
			GameObject storeGO = new GameObject("StorePanel");
			storeGO.SetActive(false);
			RoomStore.Instance = storeGO.AddComponent<RoomStore>();
			RoomStore.Instance.roomthumbnailDict = new Dictionary<string, RoomThumbnail>();
			// What RoomStore.Start finds under the store panel and that closing the store touches.
			RoomStore.Instance.officerStatsList = new List<OfficerStatsItem>();
			ShipViewTests.Fill(RoomStore.Instance);
		};
		UnityEngine.SceneManagement.SceneManager.LoadScene(nameof(Const.SCENE.ShipView));
		EngineLoop.RunFrames(2);
		Assert.True(MainDriver.Instance().IsInShipView());
		typeof(ShipView).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, sv);
		sv.CreateDefaultCrewOnlyOnce = true;

		// What the room and ship bundles hand in: the room sprites and the ship's map prefab.
		string sheet = File.ReadAllText(Path.Combine(EngineSettings.DataDir, "bundles", "roomasset", "dynamic_tileset_1.sprites"));
		ResourceDatabase.Instance().UpdateSpriteArrayDatabase("Dynamic_Tileset_1",
			sheet.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(n => Sprite.Placeholder(n.Trim())).ToArray());
		sv.InitializeRoomImageDictionary();
		SessionShipSavedData.Instance().currentFlagShipCode = code;
		string file = Path.Combine(EngineSettings.DataDir, "maps", "ship", code + ".tmx");
		GameObject prefab = EngineLoop.Prefab(code, go => go.AddComponent<TiledMapComponent>().Initialize(File.ReadAllText(file), code, Path.GetDirectoryName(file)));
		GameObject shipObj = (GameObject)Object.Instantiate(prefab);
		shipObj.name = code;
		Ship ship = shipObj.AddComponent<Ship>();
		ship.LoadShip(code, false);
		EngineLoop.Frame();
		setupErrors = EngineLoop.LoggedExceptions.Count;
		return ship;
	}

	/// <summary>A prefab template: a root with the given components and named children ("a/b");
	/// the game components' inspector references filled (ShipViewTests.Fill).</summary>
	static void Template(string path, Type[] rootComponents, params (string child, Type[] comps)[] children)
	{
		Resources.StandInPrefabs[path] = EngineLoop.Prefab(Path.GetFileName(path), go =>
		{
			foreach (Type t in rootComponents) go.AddComponent(t);
			foreach (var (child, comps) in children)
			{
				Transform at = go.transform;
				foreach (string part in child.Split('/'))
				{
					Transform next = at.Find(part);
					if (next == null)
					{
						next = new GameObject(part, typeof(RectTransform)).transform;
						next.SetParent(at, false);
					}
					at = next;
				}
				foreach (Type t in comps) if (at.GetComponent(t) == null) at.gameObject.AddComponent(t);
			}
			foreach (Type t in rootComponents)
				if (t.Assembly == typeof(MainDriver).Assembly) ShipViewTests.Fill(go.GetComponent(t));
		});
	}

	static Type[] T(params Type[] t) => t;

	static void Prefabs()
	{
		Template("Prefabs/ShipView/RoomPlaceIndicator", T(), ("Canvas/Frame", T(typeof(Image))));
		Template("Prefabs/ShipView/RoomTransparentImage", T(typeof(SpriteRenderer)));
		Template("Prefabs/ShipView/SickBed", T(typeof(SickBed)));
		Template("Prefabs/ShipView/RoomNew", T(typeof(RoomThumbnail)),
			("RoomName", T(typeof(Text))), ("countBg/totalCount", T(typeof(Text))), ("countBg/placedCount", T(typeof(Text))),
			("LockedPanel/LockText", T(typeof(Text))), ("LockedPanel/LockImage", T(typeof(Image))), ("Function txt", T(typeof(Text))),
			("Bg/image/RoomSize/1x1", T()), ("Bg/image/RoomSize/1x2", T()), ("Bg/image/RoomSize/2x1", T()), ("Bg/image/RoomSize/1x3", T()),
			("Bg/image/RoomSize/2x2", T()), ("Bg/image", T(typeof(Image))), ("DropDownPanel/desc", T(typeof(Text))),
			("DropDownPanel/Room size", T(typeof(Text))), ("noArt", T()), ("CostPanel/CommandBg/count", T(typeof(Text))),
			("CostPanel/ResearchBg/count", T(typeof(Text))), ("CostPanel/PowerBg/count", T(typeof(Text))),
			("CostPanel/DilithiumBg/count", T(typeof(Text))), ("InfoButton", T(typeof(Button))), ("BuildButton/Text", T(typeof(Text))),
			("BuildButton", T(typeof(Image), typeof(Button))));
		Template("Prefabs/ShipView/SVRooms_Anim", T(typeof(SpriteRenderer)), ("Canvas/Frame/Overlay", T(typeof(Image))), ("Canvas/Frame/Process Bg/Txt panel", T()),
			("Canvas/Frame/Process Bg", T(typeof(Animator))), ("Canvas/Frame/BG/FG", T(typeof(Image))), ("Canvas/Frame/Timer", T(typeof(Text))));
		// The character prefab of the CommonGameplayAsset bundle.
		GameObject character = EngineLoop.Prefab("SVPlayer_officer_multi", go =>
		{
			new GameObject("SickIconHolder").transform.SetParent(go.transform, false);
			foreach (string part in new[] { "MaleOfficer_Body", "MaleOfficer_Head" })
			{
				GameObject p = new GameObject(part, typeof(SpriteRenderer), typeof(SkinController), typeof(Animator));
				p.transform.SetParent(go.transform, false);
			}
			ShipViewTests.Fill(go.AddComponent<SVPlayerStateMachine>());
		});
		GameObject localizeText = EngineLoop.Prefab("LocalizeText", null);
		ResourceDatabase.Instance().UpdatePrefabDatabase("CommonGameplayElementsPrefab", new[] { character, localizeText });
	}

	static string Errors() => string.Join("\n", EngineLoop.LoggedExceptions.Skip(setupErrors).Select(e => e.ToString().Split('\n').Take(4).Aggregate((a, b) => a + "\n" + b)));

	/// <summary>The room store's card for a room (the store panel's RoomNew prefab, initialised as
	/// RoomStore.createRoomsFor_RoomShopPanel does).</summary>
	static RoomThumbnail Card(string code)
	{
		GameObject card = (GameObject)Object.Instantiate(Resources.Load("Prefabs/ShipView/RoomNew", typeof(GameObject)));
		RoomThumbnail rt = card.GetComponent<RoomThumbnail>();
		rt.Init(GameInfoController.Instance().GetRoomDataDict()[code]);
		RoomStore.Instance.roomthumbnailDict[code] = rt;
		return rt;
	}

	/// <summary>A finished crew quarters (o3) from the save, placed at (1,1)-(2,1) as ShipView.PlaceRoom
	/// places saved rooms; its crew come with it.</summary>
	static RoomStateMachine CrewQuarters()
	{
		RoomSessionData rsd = SessionRoomSavedData.Instance().addRoomToShip("o3", SessionRoomSavedData.Instance().indexCount);
		rsd.roomState = (int)ShipView.RoomState.Idle;
		rsd.multiParentRowCol = "1,1";
		RoomDataStruct rds = Utility.getRoomData("o3");
		ShipView sv = ShipView.Instance();
		Assert.True(sv.canPlaceRoom(rds.height, rds.width, Ship.Instance().getNode(1, 1).gameObject));
		for (int i = 0; i < sv.multipleRoomsList.Count; i++)
		{
			RoomStateMachine tile = sv.multipleRoomsList[i];
			tile.imageIndex = i;
			tile.setMultiRoomParentRowCol(i == 0 ? "1,1" : string.Empty);
			tile.isMultipleRoom = true;
			tile.multiRoomHeight = rds.height;
			tile.multiRoomWidth = rds.width;
			Ship.Instance().placeMultipleRoom(tile.gameObject, rds, rsd, true);
		}
		EngineLoop.RunFrames(3);
		return Ship.Instance().getNode(1, 1).GetComponent<RoomStateMachine>();
	}

	/// <summary>The player's stock (as a saved session would hand it to the HUD).</summary>
	static void Give(int command, int research, int power, int dilithium)
	{
		(hud._CollectibleCommand, hud._CollectibleResearch, hud._CollectiblePower, hud._CollectibleDilithium) = (command, research, power, dilithium);
	}

	static (int, int, int, int) Resources4() => (hud._CollectibleCommand, hud._CollectibleResearch, hud._CollectiblePower, hud._CollectibleDilithium);

	// ---- J6 build and place a room ----

	[Fact]
	public void Building_a_room_takes_its_cost_places_it_under_construction_and_saves_it()
	{
		ShipScene();
		RoomStateMachine quarters = CrewQuarters();
		Assert.True(SVPlayerManager.Instance().isCrewAvailable(), Errors());   // the quarters' crew are free
		Give(1000, 1000, 1000, 100);
		var before = Resources4();

		RoomThumbnail card = Card("o1");
		card.BuildButtonAction();
		EngineLoop.Frame();

		// The first o1 costs its base 50 command times RoomCostIncrementValue (1.5) once.
		Assert.Equal((before.Item1 - 75, before.Item2, before.Item3, before.Item4), Resources4());
		RoomStateMachine room = Ship.Instance().placedRoomsList.Select(g => g.GetComponent<RoomStateMachine>()).Single(r => r.code == "o1");
		Assert.True(room.IsCurrentState<RoomStateConstructing>(), Errors());
		Assert.Equal(1, SessionRoomSavedData.Instance().getRoomPurchasedCount("o1"));
		RoomSessionData saved = SessionRoomSavedData.Instance().getRoomSavedData("o1_" + room.roomID);
		Assert.Equal((room._row, room._col, true), (saved._row, saved._col, saved.isInShip));
	}

	[Fact]
	public void Ship_map_gives_the_ship_view_its_tiles_floors_and_lifts()
	{
		Ship ship = ShipScene();
		Assert.True(EngineLoop.LoggedExceptions.Count == setupErrors, Errors());
		Assert.Equal(10, ship._roomsList.Count);
		Assert.Equal(6, ship._staticRoomsList.Count);
		PathNode slot = ship.getNode(1, 1);
		Assert.Equal(ShipView.RoomType.EmptyRoom, slot.GetComponent<RoomStateMachine>().roomType);
	}
}
