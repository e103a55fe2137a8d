/*
 * Runs the fleet space-station screen, where each platform button holds a PVPShipPlatform that can
 * show a ship. Start builds sprite lookups by name, pairs platforms with buttons and, half a
 * second later, places the saved fleet ships. Clicking a platform selects it, opens the store or
 * ship options and zooms the camera in through a single focus coroutine. Clicking it again, or
 * ResetFleetStation, zooms back out. While a zoom runs, clicks are ignored and no button takes
 * raycasts. When it ends, only the focused button takes clicks, or every button after a reset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class SpaceStation : MonoBehaviour 
{
	/// <summary>
	/// Filled by Instance() on first use and reused after that.
	/// </summary>
	private static SpaceStation instance;

	public Button[] allPlatformButtonArray;
	public PVPShipPlatform[] allPlatformArray;
	[HideInInspector]
	public FSShipStateMachine currentShipStateMachine;
	
	Sprite[] shipSprites;
	Sprite[] officerSprites;
	/// <summary>
	/// Keyed by sprite name. Ships are looked up as code plus "_0" when placed and code plus "_1"
	/// after a flagship swap.
	/// </summary>
	public Dictionary<string, Sprite> shipImages;
	public Dictionary<string, Sprite> officerImage;
	
	public Camera _camera;
	Transform _cameraTransform;
	Vector3 cameraInitialPosition;
	Vector3 cameraTargetPosition;
	float cameraTargetOrthoSize;

	/// <summary>
	/// -1 means no platform is selected; the enabling branch of EnableRequiredPlatformClick sets it
	/// back to -1.
	/// </summary>
	public int selectedPlatformIndex = -1;

	public bool isHighlighted = false;
	
	[HideInInspector]
	public bool isFocusingOnPlatform = false;
	
	PingPongObjectPosition mainCameraPPOP;

	/// <summary>
	/// Colour 0 marks a selected platform, colour 1 an unselected one, and colour 2 is given to
	/// button 0 at start.
	/// </summary>
	public Color[] platformSelectionColorArray;
	
	public static SpaceStation Instance()
	{
		if(instance == null)
		{
			instance = FindObjectOfType<SpaceStation>().GetComponent<SpaceStation>();
		}
		return instance;
	}

	#region Unity Callback
	void Start()
	{
		_cameraTransform = _camera.transform;
		mainCameraPPOP = _camera.GetComponent<PingPongObjectPosition>();	
		// Dictionary.Add throws on a repeated key, so sprite names must be unique within each
		// array.
		shipSprites = ResourceDatabase.Instance().GetSpriteArray("PvPShips");
		shipImages = new Dictionary<string, Sprite>();
		for(int i = 0; i < shipSprites.Length; i++)
		{
			shipImages.Add (shipSprites[i].name, shipSprites[i]);
		}

		officerSprites = MainDriver.Instance().GetAllOfficerPortraitSpriteArray();
		officerImage = new Dictionary<string, Sprite>();
		for(int i = 0; i < officerSprites.Length; i++)
		{
			officerImage.Add (officerSprites[i].name, officerSprites[i]);
		}
		// The reset zoom returns the camera to this position.
		cameraInitialPosition = _camera.transform.position;

		InitAllPlatforms();
		StartCoroutine(InitShipsOnStation());
	}

	#endregion

	public void HighlightSpaceStations()
	{
		StartCoroutine(waitForOneSec ());
	}

	/// <summary>
	/// Turns Platform1 to Platform4 under PlatformHolder green one at a time, 0.4 s apart (about
	/// 1.6 s in all), then sets isHighlighted.
	/// </summary>
	IEnumerator waitForOneSec()
	{
		TutorialStateMachine tsm = MainDriver.Instance ()._tutManager._tutorialGO.GetComponent<TutorialStateMachine>();

		for(int i=1; i<5; i++) 
		{
			this.gameObject.transform.Find ("PlatformHolder/Platform" + i).GetComponent<Image>().color = Color.green;
			yield return new WaitForSeconds (0.4f);
		}
		isHighlighted = true;
		yield return new WaitForSeconds(0.1f);
	}
	#region StationManipulation
	/// <summary>
	/// Builds allPlatformArray parallel to the buttons: entry i is the FleetSetUpShip child of
	/// button i and is given index i.
	/// </summary>
	void InitAllPlatforms()
	{
		allPlatformArray = new PVPShipPlatform[allPlatformButtonArray.Length];
		for(int i = 0; i < allPlatformButtonArray.Length; i++)
		{
			allPlatformArray[i] = allPlatformButtonArray[i].transform.Find("FleetSetUpShip").GetComponent<PVPShipPlatform>();
			allPlatformArray[i].index = i;
			
			if(i == 0)
			{
				allPlatformButtonArray[i].GetComponent<Image>().color = platformSelectionColorArray[2];
			}
		}
	}	
	
	/// <summary>
	/// Waits half a second, refreshes fleet data, then puts each selected ship on its saved
	/// platform. A ship whose saved index is -1 goes on the platform matching its position in the
	/// selection: the third selected ship goes to platform 2. There must be at least as many
	/// platforms as selected ships, and each code needs a "_0" sprite.
	/// </summary>
	IEnumerator InitShipsOnStation()
	{
		yield return new WaitForSeconds(0.5f);
		
		SessionShipSavedData.Instance().UpdateFleetShipData();

		for(int i = 0; i < SessionShipSavedData.Instance().fleetShipsSelected.Count; i++)
		{
			Hashtable ships = SessionShipSavedData.Instance().getAllShipHash();
			
			ShipSessionData temp = SessionShipSavedData.Instance().getShipData(SessionShipSavedData.Instance().fleetShipsSelected[i].ToString());
			
			if(temp.occupiedSpaceStationPlatformIndex == -1)
			{
				allPlatformArray[i].Occupy(shipImages[temp.code + "_0"], temp.code);
			}
			else
			{
				allPlatformArray[temp.occupiedSpaceStationPlatformIndex].Occupy(shipImages[temp.code + "_0"], temp.code);
			}

		}
	}

	/// <summary>
	/// Skips platforms that have no FSShipStateMachine and returns on the first DAMAGED ship.
	/// </summary>
	public bool CheckAnyOfTheShipsNeedsRepair()
	{
		for(int i = 0; i < allPlatformArray.Length; i++)
		{
			if(allPlatformArray[i].GetComponent<FSShipStateMachine>() != null)
			{
				if(allPlatformArray[i].GetComponent<FSShipStateMachine>().fs_ShipState == Const.FLEETSETUPSHIP_STATE.DAMAGED)
				{
					return true;
				}	
			}
		}
		return false;
	}

	#endregion

	/// <summary>
	/// Clicking the selected platform again zooms out and clears its indicator, but only once the
	/// fleet tutorial is completed. Clicking any other platform selects it. An empty platform opens
	/// store tab 2 and fires tutorial events while the tutorial runs; an occupied one records its
	/// ship state machine. Either way the camera zooms in and the store thumbnails refresh their
	/// cost colours.
	/// </summary>
	public void OnClickPlatform(int index)
	{

		if(isFocusingOnPlatform) return ;	//--To Prevent spamming touch.

		if(selectedPlatformIndex == index)
		{
			if(!MainDriver.Instance().IsFleetSetupTutorialCompleted()) return ;
			
			ResetFleetStation();

			SelectIndicator(false , index);
		}
		else
		{
			SelectIndicator(true , index);
			
			selectedPlatformIndex = index;
			if(allPlatformArray[index].isEmpty)
			{
				Hud.Instance().ShowStore(2);
				FocusOnSelectedShip(index);

				if(MainDriver.Instance()._tutManager != null && !MainDriver.Instance().IsFleetSetupTutorialCompleted() && !(bool)TutorialSessionSavedData.Instance().GetTutorialData("BUYSHIP"))
				{
					MainDriver.Instance()._tutManager.FireEvent("SHIPPURCHASE");
				}
				
				if(!MainDriver.Instance().IsFleetSetupTutorialCompleted())
				{
					STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.FLEET_TUT_4);
				}
			}
			else
			{
				currentShipStateMachine = (FSShipStateMachine)allPlatformArray[selectedPlatformIndex].GetComponent<FSShipStateMachine>();
				FocusOnSelectedShip(index);
			}

			for(int i=0;i<ShipStore.Instance().allShipThumbnails.Count;i++)
			{
				ShipThumbnail shipStoreTab = ShipStore.Instance().allShipThumbnails[i];
				shipStoreTab.UpdateCostTextColor();
			}
		}
	}

	/// <summary>
	/// Platforms other than 0 take colour 0 when set and colour 1 when cleared.
	/// </summary>
	void SelectIndicator(bool isSet, int platforIndex)
	{
		Image platform = allPlatformButtonArray[platforIndex].image;
		 
		if(platforIndex != 0) //Not Being Pandora
		{
			if(isSet)
			{
				platform.color = platformSelectionColorArray[0];
				
			}
			else
			{
				platform.color = platformSelectionColorArray[1];
			}
		}
	}
	

	// A new zoom replaces one still running (two resets at once left the older one to clear a
	// later selection when it ended).
	Coroutine focusRoutine;
	/// <summary>
	/// Stopping the older coroutine leaves isFocusingOnPlatform true and the buttons disabled until
	/// the new one finishes and restores them.
	/// </summary>
	public void FocusOnSelectedShip(int index , bool reset = false)
	{
		if(focusRoutine != null) StopCoroutine(focusRoutine);
		focusRoutine = StartCoroutine(Coroutine_FocusOnShip(index, reset));
	}

	/// <summary>
	/// Needs currentShipStateMachine set. Store tab 1 opens only for IDLE, DAMAGED, REPAIR or
	/// UPGRADE, and ship options always show. During the tutorial, CONSTRUCT and IDLE each fire
	/// their own tutorial event.
	/// </summary>
	public void ShowShipOption()
	{
		if(currentShipStateMachine.fs_ShipState == Const.FLEETSETUPSHIP_STATE.IDLE || currentShipStateMachine.fs_ShipState == Const.FLEETSETUPSHIP_STATE.DAMAGED ||
		   currentShipStateMachine.fs_ShipState == Const.FLEETSETUPSHIP_STATE.REPAIR || currentShipStateMachine.fs_ShipState == Const.FLEETSETUPSHIP_STATE.UPGRADE)
		{
			Hud.Instance().ShowStore(1);
		}
		
		Hud.Instance().ShowShipOption(true);
		
		if(!MainDriver.Instance().IsFleetSetupTutorialCompleted())
		{
			if(currentShipStateMachine.fs_ShipState == Const.FLEETSETUPSHIP_STATE.CONSTRUCT)
			{
				STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.FLEET_TUT_7);
			}
			else if(currentShipStateMachine.fs_ShipState == Const.FLEETSETUPSHIP_STATE.IDLE)
			{
				STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.FLEET_TUT_14);
			}
		}
	}
	
	/// <summary>
	/// Zooming in aims at the button's x and y at z -5, shifted by (70, 5), with 15 more in x for
	/// platform 0, at ortho size 200. A button at (100, 40) gives (170, 45, -5). A reset returns to
	/// the start position at size 230.
	/// </summary>
	IEnumerator Coroutine_FocusOnShip(int index, bool reset = false)
	{
		isFocusingOnPlatform = true;
		DisableAllPlatformClick();
		
		if(!reset)	//When not resetting
		{
			// The ping-pong camera motion stays off while zoomed in and comes back only after a
			// reset zoom ends.
			mainCameraPPOP.enabled = false;
			cameraTargetPosition = new Vector3(allPlatformButtonArray[index].transform.position.x, allPlatformButtonArray[index].transform.position.y, -5f);
			cameraTargetPosition += new Vector3(70f, 5f, 0f);
			if(index == 0)	//When moving to flagship
			{
				cameraTargetPosition += new Vector3(15f, 0f, 0f);
				
			}
			cameraTargetOrthoSize = 200f;
		}
		else
		{
			cameraTargetPosition = cameraInitialPosition;
			cameraTargetOrthoSize = 230f;
			
		}
		
		// Each frame covers a Time.deltaTime * 10 share of the remaining distance (the size uses *
		// 20), and the loop stops within 0.2 units. Lerp clamps the factor, so at deltaTime of 0.1
		// or more the move lands in one step.
		while(Vector3.Distance(_camera.transform.position, cameraTargetPosition) > 0.2f)
		{
			_camera.orthographicSize = Mathf.Lerp(_camera.orthographicSize, cameraTargetOrthoSize, Time.deltaTime * 20f);
			_cameraTransform.position = Vector3.Lerp(_camera.transform.position, cameraTargetPosition, Time.deltaTime * 10f);
			yield return null;
		}
		
		isFocusingOnPlatform = false;
		
		// After a reset every button takes clicks and the selection clears; after a zoom-in only
		// the focused button does, and ship options open if the platform holds a ship.
		if(reset)
		{
			EnableRequiredPlatformClick(true, index);
			mainCameraPPOP.enabled = true;
		}
		else
		{
			EnableRequiredPlatformClick(false, index);
			mainCameraPPOP.enabled = false;	// we need this force stop for every update
			if(!allPlatformArray[index].isEmpty) //If platform is not empty show ship option.
			{
				ShowShipOption();
			}
		}
	}
	

	void EnableRequiredPlatformClick(bool shouldEnable, int index)
	{
		if(!shouldEnable)
		{
			for(int i = 0; i < allPlatformButtonArray.Length; i++)
			{
				if(i == index)
				{
					allPlatformButtonArray[i].GetComponent<Image>().raycastTarget = true;
				}
				else
				{

					allPlatformButtonArray[i].GetComponent<Image>().raycastTarget = false;
				}
			}
		}
		else
		{
			for(int i = 0; i < allPlatformButtonArray.Length; i++)
			{

					allPlatformButtonArray[i].GetComponent<Image>().raycastTarget = true;
			}

			selectedPlatformIndex = -1;		
	
		}
	}
	
	void DisableAllPlatformClick()
	{
		for(int i = 0; i < allPlatformButtonArray.Length; i++)
		{
			allPlatformButtonArray[i].GetComponent<Image>().raycastTarget = false;
		}
	}
	
	/// <summary>
	/// Does nothing when no platform is selected. Otherwise it closes the store and ship options,
	/// zooms out (a reset ignores the index passed) and whitens every button but button 0.
	/// </summary>
	public void ResetFleetStation()
	{
		if(selectedPlatformIndex == -1)
		{
			return ;
		}

		Hud.Instance().DisableStore();
		 
		FocusOnSelectedShip(0 , true);
		Hud.Instance().ShowShipOption(false);
		
		for(int i = 1; i < allPlatformButtonArray.Length; i++)
		{
			allPlatformButtonArray[i].image.color = Color.white;
		}
	}

	
	#region ShipManipulation
	/// <summary>
	/// True as soon as any platform is empty.
	/// </summary>
	public bool IsEmptyPlatformAvailable()
	{
		bool canPerformOperation = false;
		for(int i = 0; i < allPlatformArray.Length; i++)
		{
			if(allPlatformArray[i].isEmpty)
			{
				canPerformOperation = true;
				break;
			}
		}

		return canPerformOperation;
	}
	
	/// <summary>
	/// Uses the selected platform if it is empty, otherwise the first empty one. With none empty no
	/// ship is placed, but the station still resets and the quest and achievement checks still run.
	/// The last Occupy argument is true only for ships not taken from inventory.
	/// </summary>
	public void PlacePurchasedShipOnSelectedPlatform(string shipCode , bool isfromInventory = false)
	{
		int emptyPlatformIndex = -1;
		if(selectedPlatformIndex == -1)//When any platform is not selected
		{
			for(int i = 0; i < allPlatformArray.Length; i++)
			{
				if(allPlatformArray[i].isEmpty)
				{
					emptyPlatformIndex = i;
					break;
				}
			}
			if(emptyPlatformIndex != -1)
			{
				allPlatformArray[emptyPlatformIndex].Occupy(shipImages[shipCode + "_0"], shipCode , !isfromInventory);
			}
		}
		else
		{
			if(allPlatformArray[selectedPlatformIndex].isEmpty)
			{
				allPlatformArray[selectedPlatformIndex].Occupy(shipImages[shipCode + "_0"], shipCode , !isfromInventory);
			}
			else // for flag ship
			{
				for(int i = 0; i < allPlatformArray.Length; i++)
				{
					if(allPlatformArray[i].isEmpty)
					{
						emptyPlatformIndex = i;
						break;
					}
				}
				if(emptyPlatformIndex != -1)
				{
					allPlatformArray[emptyPlatformIndex].Occupy(shipImages[shipCode + "_0"], shipCode , !isfromInventory);
				}
			}
		}

		ResetFleetStation();
		QuestManager.Instance().checkShipPurchase(shipCode);
		AchievementManager.Instance().CheckBuyShipAchievement();
	}
		
	/// <summary>
	/// Scans from platform 1 for the first occupied platform in CONSTRUCT. It fills ship only when
	/// the caller passed null, and returns true either way.
	/// </summary>
	public bool IsUsswellsPurchased(ref FSShipStateMachine ship)
	{
		for(int i = 1; i < allPlatformArray.Length; i++)//for not checking Pandora
		{	
			if(!allPlatformArray[i].isEmpty && allPlatformArray[i].GetComponent<FSShipStateMachine>().fs_ShipState == Const.FLEETSETUPSHIP_STATE.CONSTRUCT)
			{
				if(ship == null)
					ship = allPlatformArray[i].GetComponent<FSShipStateMachine>();
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Finds both ships' platforms by code, swaps their saved indices and persists them, empties
	/// both platforms, then refills them crosswise 0.1 s later with "_1" sprites. With the new
	/// flagship on 3 and the previous one on 0, the new one gets 0 and the previous one gets 3. A
	/// code that is not found keeps index 0.
	/// </summary>
	public void SwapShipPosition(ShipSessionData newFlagShip , ShipSessionData prevFlagShip)
	{
		int newFlagShipCurrentIndex = 0;
		int prevFlagShipCurrentIndex = 0;
		for(int i = 0 ;i <allPlatformArray.Length ; i++)
		{
			if(allPlatformArray[i].shipCode == newFlagShip.code)
			{
				newFlagShipCurrentIndex = i;
			}
			if(allPlatformArray[i].shipCode == prevFlagShip.code)
			{
				prevFlagShipCurrentIndex = i;
			}
		}

		newFlagShip.occupiedSpaceStationPlatformIndex = prevFlagShipCurrentIndex;
		prevFlagShip.occupiedSpaceStationPlatformIndex = newFlagShipCurrentIndex;
		SessionShipSavedData.Instance().UpdateShipData(newFlagShip.code , newFlagShip , true);
		SessionShipSavedData.Instance().UpdateShipData(prevFlagShip.code , prevFlagShip , true);
		allPlatformArray[newFlagShipCurrentIndex].Vacate();
		allPlatformArray[prevFlagShipCurrentIndex].Vacate();

		StartCoroutine(WaitAndOccupyPlatform(prevFlagShipCurrentIndex , newFlagShipCurrentIndex , prevFlagShip.code , newFlagShip.code));
	}

	IEnumerator WaitAndOccupyPlatform(int prevFlagShipCurrentIndex, int newFlagShipCurrentIndex , string prevFlagShipCode , string newFlagShipCode)
	{
		yield return new WaitForSeconds(0.1f);
		allPlatformArray[prevFlagShipCurrentIndex].Occupy(shipImages[newFlagShipCode + "_1"], newFlagShipCode);
		allPlatformArray[newFlagShipCurrentIndex].Occupy(shipImages[prevFlagShipCode + "_1"], prevFlagShipCode);
	}

	/// <summary>
	/// Empties only the first platform holding the code.
	/// </summary>
	public void RemoveShipFromPlatform(string shipCode)
	{
		for(int i = 0; i < allPlatformArray.Length; i++)
		{
			if(allPlatformArray[i].shipCode == shipCode)
			{
				allPlatformArray[i].Vacate();
				break;
			}
		}
	}

	/// <summary>
	/// Runs a reset zoom after one second; the reset branch ignores the index.
	/// </summary>
	public void ResetShipOptionAfterSeconds(int Platformindex)
	{
		StartCoroutine(resetShipOption(Platformindex));
	}

	IEnumerator resetShipOption(int index)
	{
		yield return new WaitForSeconds(1f);
		FocusOnSelectedShip(index ,true);
	}

	#endregion
}
