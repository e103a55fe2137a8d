using System.Collections.Generic;
using Facebook.MiniJSON;

/// <summary>
/// Helpers for Facebook Graph API answers (from the Facebook SDK example): the Graph path of a
/// profile picture and readers of the JSON the Graph API returns. A reader given text that is not
/// the expected JSON returns an empty result.
/// </summary>
public static class Util
{
	/// <summary>
	/// Graph API path of a user's picture of the given size; redirect=false makes the answer JSON
	/// ({"data":{"url":…}}) instead of the image, read with DeserializePictureURLString.
	/// </summary>
	public static string GetPictureURL(string facebookID, int width, int height)
	{
		return "/" + facebookID + "/picture?type=square&width=" + width + "&height=" + height + "&redirect=false";
	}

	/// <summary>
	/// The plain fields of a profile answer (e.g. "/me?fields=id,name"), as text.
	/// </summary>
	public static Dictionary<string, string> DeserializeJSONProfile(string response)
	{
		Dictionary<string, string> profile = new Dictionary<string, string>();
		Dictionary<string, object> responseObject = Json.Deserialize(response) as Dictionary<string, object>;
		if (responseObject == null)
			return profile;
		foreach (KeyValuePair<string, object> field in responseObject)
		{
			if (field.Value == null || field.Value is Dictionary<string, object> || field.Value is List<object>)
				continue;
			profile[field.Key] = field.Value.ToString();
		}
		return profile;
	}

	/// <summary>
	/// The friend entries (dictionaries with "id", "name", "picture" …) of a friends answer:
	/// {"data":[…]}, or {"friends":{"data":[…]}} when asked as a field of /me.
	/// </summary>
	public static List<object> DeserializeJSONFriends(string response)
	{
		Dictionary<string, object> responseObject = Json.Deserialize(response) as Dictionary<string, object>;
		if (responseObject == null)
			return new List<object>();
		object friends;
		if (responseObject.TryGetValue("friends", out friends) && friends is Dictionary<string, object>)
		{
			responseObject = (Dictionary<string, object>)friends;
		}
		object data;
		if (responseObject.TryGetValue("data", out data) && data is List<object>)
		{
			return (List<object>)data;
		}
		return new List<object>();
	}

	/// <summary>
	/// The url of a picture answer {"data":{"url":…}}; empty when there is none.
	/// </summary>
	public static string DeserializePictureURLString(string response)
	{
		Dictionary<string, object> responseObject = Json.Deserialize(response) as Dictionary<string, object>;
		if (responseObject == null)
			return string.Empty;
		return PictureURL(responseObject);
	}

	/// <summary>
	/// The picture url inside one friend entry ("picture":{"data":{"url":…}}); empty when there is
	/// none.
	/// </summary>
	public static string GetInvitableFriendsPictureURL(Dictionary<string, object> friend)
	{
		if (friend == null)
			return string.Empty;
		object picture;
		if (friend.TryGetValue("picture", out picture) && picture is Dictionary<string, object>)
		{
			return PictureURL((Dictionary<string, object>)picture);
		}
		return string.Empty;
	}

	private static string PictureURL(Dictionary<string, object> pictureObject)
	{
		object data;
		if (!pictureObject.TryGetValue("data", out data))
			return string.Empty;
		Dictionary<string, object> dataObject = data as Dictionary<string, object>;
		object url;
		if (dataObject != null && dataObject.TryGetValue("url", out url) && url != null)
			return url.ToString();
		return string.Empty;
	}
}
