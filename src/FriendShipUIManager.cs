 /*
  * Turns single-finger taps on the friend ship view into room actions. Update records where a
  * touch began and ended. If it moved no more than the EventSystem drag threshold, it counts as a
  * tap, and TouchRelatedActions raycasts at that point. Player hits are ignored, and a room hit is
  * passed to RoomActions. RoomActions checks CanTapOnRoom, moves to the room's parent object, and
  * ignores taps while its collectible icons show. For Assigned, Repair, Construction, Training or
  * Upgrade rooms with a running timer, it asks FriendShipView for the "ADVTIME" action.
  */
 using UnityEngine; 
 using UnityEngine.UI;
 using UnityEngine.EventSystems;
 using Framework;

 public class FriendShipUIManager : MonoBehaviour 
 {
     // first and second touch coordinates
     private Vector2 firstPressPos;
     private Vector2 secondPressPos;

  	void Update ()
   	{
		// checks for a single touch that is released near where it began
		if (Input.touches.Length>0 && Input.touchCount == 1)
		{
		    Touch theTouch = Input.GetTouch(0);
           // store first touch's position
           if(theTouch.phase == TouchPhase.Began)
		   {
              firstPressPos = new Vector2(theTouch.position.x, theTouch.position.y);
           }
           // store second touch coordinates and calculate distance between them
           if(theTouch.phase == TouchPhase.Ended)
		   {           
              secondPressPos = new Vector2(theTouch.position.x, theTouch.position.y);
              // calculate distance
            float tapThreshold = EventSystem.current != null ? EventSystem.current.pixelDragThreshold : 0;
            if(Vector2.Distance(firstPressPos, secondPressPos) <= tapThreshold) {
                 TouchRelatedActions();
              }
            }
    		}
		}

    void TouchRelatedActions()
    {
       	//NOTE: if any popups active
       	if (STGameManager.Instance().CanAllowTouch() == false)
       	{
           		return;
       	}
		
       	// mask for the collider
		int layerMask0 = LayerMask.GetMask("Player");
		int layerMask1 = LayerMask.GetMask("Default");
		
       	// A zero direction makes the 2D raycast return the collider under the screen point, turned
       	// into world space through the main camera.
       	RaycastHit2D hitInfo = Physics2D.Raycast(
            			Camera.main.ScreenToWorldPoint(Input.mousePosition), 
             			Vector2.zero,
             			1000,
						layerMask0 | layerMask1
						);	

		// if the player collider hit, the status popup should not be opened
   		if (hitInfo.collider != null && hitInfo.collider.tag == "Player")
   		{
			return;
		}		

		// act on the room that was touched
		if(hitInfo.collider != null && hitInfo.collider.gameObject.GetComponent<FriendRoomStateMachine>() != null)
			{
				RoomActions(hitInfo.collider.gameObject);
			}
    }
	
	public void RoomActions(GameObject roomObject, bool fromRoomShopPanel = false)
	{
			if(!CanTapOnRoom())
				return;
				
			// A tap on any cell of a multi-cell room is routed to its parent room object.
			roomObject = FriendShipView.Instance().getParentRoom(roomObject);

			Transform collectIcon = roomObject.transform.Find("collectibleIcons");

			// While the room's collectible icons are visible, the tap is left for collecting and
			// no room action starts.
			if(collectIcon != null && collectIcon.gameObject.activeInHierarchy){
				return;
			}

			FriendRoomStateMachine roomStateMachine = roomObject.GetComponent<FriendRoomStateMachine>();

			// States not listed here, such as Idle, do nothing, and a finished or missing timer
			// gives no "ADVTIME" action.
			switch(roomStateMachine.roomState)
			{				
				case FriendShipView.FriendRoomState.Assigned:
					if(roomStateMachine._timer != null &&  (roomStateMachine._timer.isTimerCompleted == false))
					{
					FriendShipView.Instance().TakeActionOnFriendShipView("ADVTIME", roomStateMachine);
					}
					break;
				case FriendShipView.FriendRoomState.Repair:
					if(roomStateMachine._timer != null &&  (roomStateMachine._timer.isTimerCompleted == false))
					{
						FriendShipView.Instance().TakeActionOnFriendShipView("ADVTIME", roomStateMachine);
					}
					break;	
				case FriendShipView.FriendRoomState.Construction:
					if(roomStateMachine._timer != null &&  (roomStateMachine._timer.isTimerCompleted == false))
					{
						FriendShipView.Instance().TakeActionOnFriendShipView("ADVTIME", roomStateMachine);
					}
					break;				
				case FriendShipView.FriendRoomState.Training:
					if(roomStateMachine._timer != null &&  (roomStateMachine._timer.isTimerCompleted == false))
					{
						FriendShipView.Instance().TakeActionOnFriendShipView("ADVTIME", roomStateMachine);
					}
					break;
				case FriendShipView.FriendRoomState.Upgrade:
					if(roomStateMachine._timer != null &&  (roomStateMachine._timer.isTimerCompleted == false))
					{
						FriendShipView.Instance().TakeActionOnFriendShipView("ADVTIME", roomStateMachine);
					}
					break;
			}
	}


		#region ProceedingConditions

		/// <summary>
		/// Returns false while any popup exists, a room options panel is open, a tile is being
		/// moved, or a room is being dragged from the store.
		/// </summary>
		public bool CanTapOnRoom()
		{
			
			if (PopUp.IsPopupExists() == true)
				return false;
			if(ShipView.Instance().roomOptionsPanel != null)
				return false;
			if(ShipView.Instance().tileToMove != null)
				return false;
			if(RoomStore.Instance._currentDragableRoom != null)
				return false;
			
			return true;
		}

		#endregion
 }
