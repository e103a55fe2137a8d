/*
 * Keeps one shared record of a level's alien devices. Each device registers through Init, which
 * gives it an ID, writes its order label and hides its sprites. Neighbours are found by
 * alienDeviceOrder, not by list position, and finding one also moves ACTIVE or INACTIVE to the
 * matching REVEALED state. Completed devices sit in a second list, read as a completion sequence
 * for the order and count checks. Reset clears counters and lists, while the bulk methods force
 * every registered device into one state.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;

public class AlienDeviceManager{
	
	/// <summary>
	/// Created on the first Instance() call; the constructor is public, so other instances can
	/// still be made.
	/// </summary>
	private static AlienDeviceManager _instance = null;
	private AlienDeviceStateMachine _alienDeviceSM;
	public int deviceTotalCount=0;
	/// <summary>
	/// Next ID handed out by Init; Reset sets it back to zero.
	/// </summary>
	private int alienDeviceIndex;
	
	public List<GameObject> _alienDeviceList;
	public bool isAlienDevicePopupEnabled=false;
	public List<GameObject> completedAlienDeviceList;
	public GameObject currentInteractable;
	public static int MAX_ALIENDEVICE_COUNT = 4;
	
	public AlienDeviceManager(){}
	
	public static AlienDeviceManager Instance(){
		if(_instance == null){
			_instance = new AlienDeviceManager();
		}
		return _instance;
	}
	/// <summary>
	/// A list that is null stays null here; only an existing list is swapped for a fresh empty one.
	/// </summary>
	public void Reset(){
		isAlienDevicePopupEnabled=false;
		alienDeviceIndex= 0;
		deviceTotalCount = 0;
		if(this._alienDeviceList!=null){
			this._alienDeviceList.Clear();
			this._alienDeviceList=null;
			this._alienDeviceList = new List<GameObject> ();
		}
		if(completedAlienDeviceList!=null){
			completedAlienDeviceList.Clear();
			completedAlienDeviceList=null;
			completedAlienDeviceList = new List<GameObject> ();
		}
	}
	
	/// <summary>
	/// Expects the child path orderNumber/Canvas/orderText with a Text component. IDs follow call
	/// order from zero, e.g. the third call after Reset gives ID 2 and deviceTotalCount 3.
	/// </summary>
	public void Init(AlienDeviceStateMachine _alienDeviceSM){
		
		if (this._alienDeviceList == null)
			this._alienDeviceList = new List<GameObject> ();

		_alienDeviceSM.ID = alienDeviceIndex;
		_alienDeviceSM.transform.Find ("orderNumber/Canvas/orderText").GetComponent<Text> ().text = _alienDeviceSM.alienDeviceOrder.ToString ();
		
		// GetComponentsInChildren also returns the device's own renderers, so the whole device is
		// hidden.
		SpriteRenderer[] sps = _alienDeviceSM.transform.GetComponentsInChildren<SpriteRenderer> ();
		foreach (SpriteRenderer sp in sps) {
			sp.enabled=false;
		}
		_alienDeviceSM.EnableAlienDevicePopUp (false);
		this._alienDeviceList.Add(_alienDeviceSM.gameObject);

		this.alienDeviceIndex++;
		deviceTotalCount++;
	}
	public GameObject nextDeviceToReveal(AlienDeviceStateMachine currentAlienDevice){

		// Orders are taken to run 1 to Count, so with 4 devices order 4 has no next device. A gap
		// in the orders also ends in null after the loop.
		if (currentAlienDevice.alienDeviceOrder == this._alienDeviceList.Count)
			return null;
		
		for (int i=0;i<this._alienDeviceList.Count;i++){
			AlienDeviceStateMachine alienDeviceSM = this._alienDeviceList[i].GetComponent<AlienDeviceStateMachine>();
			if(currentAlienDevice.alienDeviceOrder+1 ==alienDeviceSM.alienDeviceOrder){

				// Devices in any other state are returned unchanged.
				if(alienDeviceSM.alienDeviceState == AlienDeviceStateMachine.DEVICE_STATE.ACTIVE){
					alienDeviceSM.alienDeviceState = AlienDeviceStateMachine.DEVICE_STATE.ACTIVE_REVEALED;
				}else if(alienDeviceSM.alienDeviceState == AlienDeviceStateMachine.DEVICE_STATE.INACTIVE){
					alienDeviceSM.alienDeviceState = AlienDeviceStateMachine.DEVICE_STATE.INACTIVE_REVEALED;
				}
				return alienDeviceSM.gameObject;
			}
		}
		return null;
	}
	public GameObject GetPreviousDevice(AlienDeviceStateMachine currentAlienDevice){

		// Order 1 is the first device, so it has no predecessor.
		if (currentAlienDevice.alienDeviceOrder == 1)
			return null;
		for (int i=0;i<this._alienDeviceList.Count;i++){
			AlienDeviceStateMachine alienDeviceSM = this._alienDeviceList[i].GetComponent<AlienDeviceStateMachine>();
			
			if(currentAlienDevice.alienDeviceOrder-1 == alienDeviceSM.alienDeviceOrder){
				
				if(alienDeviceSM.alienDeviceState == AlienDeviceStateMachine.DEVICE_STATE.ACTIVE){
					alienDeviceSM.alienDeviceState = AlienDeviceStateMachine.DEVICE_STATE.ACTIVE_REVEALED;
				}else if(alienDeviceSM.alienDeviceState == AlienDeviceStateMachine.DEVICE_STATE.INACTIVE){
					alienDeviceSM.alienDeviceState = AlienDeviceStateMachine.DEVICE_STATE.INACTIVE_REVEALED;
				}
				
				return alienDeviceSM.gameObject;

			}
		}
		return null;
	}
	
	public void resetLastActivatedDevice(){

		// Only the most recent completion is undone, and that device goes back to INACTIVE with
		// both flags cleared.
		if(completedAlienDeviceList!=null && completedAlienDeviceList.Count>0){
			AlienDeviceStateMachine alienDevice=completedAlienDeviceList[completedAlienDeviceList.Count-1].GetComponent<AlienDeviceStateMachine>();
			alienDevice.alienDeviceState = AlienDeviceStateMachine.DEVICE_STATE.INACTIVE;
			alienDevice.isScienceDone=false;
			alienDevice.isEngineeringDone=false;
			alienDevice.anim.Play("Inactive_anim");
			completedAlienDeviceList.RemoveAt(completedAlienDeviceList.Count-1);
		}
	}
	public void completeAllAlienDevices(){
		for (int i=0;i<this._alienDeviceList.Count;i++){
			AlienDeviceStateMachine alienDeviceSM = this._alienDeviceList[i].GetComponent<AlienDeviceStateMachine>();
			// Unlike resetAllAlienDevices, no animation is played and the state machine is not
			// changed.
			alienDeviceSM.alienDeviceState = AlienDeviceStateMachine.DEVICE_STATE.ACTIVE_REVEALED;
		
			alienDeviceSM.isScienceDone=true;
			alienDeviceSM.isEngineeringDone=true;
		}
	}

	public void resetAllAlienDevices(){
		for (int i=0;i<this._alienDeviceList.Count;i++){
			AlienDeviceStateMachine alienDeviceSM = this._alienDeviceList[i].GetComponent<AlienDeviceStateMachine>();
			alienDeviceSM.alienDeviceState = AlienDeviceStateMachine.DEVICE_STATE.INACTIVE;
			alienDeviceSM.isScienceDone=false;
			alienDeviceSM.isEngineeringDone=false;
			alienDeviceSM.anim.Play("Inactive_anim");
			// ChangeState runs only when the device is not already idle.
			if(!alienDeviceSM.IsCurrentState<AlienDeviceStateIdle>()){
				alienDeviceSM.ChangeState<AlienDeviceStateIdle>();
			}
		}
		if (completedAlienDeviceList != null) {
			completedAlienDeviceList.Clear ();
		}
	}

	public bool isAllAlienDevicesCompleted(){
		if(this.completedAlienDeviceList ==null || this._alienDeviceList==null)
			return false;
		// Compares counts only, not which devices are in each list.
		if(this.completedAlienDeviceList.Count == this._alienDeviceList.Count)
			return true;
		return false;
	}
	
	public bool isAlienDeviceCompletedInOrder(){
		bool isCompletedInOrder=true;
		// Position i must hold order i+1. For completed orders [1,3], index 1 expects 2, so the
		// result is false. An empty list gives true.
		for(int i=0;i<this.completedAlienDeviceList.Count;i++){
			if (this.completedAlienDeviceList [i].GetComponent<AlienDeviceStateMachine> ().alienDeviceOrder != i + 1) {
				isCompletedInOrder=false;
				break;
			}
		}
		return isCompletedInOrder;
	}

	/// <summary>
	/// Fades the layer-1 tiles around curentTile within range. Tiles already at or below the
	/// transparent alpha are left alone, and each tile needs a SpriteRenderer.
	/// </summary>
	public void revealAlienDeviceTiles(GameObject curentTile,int range){
		List<GameObject> tiles=AMManager.Instance().GetLayer1GameObject(curentTile,range);
		
		for(int i=0;i<tiles.Count;i++){
			Color col =tiles[i].GetComponent<SpriteRenderer>().color;
			if(col.a>Const.COLOR_VALUE_TRANSPARENT){
				col.a=Const.COLOR_VALUE_TRANSPARENT;
				tiles[i].GetComponent<SpriteRenderer>().color=col;
			}
		}
	}
	
	public int GetTotalDevicesCount(){
		int devicesCount=0;
		if(_alienDeviceList!=null && _alienDeviceList.Count>0){
			devicesCount=_alienDeviceList.Count;
		}
		return devicesCount;
	}

	public int GetRemaingingDevicesCount(){
		int remainingDevicesCount=0;
		// With 4 devices and 1 completed, this gives 3. With no registered devices it stays 0
		// whatever is completed.
		if (_alienDeviceList != null && _alienDeviceList.Count > 0) {
			int comleteCount=GetCompletedDevicesCount();
			remainingDevicesCount=_alienDeviceList.Count-comleteCount;
		}
		return remainingDevicesCount;
	}

	public int GetCompletedDevicesCount(){
		int completedCount=0;
		if (completedAlienDeviceList != null && completedAlienDeviceList.Count > 0) {
			completedCount=completedAlienDeviceList.Count;
		}
		return completedCount;
	}
}
