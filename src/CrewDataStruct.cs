using System;
using System.Collections;

/// <summary>
/// Catalogue entry of a crew member (entity group oc13).
/// </summary>
public class CrewDataStruct
{
	public string code;
	public string gender;

	public CrewDataStruct(Hashtable data)
	{
		code = data["code"].ToString();
		gender = data["gender"] != null ? data["gender"].ToString() : string.Empty;
	}
}
