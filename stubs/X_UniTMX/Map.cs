// Stands in for X-UniTMX's map model (namespace X_UniTMX): Map (the TiledMap of a TiledMapComponent),
// its tile layers, object layers, tilesets, tiles and objects, read from a Tiled .tmx (XML) text with
// System.Xml. Tile layer data may be XML <tile> elements, CSV, or base64 (plain, gzip or zlib).
// External tilesets (source="x.tsx") are read when the map was loaded from a file; otherwise only
// their firstgid is known. Image layers (<imagelayer>) are read as ImageLayer (name, properties and
// the image's source); the ship maps of the ship view use them for their background and foreground.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Xml;

namespace X_UniTMX
{
	/// <summary>
	/// Map.Parse loads the text into an XmlDocument and takes the size, the tile size and the
	/// orientation from the root element. A missing or unknown orientation becomes Orthogonal. It
	/// then walks the root's child elements in document order, adding each tileset and layer as it
	/// meets it. A tile layer turns its gids into Tile objects while it is being read, through
	/// GetTile, so it can only use the tilesets listed above it. GetTile gives the tileset with the
	/// greatest FirstGid not above the gid, and creates and caches a bare Tile when that tileset
	/// has no &lt;tile&gt; entry for the id. Every gid is masked with 0x0FFFFFFF. Int and Float
	/// fall back to their default when an attribute is missing or is not a number.
	/// </summary>
	public enum MapOrientation { Orthogonal, Isometric, Staggered, Hexagonal }

	public class Map
	{
		public string Name;
		public int Width;
		public int Height;
		public int TileWidth;
		public int TileHeight;
		public MapOrientation Orientation;
		public Dictionary<string, string> Properties = new Dictionary<string, string>();
		public List<TileSet> TileSets = new List<TileSet>();
		public List<Layer> Layers = new List<Layer>();

		public IEnumerable<TileLayer> TileLayers { get { foreach (Layer l in Layers) if (l is TileLayer) yield return (TileLayer)l; } }
		public IEnumerable<MapObjectLayer> ObjectLayers { get { foreach (Layer l in Layers) if (l is MapObjectLayer) yield return (MapObjectLayer)l; } }

		public Layer GetLayer(string name) { return Layers.Find(l => l.Name == name); }

		/// <summary>The tile for a global id (flip bits ignored), or null for 0 / unknown.</summary>
		public Tile GetTile(int gid)
		{
			gid &= 0x0FFFFFFF;
			if (gid == 0) return null;
			TileSet owner = null;
			foreach (TileSet ts in TileSets)
				if (ts.FirstGid <= gid && (owner == null || ts.FirstGid > owner.FirstGid)) owner = ts;
			if (owner == null) return null;
			int id = gid - owner.FirstGid;
			Tile tile;
			if (!owner.Tiles.TryGetValue(id, out tile))
			{
				tile = new Tile { Id = id, Gid = gid, TileSet = owner };
				owner.Tiles[id] = tile;
			}
			return tile;
		}

		/// <summary>Reads .tmx text. baseDirectory (may be null) is where external tilesets are looked for.</summary>
		public static Map Parse(string tmxText, string name = null, string baseDirectory = null)
		{
			var doc = new XmlDocument();
			doc.LoadXml(tmxText);
			XmlElement root = doc.DocumentElement;
			var map = new Map
			{
				Name = name,
				Width = Int(root, "width"),
				Height = Int(root, "height"),
				TileWidth = Int(root, "tilewidth"),
				TileHeight = Int(root, "tileheight"),
			};
			switch (root.GetAttribute("orientation"))
			{
				case "isometric": map.Orientation = MapOrientation.Isometric; break;
				case "staggered": map.Orientation = MapOrientation.Staggered; break;
				case "hexagonal": map.Orientation = MapOrientation.Hexagonal; break;
				default: map.Orientation = MapOrientation.Orthogonal; break;
			}
			foreach (XmlNode node in root.ChildNodes)
			{
				var e = node as XmlElement;
				if (e == null) continue;
				switch (e.Name)
				{
					case "properties": ReadProperties(e, map.Properties); break;
					case "tileset": map.TileSets.Add(TileSet.Read(e, baseDirectory)); break;
					case "layer": map.Layers.Add(TileLayer.Read(e, map)); break;
					case "objectgroup": map.Layers.Add(MapObjectLayer.Read(e)); break;
					case "imagelayer": map.Layers.Add(ImageLayer.Read(e)); break;
				}
			}
			return map;
		}

		internal static int Int(XmlElement e, string attr, int fallback = 0)
		{
			string v = e.GetAttribute(attr);
			double d;
			return double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : fallback;
		}

		internal static float Float(XmlElement e, string attr, float fallback = 0f)
		{
			string v = e.GetAttribute(attr);
			float f;
			return float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : fallback;
		}

		internal static void ReadProperties(XmlElement owner, Dictionary<string, string> into)
		{
			XmlElement props = owner.Name == "properties" ? owner : owner["properties"];
			if (props == null) return;
			foreach (XmlNode n in props.ChildNodes)
			{
				var p = n as XmlElement;
				if (p == null || p.Name != "property") continue;
				into[p.GetAttribute("name")] = p.HasAttribute("value") ? p.GetAttribute("value") : p.InnerText;
			}
		}
	}

	public class TileSet
	{
		public int FirstGid;
		public string Name;
		public int TileWidth;
		public int TileHeight;
		public Dictionary<int, Tile> Tiles = new Dictionary<int, Tile>();

		internal static TileSet Read(XmlElement e, string baseDirectory)
		{
			var ts = new TileSet { FirstGid = Map.Int(e, "firstgid", 1) };
			XmlElement body = e;
			string source = e.GetAttribute("source");
			if (!string.IsNullOrEmpty(source) && baseDirectory != null && File.Exists(Path.Combine(baseDirectory, source)))
			{
				var doc = new XmlDocument();
				doc.Load(Path.Combine(baseDirectory, source));
				body = doc.DocumentElement;
			}
			ts.Name = body.GetAttribute("name");
			ts.TileWidth = Map.Int(body, "tilewidth");
			ts.TileHeight = Map.Int(body, "tileheight");
			foreach (XmlNode n in body.ChildNodes)
			{
				var t = n as XmlElement;
				if (t == null || t.Name != "tile") continue;
				var tile = new Tile { Id = Map.Int(t, "id"), TileSet = ts };
				tile.Gid = ts.FirstGid + tile.Id;
				Map.ReadProperties(t, tile.Properties);
				XmlElement image = t["image"];
				if (image != null) tile.Image = image.GetAttribute("source");
				ts.Tiles[tile.Id] = tile;
			}
			return ts;
		}
	}

	public class Tile
	{
		public int Id;
		public int Gid;
		public string Image;
		public TileSet TileSet;
		public Dictionary<string, string> Properties = new Dictionary<string, string>();
	}

	public abstract class Layer
	{
		public string Name;
		public bool Visible = true;
		public float Opacity = 1f;
		public Dictionary<string, string> Properties = new Dictionary<string, string>();
		public UnityEngine.GameObject LayerGameObject;

		protected void ReadCommon(XmlElement e)
		{
			Name = e.GetAttribute("name");
			Visible = e.GetAttribute("visible") != "0";
			Opacity = Map.Float(e, "opacity", 1f);
			Map.ReadProperties(e, Properties);
		}
	}

	public class TileLayer : Layer
	{
		public int Width;
		public int Height;
		/// <summary>Global tile ids, row by row (index = y * Width + x); 0 is empty.</summary>
		public int[] Gids;
		/// <summary>The tiles by [x, y]; null where empty.</summary>
		public Tile[,] Tiles;

		internal static TileLayer Read(XmlElement e, Map map)
		{
			var layer = new TileLayer();
			layer.ReadCommon(e);
			layer.Width = Map.Int(e, "width", map.Width);
			layer.Height = Map.Int(e, "height", map.Height);
			layer.Gids = new int[layer.Width * layer.Height];
			XmlElement data = e["data"];
			if (data != null) ReadData(data, layer.Gids);
			layer.Tiles = new Tile[layer.Width, layer.Height];
			for (int i = 0; i < layer.Gids.Length; i++)
				layer.Tiles[i % layer.Width, i / layer.Width] = map.GetTile(layer.Gids[i]);
			return layer;
		}

		private static void ReadData(XmlElement data, int[] gids)
		{
			string encoding = data.GetAttribute("encoding");
			if (encoding == "csv")
			{
				string[] parts = data.InnerText.Split(new[] { ',', '\n', '\r', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < parts.Length && i < gids.Length; i++)
					gids[i] = (int)(uint.Parse(parts[i], CultureInfo.InvariantCulture) & 0x0FFFFFFF);
			}
			else if (encoding == "base64")
			{
				byte[] bytes = Convert.FromBase64String(data.InnerText.Trim());
				string compression = data.GetAttribute("compression");
				if (compression == "gzip" || compression == "zlib")
				{
					using (var input = new MemoryStream(bytes))
					using (Stream z = compression == "gzip" ? (Stream)new GZipStream(input, CompressionMode.Decompress) : new ZLibStream(input, CompressionMode.Decompress))
					using (var output = new MemoryStream())
					{
						z.CopyTo(output);
						bytes = output.ToArray();
					}
				}
				for (int i = 0; i < gids.Length && i * 4 + 3 < bytes.Length; i++)
					gids[i] = (int)(BitConverter.ToUInt32(bytes, i * 4) & 0x0FFFFFFF);
			}
			else
			{
				int i = 0;
				foreach (XmlNode n in data.ChildNodes)
				{
					var t = n as XmlElement;
					if (t == null || t.Name != "tile") continue;
					if (i < gids.Length) gids[i] = Map.Int(t, "gid") & 0x0FFFFFFF;
					i++;
				}
			}
		}
	}

	public class MapObjectLayer : Layer
	{
		public List<MapObject> Objects = new List<MapObject>();

		internal static MapObjectLayer Read(XmlElement e)
		{
			var layer = new MapObjectLayer();
			layer.ReadCommon(e);
			foreach (XmlNode n in e.ChildNodes)
			{
				var o = n as XmlElement;
				if (o == null || o.Name != "object") continue;
				var obj = new MapObject
				{
					Id = Map.Int(o, "id"),
					Name = o.GetAttribute("name"),
					Type = o.HasAttribute("type") ? o.GetAttribute("type") : o.GetAttribute("class"),
					X = Map.Float(o, "x"),
					Y = Map.Float(o, "y"),
					Width = Map.Float(o, "width"),
					Height = Map.Float(o, "height"),
					Gid = Map.Int(o, "gid") & 0x0FFFFFFF,
				};
				Map.ReadProperties(o, obj.Properties);
				layer.Objects.Add(obj);
			}
			return layer;
		}
	}

	public class ImageLayer : Layer
	{
		/// <summary>The image's source as written in the .tmx (e.g. "o116bg0.png").</summary>
		public string Image;

		internal static ImageLayer Read(XmlElement e)
		{
			var layer = new ImageLayer();
			layer.ReadCommon(e);
			XmlElement image = e["image"];
			if (image != null) layer.Image = image.GetAttribute("source");
			return layer;
		}
	}

	public class MapObject
	{
		public int Id;
		public string Name;
		public string Type;
		/// <summary>Position and size in map pixels, as Tiled writes them.</summary>
		public float X, Y, Width, Height;
		public int Gid;
		public Dictionary<string, string> Properties = new Dictionary<string, string>();
	}
}
