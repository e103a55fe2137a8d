// Stands in for X-UniTMX's TiledMapComponent (namespace X_UniTMX): the component on a map object that
// holds the Tiled map (TiledMap: Width, Height, TileWidth, TileHeight, layers, tiles, objects) and the
// GameObjects built from it. src gets a map object from an asset bundle or prefab and reads
// GetComponent<TiledMapComponent>().TiledMap.Width/Height and the built children:
//   map object
//     └ child 0 (named after the map, or after the map property "-name": the name of the .tmx asset
//         │   in the original, e.g. "o116_xml" for the ship bundle's prefab "o116")
//         ├ one child per tile layer, named after the layer, holding one child per non-empty tile
//         │   named "<layer>[x, y]" with a SpriteRenderer whose sprite is named by the tile's id in
//         │   its tileset; its tag is the tile's "-tag" property, else the layer's "-tag", else
//         │   "Untagged"
//         ├ one child per image layer, named after the layer, with a SpriteRenderer whose sprite is
//         │   named after the image file without extension
//         └ one child per object layer, named after the layer, holding one child per object named
//             "<object name or layer name>[x, y]" (x, y = the tile the object stands on)
// Object properties: "-tag" sets the tag; "-addComp" adds the named components (comma-separated type
// names from any loaded assembly); every other property is handed to the object's components: to a
// public method of that name taking one argument (e.g. "SetCategoryCode" = "oc3"), else to a field
// or property of that name.
// A map is loaded by CreateMapObject(name, tmxText) / LoadFile(path) (for the engine stand-in's asset
// loading and the host), or by setting MapTMX and calling Initialize(). A map object that has the
// children already (a copy made by Instantiate) reads TiledMap again from the kept text on first use.
// Positions: one tile is 1 unit wide; isometric maps use the diamond layout.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace X_UniTMX
{
	public class TiledMapComponent : MonoBehaviour
	{
		public TextAsset MapTMX;

		// The text and name the map was built from, kept in public fields so that a copy made by
		// Instantiate can read the map again without building a second set of children.
		[HideInInspector] public string MapText;
		[HideInInspector] public string MapName;
		[HideInInspector] public string MapDirectory;

		private Map tiledMap;

		/// <summary>The map read from the .tmx (read on first use when only MapTMX is set).</summary>
		public Map TiledMap
		{
			get
			{
				if (tiledMap == null)
				{
					if (MapText == null && MapTMX != null) { MapText = MapTMX.text; MapName = MapTMX.name; }
					if (MapText != null) tiledMap = Map.Parse(MapText, MapName, MapDirectory);
				}
				return tiledMap;
			}
		}

		/// <summary>Reads MapTMX and builds the map's GameObjects.</summary>
		public bool Initialize()
		{
			if (MapTMX == null) return false;
			return Initialize(MapTMX.text, MapTMX.name, null);
		}

		/// <summary>Reads .tmx text and builds the map's GameObjects under this object.</summary>
		public bool Initialize(string tmxText, string mapName, string baseDirectory)
		{
			MapText = tmxText;
			MapName = mapName;
			MapDirectory = baseDirectory;
			tiledMap = Map.Parse(tmxText, mapName, baseDirectory);
			Build();
			return true;
		}

		/// <summary>A new map object named name, built from .tmx text.</summary>
		public static GameObject CreateMapObject(string name, string tmxText, string baseDirectory = null)
		{
			var go = new GameObject(name);
			go.AddComponent<TiledMapComponent>().Initialize(tmxText, name, baseDirectory);
			return go;
		}

		/// <summary>A new map object built from a .tmx file, named after the file.</summary>
		public static GameObject LoadFile(string path)
		{
			return CreateMapObject(Path.GetFileNameWithoutExtension(path), File.ReadAllText(path), Path.GetDirectoryName(path));
		}

		private void Build()
		{
			string rootName;
			if (!tiledMap.Properties.TryGetValue("-name", out rootName)) rootName = string.IsNullOrEmpty(tiledMap.Name) ? "Map" : tiledMap.Name;
			var root = new GameObject(rootName);
			root.transform.SetParent(transform, false);
			foreach (Layer layer in tiledMap.Layers)
			{
				var layerGO = new GameObject(layer.Name);
				layerGO.transform.SetParent(root.transform, false);
				layer.LayerGameObject = layerGO;
				if (!layer.Visible) layerGO.SetActive(false);
				if (layer is TileLayer) BuildTiles((TileLayer)layer, layerGO.transform);
				else if (layer is ImageLayer) BuildImage((ImageLayer)layer, layerGO);
				else BuildObjects((MapObjectLayer)layer, layerGO.transform);
			}
		}

		private void BuildTiles(TileLayer layer, Transform parent)
		{
			string layerTag;
			layer.Properties.TryGetValue("-tag", out layerTag);
			for (int y = 0; y < layer.Height; y++)
			{
				for (int x = 0; x < layer.Width; x++)
				{
					Tile tile = layer.Tiles[x, y];
					if (tile == null) continue;
					var go = new GameObject(layer.Name + "[" + x + ", " + y + "]");
					go.transform.SetParent(parent, false);
					go.transform.localPosition = TileToLocal(x, y);
					string tag;
					if (tile.Properties.TryGetValue("-tag", out tag) || (tag = layerTag) != null) go.tag = tag;
					SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
					sr.sprite = TileSprite(tile);
				}
			}
		}

		private void BuildImage(ImageLayer layer, GameObject layerGO)
		{
			int w = Math.Max(1, tiledMap.TileWidth), h = Math.Max(1, tiledMap.TileHeight);
			Sprite sprite = Sprite.Create(new Texture2D(w, h), new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f));
			sprite.name = Path.GetFileNameWithoutExtension(layer.Image ?? layer.Name);
			layerGO.AddComponent<SpriteRenderer>().sprite = sprite;
		}

		private void BuildObjects(MapObjectLayer layer, Transform parent)
		{
			bool iso = tiledMap.Orientation == MapOrientation.Isometric;
			float unitX = iso ? tiledMap.TileHeight : tiledMap.TileWidth;
			float unitY = tiledMap.TileHeight;
			foreach (MapObject obj in layer.Objects)
			{
				float tx = unitX > 0 ? obj.X / unitX : 0f;
				float ty = unitY > 0 ? obj.Y / unitY : 0f;
				string baseName = string.IsNullOrEmpty(obj.Name) ? layer.Name : obj.Name;
				string name = baseName.Contains("[") ? baseName : baseName + "[" + (int)Math.Floor(tx) + ", " + (int)Math.Floor(ty) + "]";
				var go = new GameObject(name);
				go.transform.SetParent(parent, false);
				go.transform.localPosition = TileToLocal(tx, ty);
				string value;
				if (obj.Properties.TryGetValue("-tag", out value)) go.tag = value;
				if (obj.Properties.TryGetValue("-addComp", out value))
				{
					foreach (string typeName in value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
					{
						Type t = FindType(typeName.Trim());
						if (t != null) go.AddComponent(t);
						else Debug.LogWarning("X_UniTMX: no component type " + typeName.Trim());
					}
				}
				if (obj.Gid != 0)
				{
					Tile tile = tiledMap.GetTile(obj.Gid);
					if (tile != null && go.GetComponent<SpriteRenderer>() == null) go.AddComponent<SpriteRenderer>().sprite = TileSprite(tile);
				}
				foreach (KeyValuePair<string, string> p in obj.Properties)
					if (!p.Key.StartsWith("-")) Deliver(go, p.Key, p.Value);
			}
		}

		private Vector3 TileToLocal(float x, float y)
		{
			float ratio = tiledMap.TileWidth > 0 ? (float)tiledMap.TileHeight / tiledMap.TileWidth : 1f;
			if (tiledMap.Orientation == MapOrientation.Isometric)
				return new Vector3((x - y) * 0.5f, -(x + y) * 0.5f * ratio, 0f);
			return new Vector3(x, -y * ratio, 0f);
		}

		private Sprite TileSprite(Tile tile)
		{
			int w = Math.Max(1, tile.TileSet.TileWidth > 0 ? tile.TileSet.TileWidth : tiledMap.TileWidth);
			int h = Math.Max(1, tile.TileSet.TileHeight > 0 ? tile.TileSet.TileHeight : tiledMap.TileHeight);
			Sprite sprite = Sprite.Create(new Texture2D(w, h), new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f));
			sprite.name = tile.Id.ToString(CultureInfo.InvariantCulture);
			return sprite;
		}

		private static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name, false);
				if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
			}
			return null;
		}

		/// <summary>Hands one object property to the first component with a matching one-argument
		/// method, field or property.</summary>
		private static void Deliver(GameObject go, string name, string value)
		{
			const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
			foreach (Component c in go.GetComponents<Component>())
			{
				if (c == null) continue;
				Type t = c.GetType();
				foreach (MethodInfo m in t.GetMethods(flags))
				{
					if (m.Name != name || m.GetParameters().Length != 1) continue;
					m.Invoke(c, new[] { Convert(value, m.GetParameters()[0].ParameterType) });
					return;
				}
				FieldInfo f = t.GetField(name, flags);
				if (f != null) { f.SetValue(c, Convert(value, f.FieldType)); return; }
				PropertyInfo p = t.GetProperty(name, flags);
				if (p != null && p.CanWrite) { p.SetValue(c, Convert(value, p.PropertyType)); return; }
			}
		}

		private static object Convert(string value, Type type)
		{
			if (type == typeof(string) || type == typeof(object)) return value;
			if (type.IsEnum) return Enum.Parse(type, value, true);
			return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}
	}
}
