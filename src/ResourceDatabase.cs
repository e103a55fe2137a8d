using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

/// <summary>
/// Registry of what the asset packs brought in: sprite sheets (by key), prefabs (by group and by
/// name), animator controllers, text assets and the away-mission objects. Lookups by name search
/// what the packs registered and then fall back to Resources.
/// </summary>
public class ResourceDatabase
{
	private static ResourceDatabase _instance = null;

	private Dictionary<string, Sprite[]> spriteArrayDatabase = new Dictionary<string, Sprite[]>();
	private Dictionary<string, Sprite> spriteDatabase = new Dictionary<string, Sprite>();
	private Dictionary<string, GameObject[]> prefabGroupDatabase = new Dictionary<string, GameObject[]>();
	private Dictionary<string, GameObject> prefabDatabase = new Dictionary<string, GameObject>();
	private Dictionary<string, Dictionary<string, GameObject>> scenePrefabDatabase = new Dictionary<string, Dictionary<string, GameObject>>();
	private Dictionary<string, RuntimeAnimatorController> animatorControllerDatabase = new Dictionary<string, RuntimeAnimatorController>();
	private Dictionary<string, TextAsset> textAssetDatabase = new Dictionary<string, TextAsset>();
	private List<GameObject> awayMissionObjects = new List<GameObject>();

	/// <summary>
	/// Sheet names the game asks for, and the key the pack loaders register that sheet under.
	/// </summary>
	private static readonly Dictionary<string, string> spriteSheetKeys = new Dictionary<string, string>
	{
		{ "PvPShips", "PvPShipSpriteArray" },
		{ "Dynamic_Tileset_0", "dynamicTileSetForShip" },
		{ "Dynamic_Tileset_1", "dynamicTileSetForShipPlacedRoom" },
		{ "OfficerPortraits", "OfficerPortraitsSpriteArray" },
		{ "Heads_Idle", "OfficerIdleHeadSpriteArray" },
		{ "OfficerSkin_Colored", "OfficerSkinColoredSpriteArray" },
		{ "Components", "ShipUpgradeSpriteArray" },
		{ "ResourcePacks", "ResourcePackSpriteArray" }
	};

	public static ResourceDatabase Instance()
	{
		if (_instance == null)
		{
			_instance = new ResourceDatabase();
		}
		return _instance;
	}

	#region Writers

	/// <summary>
	/// Keeps the sheet under the key and each of its sprites under its own name.
	/// </summary>
	public void UpdateSpriteArrayDatabase(string key, Sprite[] sprites)
	{
		if (sprites == null)
		{
			sprites = new Sprite[0];
		}
		spriteArrayDatabase[key] = sprites;
		for (int i = 0; i < sprites.Length; i++)
		{
			if (sprites[i] != null)
			{
				spriteDatabase[sprites[i].name] = sprites[i];
			}
		}
	}

	/// <summary>
	/// Keeps the prefabs under the group and each one under its own name, also for the scene that
	/// loaded the pack; a later pack replaces a prefab of the same name.
	/// </summary>
	public void UpdatePrefabDatabase(string group, GameObject[] prefabs)
	{
		if (prefabs == null)
		{
			prefabs = new GameObject[0];
		}
		prefabGroupDatabase[group] = prefabs;
		string scene = SceneManager.GetActiveScene().name;
		if (!scenePrefabDatabase.ContainsKey(scene))
		{
			scenePrefabDatabase[scene] = new Dictionary<string, GameObject>();
		}
		for (int i = 0; i < prefabs.Length; i++)
		{
			if (prefabs[i] != null)
			{
				prefabDatabase[prefabs[i].name] = prefabs[i];
				scenePrefabDatabase[scene][prefabs[i].name] = prefabs[i];
			}
		}
	}

	public void UpdateAnimatorControllerDatabase(RuntimeAnimatorController[] controllers)
	{
		if (controllers == null)
		{
			return;
		}
		for (int i = 0; i < controllers.Length; i++)
		{
			if (controllers[i] != null)
			{
				animatorControllerDatabase[controllers[i].name] = controllers[i];
			}
		}
	}

	public void UpdateTextAssetDatabase(TextAsset[] textAssets)
	{
		if (textAssets == null)
		{
			return;
		}
		for (int i = 0; i < textAssets.Length; i++)
		{
			if (textAssets[i] != null)
			{
				textAssetDatabase[textAssets[i].name] = textAssets[i];
			}
		}
	}

	public void AddAwayMissionObjectsToDatabase(GameObject[] objects)
	{
		if (objects == null)
		{
			return;
		}
		for (int i = 0; i < objects.Length; i++)
		{
			if (objects[i] != null && !awayMissionObjects.Contains(objects[i]))
			{
				awayMissionObjects.Add(objects[i]);
			}
		}
	}

	#endregion

	#region Readers

	/// <summary>
	/// A sprite by name from the registered sheets, otherwise from Resources.
	/// </summary>
	public Sprite GetSprite(string spriteName)
	{
		if (string.IsNullOrEmpty(spriteName))
		{
			return null;
		}
		Sprite sprite;
		if (spriteDatabase.TryGetValue(spriteName, out sprite) && sprite != null)
		{
			return sprite;
		}
		return Resources.Load<Sprite>(spriteName);
	}

	public Sprite GetShopSprite(string spriteName)
	{
		return GetSprite(spriteName);
	}

	/// <summary>
	/// An idle head sprite: first from the idle head sheet, then like GetSprite.
	/// </summary>
	public Sprite GetIdleSprite(string spriteName)
	{
		Sprite[] idleHeads;
		if (spriteArrayDatabase.TryGetValue("OfficerIdleHeadSpriteArray", out idleHeads))
		{
			for (int i = 0; i < idleHeads.Length; i++)
			{
				if (idleHeads[i] != null && idleHeads[i].name == spriteName)
				{
					return idleHeads[i];
				}
			}
		}
		return GetSprite(spriteName);
	}

	/// <summary>
	/// A sheet by its key or by the sheet name it was loaded from, otherwise the sprites of the
	/// sheet of that name in Resources (empty when there is none).
	/// </summary>
	public Sprite[] GetSpriteArray(string key)
	{
		Sprite[] sprites;
		if (spriteArrayDatabase.TryGetValue(key, out sprites))
		{
			return sprites;
		}
		string registeredKey;
		if (spriteSheetKeys.TryGetValue(key, out registeredKey) && spriteArrayDatabase.TryGetValue(registeredKey, out sprites))
		{
			return sprites;
		}
		foreach (KeyValuePair<string, Sprite[]> entry in spriteArrayDatabase)
		{
			if (string.Equals(entry.Key, key, System.StringComparison.OrdinalIgnoreCase))
			{
				return entry.Value;
			}
		}
		return Resources.LoadAll<Sprite>(key);
	}

	/// <summary>
	/// A prefab by name from the packs the active scene loaded, then from the other registered
	/// packs, otherwise from Resources; null when none has it.
	/// </summary>
	public GameObject GetPrefab(string prefabName)
	{
		if (string.IsNullOrEmpty(prefabName))
		{
			return null;
		}
		GameObject prefab;
		Dictionary<string, GameObject> scenePrefabs;
		if (scenePrefabDatabase.TryGetValue(SceneManager.GetActiveScene().name, out scenePrefabs)
			&& scenePrefabs.TryGetValue(prefabName, out prefab) && prefab != null)
		{
			return prefab;
		}
		if (prefabDatabase.TryGetValue(prefabName, out prefab) && prefab != null)
		{
			return prefab;
		}
		return Resources.Load<GameObject>(prefabName);
	}

	public RuntimeAnimatorController GetAnimatorController(string controllerName)
	{
		RuntimeAnimatorController controller;
		if (!string.IsNullOrEmpty(controllerName) && animatorControllerDatabase.TryGetValue(controllerName, out controller))
		{
			return controller;
		}
		return null;
	}

	/// <summary>
	/// A text asset by name (the language texts are named by language code), otherwise from
	/// Resources.
	/// </summary>
	public TextAsset GetTextAsset(string assetName)
	{
		TextAsset textAsset;
		if (!string.IsNullOrEmpty(assetName) && textAssetDatabase.TryGetValue(assetName, out textAsset) && textAsset != null)
		{
			return textAsset;
		}
		return Resources.Load<TextAsset>(assetName);
	}

	public List<GameObject> GetAwayMissionObjects()
	{
		return awayMissionObjects;
	}

	#endregion
}
