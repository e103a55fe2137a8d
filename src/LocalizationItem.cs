using UnityEngine.UI;

/// <summary>
/// A text of LocalizeText and the key of its localized string.
/// </summary>
[System.Serializable]
public class LocalizationItem
{
	public Text textItem;
	public string key;
}
