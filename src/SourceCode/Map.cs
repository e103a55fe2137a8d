using UnityEngine;
using System.Linq;


namespace SourceCode
{
	/// <summary>
	/// Map contains the list of all the tiles of the current location.
	/// a tiled map should be attached as a child of the tiledMap in the Unity
	/// Each child is a tile and it will have a Tile script attached to it in this class
	/// for future Map operations
	/// there are 2 functions that sets Map as Singleton
	/// </summary>
	public class Map : MonoBehaviour {
		
		private static Map map = null;
		public GameObject tiledMapCombat;//the tiled map from Unity that contains all the tiles.
		public Tile[] m_mapTileList;
		public Tile tile;

		/// <summary>
		/// Returns the map instance
		/// </summary>
		/// <returns>The map instance.</returns>
		public static Map getMapInstance()
		{
			return map;
		}


		/// <summary>
		/// gets the gameobject that was added the script in the Unity and 
		/// assign it to the instance
		/// </summary>
		public void Awake ()
		{
			map = this.gameObject.GetComponent<Map> ();
		}

		/// <summary>
		/// The map settings. This will set the tiled map to map of tiled map in Unity
		/// then it will loop through all the tiles in that tiled map and add Tile script
		/// to that
		/// </summary>
		public void initMap()
		{
			// The tiles are grandchildren of tiledMapCombat: each child of the first child of its
			// first child is one tile.
			GameObject m_tiledMap = tiledMapCombat.transform.GetChild (0).transform.GetChild (0).gameObject;
			int childCount = m_tiledMap.transform.childCount;//getting the total count of the children
			m_mapTileList = new Tile[childCount];

			int size;
			int index;
			string temp= string.Empty;
			string trim = string.Empty;

			for (int i = 0; i < childCount; i ++) //loop through
			{
                int index_i = i;
				//adding Tile script to each tile
				Tile tile = m_tiledMap.transform.GetChild (index_i).gameObject.AddComponent<Tile> ();
				// Every tile starts inactive, so none is shown until other code switches it on.
				m_tiledMap.transform.GetChild (index_i).gameObject.SetActive (false);
				tile.tileId = index_i; //setting the tile id
				m_tiledMap.transform.GetChild (index_i).gameObject.GetComponent<SpriteRenderer> ().sortingLayerName = "Foreground";
				tile.position = m_tiledMap.transform.GetChild (index_i).transform.position; ///setting the position
				temp = m_tiledMap.transform.GetChild (index_i).name;
				size = temp.Length;
				index = temp.IndexOf ('[');
				// Takes the text between '[' and the last character, so the name must end with
				// ']'. For example, "T[3,5]" has length 6 and '[' at index 1, so Substring(2, 3)
				// gives "3,5".
				trim = temp.Substring (index + 1,  size - index - 2);
                
				string[] parts = trim.Split(',');
                tile.row = int.Parse(parts[0].Trim().ToString()); //setting the row
                tile.col = int.Parse(parts[1].Trim().ToString()); //setting the col
				// A tile is walkable unless its sprite is named "49".
				tile.isWalkable = !m_tiledMap.transform.GetChild (index_i).GetComponent<SpriteRenderer>().sprite.name.Equals("49"); 
				// The list is row-major, so row * MAP_WIDTH + col must be below childCount. Two
				// tiles with the same row and column overwrite each other.
				m_mapTileList[tile.row * Const.MAP_WIDTH + tile.col] = tile;
			}
		}

		/// <summary>
		/// Start the initMap function. Since there can only be one
		/// map, need to get that initialized in the start 
		/// </summary>
		void Start()
		{
			// Start runs after every Awake, so getMapInstance already returns this map when the
			// grid is built.
			initMap();
		}

	}
}
