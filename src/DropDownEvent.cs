/*
 * On click, hands the scene object named "Blocker" to the settings panel's Settings.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DropDownEvent : MonoBehaviour,IPointerClickHandler {


	public void OnPointerClick(PointerEventData data)
	{
		Hud.Instance ().go_SettingPanel.GetComponent<Settings>().dropDownBlocker = GameObject.Find ("Blocker");
	}
}
