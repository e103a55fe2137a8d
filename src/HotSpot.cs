/*
 * Builds a serializable hotspot by parsing a comma-separated key into x, y, order number and
 * animation name, starting unoccupied on floor 1.
 */
using System;
using UnityEngine;

[Serializable]
public class HotSpot
{
	#region Public Vars
	public Vector3 _prtV3Position;
	public int _iTime;
	#endregion

	#region Variables
	bool _bIsOccupied;
	public int _iOrderNumber;
	public string _strAnimName;
    public int _iFloor;
	#endregion
	
	#region Constructor
	public HotSpot(string key)
	{
		// The key needs at least four fields, or indexing throws; non-numeric fields make Parse
		// throw.
		var splits = key.Split (',');

		_prtV3Position.x = float.Parse (splits [0]);
		_prtV3Position.y = float.Parse (splits [1]);
		_iOrderNumber = int.Parse(splits[2]);
		_strAnimName = splits [3];
        _bIsOccupied = false;
        _iFloor = 1;
		// Falls back to 3 when master values lack HotspotTime.
		_iTime = MainDriver.Instance().masterValues.ContainsKey("HotspotTime")? MVController.Instance().getMasterValueBasedOnKey("HotspotTime"):3;
	}
	#endregion
	
	#region Public Methods
	public bool _isOccupied{
		get{
			return _bIsOccupied;
		}
		set{ 
			_bIsOccupied = value;
		}
	}
	#endregion
}
