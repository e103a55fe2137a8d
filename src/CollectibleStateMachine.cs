/*
 * Holds a collectible's grid position, codes, tile and flags, and registers an idle and a move
 * state with idle as the starting state. It can also build a pop-up action object under a given
 * parent, keep it in collectiblePopUp and return it hidden.
 */
using UnityEngine;
using Framework.StateMachine;

public class CollectibleStateMachine : MachineBehaviour {

	public int index;
	public bool isCollected;
	public bool bIsRevealedFOW;
	public int row;
	public int col;

	public string categoryCode;
	public string code;
	public string type = string.Empty;
	public GameObject collectiblePopUp;
	public GameObject currentTile;

	public override void AddStates(){	
		this.AddState<CollectibleStateIdle>();
		this.AddState<CollectibleStateMove>();
		this.SetInitialState<CollectibleStateIdle>();
		// Setting up the states also resets both flags, so the machine starts uncollected and
		// unrevealed.
		isCollected = false;
		bIsRevealedFOW = false;
	}
	
	public GameObject addPopupActionButton(GameObject obj){
		GameObject popupAction;
		popupAction = (GameObject)Instantiate (ResourceDatabase.Instance().GetPrefab("popupAction"));
		popupAction.name = "popupAction";
		popupAction.tag = "cloak";
		popupAction.transform.SetParent (obj.transform);
		// The pop-up sits 1.1 units above the parent's origin at local z 1, at 80% scale.
		popupAction.transform.localPosition = new Vector3(0.0f,1.1f,1);
		popupAction.transform.localScale = Vector3.one * 0.8f;

		collectiblePopUp = popupAction;
		popupAction.SetActive (false);
		return popupAction;
	}

	private void Start () {
		base.Start ();
		
	}
}
