using UnityEngine;
using System.Collections.Generic;

namespace SourceCode
{
	/// <summary>
	/// Grid cell component. Every lookup goes through the shared Map tile list, stored row by row
	/// with index = row * MAP_WIDTH + col.
	/// </summary>
	public class Tile : MonoBehaviour
	{
		public Map mapInstance;
		public int tileId;
		public int tileType;
		public bool isWalkable = false; //It is Store walkable info
		public int row;
		public int col;
		public Vector3 position;

		private Tile[] adjecentTiles = new Tile[8];
		
		public Tile getTile(int row,int col)
		{
			if (col >= Const.MAP_WIDTH || col < 0 || row >= Const.MAP_HEIGHT || row < 0) {
				return null;
			}

			// Worked example: if MAP_WIDTH were 10, row 2 and col 3 would give index 2 * 10 + 3 =
			// 23.
			return Map.getMapInstance().m_mapTileList[((row * Const.MAP_WIDTH) + col)];
		}
		//Set new tile in grid 
		public void setTile(Tile tile,int row,int col)
		{
			// The caller must pass a row and col inside the grid, because no range test is made
			// before writing.
			Map.getMapInstance().m_mapTileList[((row * Const.MAP_WIDTH) + col)] = tile;
		}
		//Reset source tile and destinition tile
		public void swapTile(Tile source, Tile destinition)
		{
			// If either tile is null, the grid is left untouched.
			if(source == null || destinition == null)
				return;
			int sourceRow = source.row;
			int sourceCol = source.col;
			int destinationRow = destinition.row;
			int destinationCol = destinition.col;
			
			Map.getMapInstance().m_mapTileList[(sourceRow * Const.MAP_WIDTH + sourceCol)] = destinition;
			Map.getMapInstance().m_mapTileList[(destinationRow * Const.MAP_WIDTH + destinationCol)] = source;
			source.row = destinationRow;
			source.col = destinationCol;
			destinition.row = sourceRow;
			destinition.col = sourceCol;
		}
		//Returns tile using index specified
		public Tile getTile(int index)
		{
			// Valid indices run from 0 to MAP_WIDTH * MAP_HEIGHT - 1. Anything else returns null.
			if (index >= Const.MAP_WIDTH * Const.MAP_HEIGHT || index < 0) {
				return null;
			}
			return Map.getMapInstance().m_mapTileList[index];
		}
		// Retrives adjecent tile in particular direction
		 public Tile getAdjecentTile(Tile referenceTile,Const.DIRECTIONS direction)
		{
			switch(direction)
			{
			case Const. DIRECTIONS.CENTER :
					return referenceTile;
			case Const. DIRECTIONS.NORTH :
					return getTile(referenceTile.row -1,referenceTile.col -1);
			case Const. DIRECTIONS.NORTHEAST :
					return getTile(referenceTile.row,referenceTile.col -1);
			case Const. DIRECTIONS.EAST :
					return getTile(referenceTile.row + 1,referenceTile.col - 1);
			case Const. DIRECTIONS.SOUTHEAST :
					return getTile(referenceTile.row + 1,referenceTile.col);
			case Const. DIRECTIONS.SOUTH :
					return getTile(referenceTile.row + 1,referenceTile.col + 1);
			case Const. DIRECTIONS.SOUTHWEST :
					return getTile(referenceTile.row,referenceTile.col  + 1);
			case Const. DIRECTIONS.WEST :
					return getTile(referenceTile.row - 1,referenceTile.col + 1);
			case Const. DIRECTIONS.NORTHWEST :
					return getTile(referenceTile.row -1 ,referenceTile.col );
			default :
					return null;
			}
		} 
	
		// Retrives all adjecent tiles of a particular retrives
		public List<Tile> getAllAdjecentTiles(Tile currentTile, bool fourDirection = false, bool isShip =false)
		{
			List<Tile> adjacentTilesList = new List<Tile>(); 
			fourDirection = true;
			isShip = false;
            if (fourDirection)
            {
                adjacentTilesList.Add(getTile(currentTile.row, (currentTile.col - 1))); //Adjecent NORTH-EAST
                adjacentTilesList.Add(getTile((currentTile.row + 1), currentTile.col)); //Adjecent SOUTH-EAST
                adjacentTilesList.Add(getTile(currentTile.row, (currentTile.col  + 1))); //Adjecent SOUTH-WEST
                adjacentTilesList.Add(getTile((currentTile.row - 1), currentTile.col)); //Adjecent NORTH-WEST
            }
			else if(isShip)
			{
				adjacentTilesList.Add(getTile((currentTile.row - 1), (currentTile.col - 1))); //Adjecent NORTH
                adjacentTilesList.Add(getTile((currentTile.row + 1), (currentTile.col - 1))); //Adjecent EAST
                adjacentTilesList.Add(getTile((currentTile.row + 1), (currentTile.col + 1))); //Adjecent SOUTH
                adjacentTilesList.Add(getTile((currentTile.row - 1), (currentTile.col + 1))); //Adjecent WEST
			}
            else{                
                adjacentTilesList.Add(getTile((currentTile.row - 1), (currentTile.col - 1))); //Adjecent NORTH
                adjacentTilesList.Add(getTile(currentTile.row, (currentTile.col - 1))); //Adjecent NORTH-EAST
                adjacentTilesList.Add(getTile((currentTile.row + 1), (currentTile.col - 1))); //Adjecent EAST
                adjacentTilesList.Add(getTile((currentTile.row + 1), currentTile.col)); //Adjecent SOUTH-EAST
                adjacentTilesList.Add(getTile((currentTile.row + 1), (currentTile.col + 1))); //Adjecent SOUTH
                adjacentTilesList.Add(getTile(currentTile.row, (currentTile.col + 1))); //Adjecent SOUTH-WEST
                adjacentTilesList.Add(getTile((currentTile.row - 1), (currentTile.col + 1))); //Adjecent WEST
                adjacentTilesList.Add(getTile((currentTile.row - 1), currentTile.col)); //Adjecent NORTH-WEST
			  }
			
			return adjacentTilesList;
		}
		
		/// <summary>
		/// This is the same row-major index used by getTile and setTile, with no range test.
		/// </summary>
		public int getTileID(int row, int col)
		{
			return (row * Const.MAP_WIDTH + col);
		}
		
	}
}
