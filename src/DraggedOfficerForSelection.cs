/*
 * Holds the sprite and code of a dragged officer; SetProperty fills both and the getters return
 * them as stored.
 */
using UnityEngine;

public class DraggedOfficerForSelection : MonoBehaviour
{
	public SpriteRenderer officerImage;
	string officerCode;
	
	public void SetProperty(Sprite image, string code)
	{
		officerCode = code;
		officerImage.sprite = image;
	}

	public Sprite GetOfficerImage()
	{
		return officerImage.sprite;
	}

	public string GetOfficerCode()
	{
		return officerCode;
	}

}
