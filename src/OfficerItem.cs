/*
 * Fills one officer row with its label, an "x"-prefixed count and an icon looked up by officer
 * code, falling back to a fixed sprite key when the lookup returns null.
 */
using UnityEngine;
using UnityEngine.UI;

public class OfficerItem : MonoBehaviour
{
	public Text title;

	public Text totalCountText;

	public SessionOfficerData _officerdetail;

	public Image icon;

	public void SetData(SessionOfficerData data)
	{
		_officerdetail = data;
		title.text = data.label;
		icon.sprite = ResourceDatabase.Instance().GetSprite(_officerdetail.code);
		totalCountText.text = "x" + data.officerCount;
		if (icon.sprite == null)
		{
			icon.sprite = ResourceDatabase.Instance().GetSprite("o11");
		}
	}
}
