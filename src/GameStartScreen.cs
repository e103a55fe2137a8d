using UnityEngine;
using UnityEngine.UI;
	
public class GameStartScreen : MonoBehaviour {
	// Use this for initialization
	void Start () {
		//Enable Gamestart panel
		transform.Find("GameStartPanel").gameObject.SetActive (true);
	}
	
	/// <summary>
	/// Start combat script.
	/// </summary>
	public void CombatButtonAction() {
		//set Scene to load probe
		MainDriver.Instance().sceneLoading = Const.SCENE.System.ToString();
		// sceneLoading is set before the load so that it names the scene being opened when other
		// code reads it.
		Application.LoadLevel (Const.SCENE.System.ToString ());
	}
	
	/// <summary>
	/// Start ShipView script.
	/// </summary>
	public void ShipViewButtonAction() {
		//enable Shipview panel
		transform.Find ("ShipViewPanel").gameObject.SetActive (true);
		//disable Gamestart panel
		transform.Find ("GameStartPanel").gameObject.SetActive (false);
	}
	
	/// <summary>
	/// ShipView go button action.
	/// </summary>
	public void ShipViewGoButtonAction() {
		// Only records the target scene and shows the HUD; no scene load happens in this method.
		MainDriver.Instance().sceneLoading = Const.SCENE.ShipView.ToString();
		Hud.Instance ().enableCommonHudCanvas (true);
		// 2 is the hint index passed through to MainDriver.
		MainDriver.Instance().setLoadingHint(2);
	}
	
	/// <summary>
	/// ShipView back button action.
	/// </summary>
	public void ShipViewBackButtonAction() {
		//disable Shipview panel
		transform.Find ("ShipViewPanel").gameObject.SetActive (false);
		//enable Gamestart panel
		transform.Find ("GameStartPanel").gameObject.SetActive (true);
	}
}
