/*
 * Empty class whose only member is a constructor that does nothing.
 */
using System.Xml.Serialization;
using UnityEngine;


public class SessionRoomInventoryData
{
	public SessionRoomInventoryData ()
	{
	}
}
