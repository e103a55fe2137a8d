/*
 * Fleet-setup tutorial step that guides buying a second ship, building it on a station platform
 * and finishing or speeding up construction. Enter picks the platform and the ship to buy, locks
 * every other store entry and subscribes to four static TutorialManager events, which Exit removes
 * again. Execute polls each frame. isShipPurchased turns true once SpaceStation reports the
 * purchase. isShipConstructionInProgress then marks the build. When currentShip returns to IDLE,
 * ShipConstructionCompleted saves FINISHSHIP and moves to TutorialFleetShipDetails. The persisted
 * BUYSHIP and SHIPCONSTRUCTING values let Enter resume part-way.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialFleetPurchase : Framework.StateMachine.State
{
    TutorialStateMachine instance;

    GameObject speedUpInstruction;
	GameObject speedUpTextOnly;
	GameObject flagShipBtn;
	GameObject blackBG;
	GameObject shipContentPanel;
    GameObject shipToPurchase;
    GameObject platformAnimationTextGO;

	private Text platformAnimationText;
    Text speedUpText;
	Text speedUpTextTitle;
	Button officerButton;
    Button continueButton;


    string purchaseShipCode;

    bool isShipPurchased;
    bool isShipConstructionInProgress;

    FSShipStateMachine currentShip;

    public override void Enter()
    {
        instance = GetMachine<TutorialStateMachine>();
        base.Enter();

		instance.CancelInvoke();

		STGameManager.Instance().TriggerTutorialEventForKongregate(STGameManager.TUTORIAL_TYPE.FLEET_SETUP.ToString(), this.ToString(), 2, false);

		blackBG = Hud.Instance().gameObject.transform.Find("BlackBG").gameObject;

        // Random.Range with int arguments excludes the upper bound, so the platform is 1, 2 or 3;
        // index 0 is never chosen.
        instance.randomPlatform = Random.Range(1, 4);
        instance.platformToClick = SpaceStation.Instance().allPlatformArray[instance.randomPlatform].gameObject;
        instance.DisablePlatformClick(instance.randomPlatform, true, false, false);
        instance.CreateTutorialSpeechBubble(Hud.Instance().transform);

        instance.TutorialPanel.GetComponent<Image>().raycastTarget = true;

        instance.TutorialPanel.SetActive(false);

        speedUpText = instance.TutorialPanel.transform.Find("PopUpBG/Speech/Title").GetComponent<Text>();
        continueButton = instance.TutorialPanel.transform.Find("PopUpBG/Speech/Continue").GetComponent<Button>();
        officerButton = Hud.Instance().go_SideButtonPanel.officerButtonObject.GetComponent<Button>();

		InitializeInstructionEventDictionary();
        instance._iEventIndex = 1;
        // Entry 1 only moves _iEventIndex to 2, which leaves entry 2, the continue action, for the
        // next advance.
        instance.NextIntroInstruction();

        string ussariprefab = MVController.Instance().getTutorialInfo();
        // The info string is split on ':' into two ship records, and each record on ','; the first
        // field is used as a ship code. The target becomes whichever code is not the current
        // flagship. With 'A,1:B,2' and flagship 'B', SHIP_CODE_o395 becomes 'A'. If neither code
        // matches, the existing value is kept.
        string[] shipCodeAndAge = ussariprefab.Split(':');
        string[] ussariShip = shipCodeAndAge[0].Split(',');
        string[] oauthShip = shipCodeAndAge[1].Split(',');

        if (SessionShipSavedData.Instance().currentFlagShipCode == ussariShip[0].ToString())
        {
            Const.SHIP_CODE_o395 = oauthShip[0].ToString();
        }
        else if (SessionShipSavedData.Instance().currentFlagShipCode == oauthShip[0].ToString())
        {
            Const.SHIP_CODE_o395 = ussariShip[0].ToString();
        }

		// Both lookups expect a content child named exactly by the chosen code, with a BuyButton
		// child.
		shipToPurchase = RoomStore.Instance._shipScrollPanel.transform.Find("Viewport/Content/" + Const.SHIP_CODE_o395 + "/BuyButton").gameObject;
        ShipThumbnail shipThumbnail = RoomStore.Instance._shipScrollPanel.transform.Find("Viewport/Content/"+ Const.SHIP_CODE_o395).gameObject.GetComponent<ShipThumbnail>();

		shipContentPanel = RoomStore.Instance._shipScrollPanel.transform.Find("Viewport/Content").gameObject;
        shipThumbnail.gameObject.transform.SetAsFirstSibling();
		flagShipBtn = Hud.Instance().shipOptionpanel.transform.Find("FlagShipButton").gameObject;
        // When resuming after BUYSHIP, the occupied platform replaces the random choice. With no
        // break, the highest occupied index wins, and randomPlatform, platform and platformToClick
        // all follow it.
        if (MainDriver.Instance()._tutManager.tutorialLastCompletedForFleetSetup == "BUYSHIP")
        {
			Hud.Instance().UpdateNotificationCounter();
            instance.ConstructingShipPlatform();
			isShipPurchased = false;
            for (int i = 1; i < SpaceStation.Instance().allPlatformArray.Length; i++)
            {
                if (SpaceStation.Instance().allPlatformArray[i].isEmpty == false)
                {
                    instance.platform = SpaceStation.Instance().allPlatformArray[i].gameObject;
                    instance.platformToClick = instance.platform;
                    instance.DisablePlatformClick(i, true, false, false);
                    instance.randomPlatform = i;
                }
            }
            speedUpText.text = LocalizationManager.Instance.GetText("FT_PURCHASE1");
			STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.FLEET_TUT_6);
        }

        PointOutFleetShipPlatform();

        continueButton.onClick.RemoveAllListeners();
        continueButton.onClick.AddListener(() =>
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
            instance.CancelInvoke();
            ContinueButtonAction();
        });
		
		instance.EnableDisableUIPanels(false, "o2");
		instance.ShowAllButton(false);
		// Passing false locks the Buy and Info buttons of every ship except SHIP_CODE_o395.
		DisableBuyButton(false);

		TutorialManager.shipPurchace += OnShipPurchace;
		TutorialManager.shipSpeedUp += OnShipSpeedUp;

        // bool.Parse accepts only true or false text, ignoring case and surrounding whitespace.
        isShipConstructionInProgress = (bool.Parse(TutorialSessionSavedData.Instance().GetTutorialData(TutorialManager.TUTORIALKEY.SHIPCONSTRUCTING.ToString()).ToString()));

        if (isShipConstructionInProgress && currentShip == null)
        {
            // Unlike the loops above, this one stops at the first occupied platform, so
            // currentShip is the lowest-index ship.
            for (int i = 1; i < SpaceStation.Instance().allPlatformArray.Length; i++)
            {
                if (SpaceStation.Instance().allPlatformArray[i].isEmpty == false)
                {
                    currentShip = SpaceStation.Instance().allPlatformArray[i].GetComponent<FSShipStateMachine>();
                    break;
                }
            }
        }

		TutorialManager.enabledShipOption += OnShipOptionEnabled;
		TutorialManager.officerAssigned += OnOfficerAssigned;
    }

	public override void Execute()
	{
		if (!isShipPurchased)
        {
            // currentShip is passed by ref, so this call can set the ship that the completion
            // check below watches.
            if (SpaceStation.Instance().IsUsswellsPurchased(ref currentShip))
			{
				instance.TutorialPanel.SetActive(true);
				speedUpText.text = LocalizationManager.Instance.GetText("FT_PURCHASE2");
				instance.Invoke("NextIntroInstruction", 5f);
				instance.tutorialSessionData.SaveTutorialData(TutorialManager.TUTORIALKEY.BUYSHIP.ToString(), true);
				isShipPurchased = true;
				STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.FLEET_TUT_6);
			}
		}

        //After ship purchased
        if (!isShipConstructionInProgress && isShipPurchased)
        {
            // This block can run in the same frame the purchase is detected, because the block
            // above sets isShipPurchased first.
            if (SpaceStation.Instance().IsUsswellsPurchased(ref currentShip))
            {
                isShipConstructionInProgress = true;
                PointOutFleetShipPlatform();

                // Persisting true lets a later Enter start in the construction phase and find
                // currentShip on the station.
                TutorialSessionSavedData.Instance().SaveTutorialTimerProgressData(TutorialManager.TUTORIALKEY.SHIPCONSTRUCTING.ToString(), true);
            }
        }

        //When ship construction completed
        if (isShipConstructionInProgress == true && currentShip != null)
        {
            // The flag is cleared before the call, so completion runs once per build.
            if (currentShip.fs_ShipState == Const.FLEETSETUPSHIP_STATE.IDLE)
            {
                isShipConstructionInProgress = false;
                ShipConstructionCompleted();
            }
        }
    }

	public override void Exit()
	{
		base.Exit();
		blackBG.SetActive(false);
		// Passing true restores the store: Buy stays off for ships already purchased, and Info is
		// turned back on for every ship.
		DisableBuyButton(true);
		TutorialManager.shipPurchace -= OnShipPurchace;
		TutorialManager.shipSpeedUp -= OnShipSpeedUp;
		TutorialManager.enabledShipOption -= OnShipOptionEnabled;
		TutorialManager.officerAssigned -= OnOfficerAssigned;

		instance.TutorialPanel.SetActive(false);
        instance.DestroyElement(speedUpTextOnly);
        instance.DestroyElement(instance.TutorialHandTapGesture);
	}

	void DisableBuyButton(bool enable)
	{
		// The parameter is the interactable value to apply. Both branches need BuyButton and
		// InfoButton children under every entry in the content panel.
		int childCount = shipContentPanel.transform.childCount;
		if (!enable)
		{
			for (int i = 0; i < childCount; i++)
			{
				Transform child = shipContentPanel.transform.GetChild(i);
				if (child.name != Const.SHIP_CODE_o395)
				{
					child.Find("BuyButton").GetComponent<Button>().interactable = enable;
					child.Find("InfoButton").GetComponent<Button>().interactable = enable;
				}
			}
		}
		else
		{
			for (int i = 0; i < childCount; i++)
			{
				Transform child = shipContentPanel.transform.GetChild(i);
				// This local shadows the field of the same name and is only read for the current
				// child.
				bool isShipPurchased = SessionShipSavedData.Instance().IsShipPurchased(child.name);
				child.Find("BuyButton").GetComponent<Button>().interactable = !isShipPurchased;
				child.Find("InfoButton").GetComponent<Button>().interactable = enable;
			}
		}
	}

	void ShipConstructionCompleted()
	{
		// Reached from Execute when the ship goes idle or from the speed-up event.
		// SHIPCONSTRUCTING is cleared and FINISHSHIP saved before the change to
		// TutorialFleetShipDetails.
		TutorialSessionSavedData.Instance().SaveTutorialTimerProgressData(TutorialManager.TUTORIALKEY.SHIPCONSTRUCTING.ToString(), false);
		SpaceStation.Instance().ResetFleetStation();
		MainDriver.Instance()._tutManager.isSpeedUpShipDone = false;
		blackBG.SetActive(false);

		instance.tutorialSessionData.SaveTutorialData(TutorialManager.TUTORIALKEY.FINISHSHIP.ToString(), true);
		instance.ChangeState<TutorialFleetShipDetails>();
	}

	void ContinueButtonAction()
	{
        instance.ConstructingShipPlatform();
		instance.platformToClick = instance.platform;
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
		instance.TutorialPanel.SetActive(false);
    }

	void PointOutFleetShipPlatform()
	{
		instance.TutorialHandTapGesture.transform.SetParent(instance.platformToClick.transform, false);
		instance.TutorialHandTapGesture.SetActive(true);
	}

	void PointOutSpeedUpButton()
	{
		instance.TutorialHandTapGesture.transform.SetParent(flagShipBtn.transform, false);
		instance.TutorialHandTapGesture.transform.localRotation = new Quaternion(0, 90f, 0, 0);
		instance.TutorialHandTapGesture.GetComponent<RectTransform>().anchoredPosition = new Vector3(-130f, 100f, 0); ;
		instance.TutorialHandTapGesture.SetActive(true);
        // The officer button is left non-interactable while the hand points at the flag ship
        // button, and nothing in this state turns it back on.
        officerButton.interactable = false;
	}

	void PointOutBuyButton()
	{
		// The buy button's thumbnail is moved to first child again before the hand is parented to
		// the button at a fixed offset of (112, -49).
		shipToPurchase.transform.parent.SetAsFirstSibling();
		instance.TutorialHandTapGesture.transform.SetParent(shipToPurchase.transform, false);
		instance.TutorialHandTapGesture.transform.GetComponent<RectTransform>().localPosition = new Vector3(112f, -49f, 0);
		instance.TutorialHandTapGesture.SetActive(true);
	}

	void InitializeInstructionEventDictionary()
	{
		instance.instructionEventDict = new Dictionary<int, System.Action<int>>();

		instance.instructionEventDict.Add(1, (i) =>
		{
			instance._iEventIndex++;
		});

		instance.instructionEventDict.Add(2, (i) =>
		{
            instance.CancelInvoke();
			ContinueButtonAction();
		});
	}

	void OnShipOptionEnabled(int i)
	{
		PointOutSpeedUpButton();
	}

	void OnOfficerAssigned(int i)
	{
	}

	void OnShipSpeedUp(int obj)
	{
		blackBG.SetActive(true);
		ShipConstructionCompleted();
	}

	void OnShipPurchace(int obj)
	{
		PointOutBuyButton();
	}
}
