using System;
using System.Collections.Generic;
using UnityEngine;

public class CollectResources : MonoBehaviour
{
#if UNITY_IPHONE || UNITY_ANDROID
    private bool _bIsTouch = true;
#else
    private bool _bIsTouch = false;
#endif
    private Hud hudInstance = null;
    public bool drag = false;
    private Vector2 firstPressPos;
    private Vector2 secondPressPos;
    private Vector2 currentSwipe;

    //STGestureRecognizer
    private float m_touchStartTime;
    private float minSwipeLength = 40;
    private float maxSwipeDuration = 1;

    private void ShowPopup()
    {
        GetHudInstance().ShowPopUpMsg("PLACE_ROOM_DES", 3, Color.red);
    }

    void UnAssignAllIfStorageFull(RoomStateMachine rsm)
    {
        if (rsm.assignedCharacters.Count > 1)
        {
            for (int i = rsm.assignedCharacters.Count - 1; i > 0; i--)
            {
                SVPlayerStateMachine insCharacter = rsm.assignedCharacters[i];
                insCharacter.associatedRoom.GetComponent<RoomStateMachine>().workingCrewCode = string.Empty;
                insCharacter.ReAssignCharacter(insCharacter._crewRoomParent);
                rsm.assignedCharacters.Remove(insCharacter);
                SessionOfficerSavedData.Instance().UpdateOfficerData(insCharacter);
            }
        }

        SVPlayerStateMachine activeOfficer = rsm.assignedCharacters[0];
        activeOfficer.AssignCharacterToRoom(activeOfficer._crewRoomParent.GetComponent<RoomStateMachine>());
    }

    bool CanCollectResources(RoomStateMachine rms)
    {
        bool b = false;

        if (rms.roomType == ShipView.RoomType.UnlockRewardRoom)
            return true;

        if (rms.roomType == ShipView.RoomType.ProbeRoom)
            return true;

        if (rms.roomType == ShipView.RoomType.CommandGenRoom && GetHudInstance()._CollectibleCommand < GetHudInstance()._commandTotal)
            b = true;

        else if (rms.roomType == ShipView.RoomType.ResearchGenRoom && GetHudInstance()._CollectibleResearch < GetHudInstance()._researchTotal)
            b = true;

        else if (rms.roomType == ShipView.RoomType.PowerGenRoom && GetHudInstance()._CollectiblePower < GetHudInstance()._powerTotal)
            b = true;

        return b;
    }

    bool CanCollectResources(FriendRoomStateMachine rms)
    {
        bool b = false;

        if (rms.roomType == FriendShipView.RoomType.UnlockRewardRoom)
            return true;

        if (rms.roomType == FriendShipView.RoomType.ProbeRoom)
            return true;

        if (rms.roomType == FriendShipView.RoomType.CommandGenRoom && 
            (FriendShip.Instance().CheckRoomAvailableInMapWithType(FriendShipView.RoomType.BinCommandRoom) || GetHudInstance()._CollectibleCommand < GetHudInstance()._commandTotal))
            b = true;

        else if (rms.roomType == FriendShipView.RoomType.ResearchGenRoom && 
            (FriendShip.Instance().CheckRoomAvailableInMapWithType(FriendShipView.RoomType.BinResearchRoom) || GetHudInstance()._CollectibleResearch < GetHudInstance()._researchTotal))
            b = true;

        else if (rms.roomType == FriendShipView.RoomType.PowerGenRoom && 
            (FriendShip.Instance().CheckRoomAvailableInMapWithType(FriendShipView.RoomType.BinPowerRoom) || GetHudInstance()._CollectiblePower < GetHudInstance()._powerTotal))
            b = true;

        return b;

    }

    void CheckForResourcesShipview(GameObject roomObject)
    {
        RoomStateMachine rsm = roomObject.GetComponent<RoomStateMachine>();
        rsm.finishTime = 0;
        rsm.advancedTime = 0;
		
		collect(rsm,roomObject);

        if (rsm._timer != null)
        {
            rsm._timer.Destroy();
            rsm._timer = null;
        }
        if (rsm.assignedCharacters.Count > 0)
		{
		
            rsm.ChangeState<RoomStateCollection>();
		}
        else
        {
            rsm._commandRoomFlag = false;
            rsm._powerRoomFlag = false;
            rsm._researchRoomFlag = false;
            rsm._dilithiumRoomFlag = false;
            rsm._probeRoomFlag = false;

            if (rsm.transform.Find("collectibleIcons") != null)
            {
                Destroy(rsm.transform.Find("collectibleIcons").gameObject);
            }
			
			 
            rsm.ChangeState<RoomStateIdle>();
            SessionRoomSavedData.Instance().SaveRoomData(rsm);
        }
        if (!MainDriver.Instance().IsShipViewTutorialCompleted())
        {
            STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.SHIP_TUT_18);
        }
    }

    void CheckForResourcesFriendShipview(GameObject roomObject)
    {
        FriendRoomStateMachine rsm = roomObject.GetComponent<FriendRoomStateMachine>();
        if (CanCollectResources(rsm) == true)
        {
            rsm.finishTime = 0;
            rsm.advancedTime = 0;
            collect(rsm , roomObject);

            if (rsm._timer != null)
            {
                rsm._timer.Destroy();
                rsm._timer = null;
            }
			
			rsm.ChangeState<FriendRoomStateCollection>();
           
        }
        else
        {
            ShowPopup();
        }      
    }

    void CheckForResourcesShipview(FriendRoomStateMachine rsm)
    {
        if (CanCollectResources(rsm) == true)
        {
            rsm.finishTime = 0;
            rsm.advancedTime = 0;
            collect(rsm , rsm.gameObject);

            if (rsm._timer != null)
            {
                rsm._timer.Destroy();
                rsm._timer = null;
            }
            rsm.ChangeState<FriendRoomStateCollection>();
        }
        else
        {
            ShowPopup();
        }

    }

    void CheckCollectableIcon()
    {
        if (!STGameManager.Instance().CanAllowTouch() || GetHudInstance().go_RoomOptionsPanel.activeInHierarchy)
        {
            return;
        }

        RaycastHit2D[] hits = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 1000f, 1 << LayerMask.NameToLayer("Default"));

        if (hits != null)
        {
            for (int count = 0; count < hits.Length; count++)
            {
                if(hits[count].collider != null)
                {
                    if (hits[count].collider.gameObject.GetComponent<CollectResources>() != null)
                    {
                        if (hits[count].collider.gameObject == this.gameObject && !PopUp.IsPopupExists())
                        {
                            if (MainDriver.Instance().IsInShipView())
                            {
                                GameObject go = hits[count].collider.gameObject.transform.parent.gameObject;

                                RoomStateMachine rsm = ShipView.Instance().getParentRoom(go).GetComponent<RoomStateMachine>();

                                rsm.HideIndicatorOnResourceCollection();
                                if (CanCollectResources(rsm))
                                {
                                    GetHudInstance().MoveResourceIconToHUD(go.GetComponent<RoomStateMachine>().GetRoomType(), hits[count].collider.gameObject.transform.position);
                                    CheckForResourcesShipview(rsm.gameObject);
                                }
                                else
                                {
                                    if (rsm.assignedCharacters.Count > 0)
                                    {
                                        UnAssignAllIfStorageFull(rsm);
                                        SessionRoomSavedData.Instance().SaveRoomData(rsm);
                                    }
                                    ShowPopup();
                                }
                                STGameManager.Instance().DisableRoomPlaceIndicator();
                            }

                            if (MainDriver.Instance().IsInFriendShipView())
                            {
                                GameObject go = hits[count].collider.gameObject.transform.parent.gameObject;

                                FriendRoomStateMachine rsm = FriendShipView.Instance().getParentRoom(go).GetComponent<FriendRoomStateMachine>();

                                if (CanCollectResources(rsm))
                                {
                                    FriendShipView.Instance().TakeActionOnFriendShipView("COLLECT", rsm, hits[count].collider.gameObject);
                                    CheckForResourcesFriendShipview(go);
                                    STGameManager.Instance().DisableRoomPlaceIndicator();
                                }
                                else
                                {
                                    ShowPopup();
                                }
                            }
                        }
                    }
                    else
                    {
                        if (GetHudInstance().bEnablePatchForCollection == true)
                        {
                            if (MainDriver.Instance().IsInShipView())
                            {
                                if (hits[count].collider.gameObject.GetComponent<CollectResources>() == null)
                                {
                                    GameObject go = hits[count].collider.gameObject;
                                    if (go.GetComponent<RoomStateMachine>() != null)
                                    {
                                        RoomStateMachine rsm = ShipView.Instance().getParentRoom(go).GetComponent<RoomStateMachine>();
                                        if (rsm.assignedCharacters != null)
                                        {
                                            if (rsm.assignedCharacters.Count <= 0)
                                            {
                                                if (rsm.GetRoomState() == ShipView.RoomState.Collection)
                                                {
                                                    rsm.roomState = ShipView.RoomState.Idle;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            if (MainDriver.Instance().IsInFriendShipView())
                            {
                                if (hits[count].collider.gameObject.GetComponent<CollectResources>() == null)
                                {
                                    GameObject go = hits[count].collider.gameObject;
                                    if (go.GetComponent<FriendRoomStateMachine>() != null)
                                    {
                                        FriendRoomStateMachine rsm = FriendShipView.Instance().getParentRoom(go).GetComponent<FriendRoomStateMachine>();
                                        if (rsm.assignedCharacters != null)
                                        {
                                            if (rsm.assignedCharacters.Count <= 0)
                                            {
                                                if (rsm.GetRoomState() == FriendShipView.FriendRoomState.Collection)
                                                {
                                                    rsm.roomState = FriendShipView.FriendRoomState.Idle;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }      
    }

    public void collect(RoomStateMachine rsm,GameObject room,bool flag=true)
    {
        RoomStateMachine boostedRoom = null;
        if (rsm.isMultipleRoom == false)
        {
            boostedRoom = rsm;
        }
        else if (rsm.isMultipleRoom == true)
        {
            boostedRoom = ShipView.Instance().getParentRoom(rsm.gameObject).GetComponent<RoomStateMachine>();
        }
        

        //getting Boost percentage for the room 
        if (rsm.GetRoomType() != ShipView.RoomType.ProbeRoom)
        {
            Ship.Instance().getBoostPercentage(boostedRoom);
        }

        Dictionary<string, object> eventParams = new Dictionary<string, object>
        {
            {"Current_level", GetHudInstance()._currentLevel},
            {"Room_name",rsm.description},

        };

        //Resource Generation

        var roomThumbnail = RoomStore.Instance.roomthumbnailDict[rsm.code];
        RoomDataStruct dataStruct = roomThumbnail._roomData;


        if (rsm._timer != null)
        {

            int val = rsm._timer.getRemainingTime();
            int genTimer = dataStruct.roomRecurringIncome.time * 60;
            rsm.HideIndicatorOnResourceCollection();

            if (val < 0)
                val = 0;

            //Completed percentage per level in generator room
            int passedRoomPercentage = Mathf.CeilToInt((1f - (float)val / (float)genTimer) * 100);

            //until the finish time is 0 make sure that the room is ready 
            if (rsm.finishTime == 0)
            {
                passedRoomPercentage = 0;
            }

            int incrementPercent = MVController.Instance().getRoomResourceUpgradeIncrementBasedOnLevel(rsm.upgradeLevelCount);

            Cost subCost = STGameManager.Instance().getCostWithPercentage(dataStruct.roomRecurringIncome, incrementPercent, true);

            string t = string.Empty;

            //Burst Room
            if (rsm.roomType == ShipView.RoomType.UnlockRewardRoom)
            {
                eventParams.Add("Resource_type", ShipView.RoomType.UnlockRewardRoom.ToString());
                int count = Const.DILITHIUM_GENERATION_COUNT;
                if (boostedRoom.percentageDilithium > 0)
                {
                    count += (Const.DILITHIUM_GENERATION_COUNT * boostedRoom.percentageDilithium) / 100;
                }
                GetHudInstance().UpdateResources(0, 0, 0, count, false, true);
                QuestManager.Instance().UpdateResources(0, 0, 0, count, rsm);
                room.GetComponent<RoomStateMachine>()._dilithiumRoomFlag = flag;
                GetHudInstance().UpdateHUDData();
            }

            if (rsm.GetRoomType() == ShipView.RoomType.ProbeRoom)
            {
                eventParams.Add("Resource_type", ShipView.RoomType.ProbeRoom.ToString());
                if (rsm.finishTime == 0)
                {
                    GetHudInstance().UpdateHUDData();
                    QuestManager.Instance().UpdateProbe(1, rsm);
                    t = "<color=#FCD300>+" + rsm.upgradeLevelCount + " Probe</color>";
                }
                room.GetComponent<RoomStateMachine>()._probeRoomFlag = flag;
                GetHudInstance().UpdateHUDData();
            }

            if (rsm.GetRoomType() == ShipView.RoomType.CommandGenRoom)
            {
                eventParams.Add("Resource_type", ShipView.RoomType.CommandGenRoom.ToString());
                int val1 = subCost.command;
                if (GetHudInstance()._CollectibleCommand < GetHudInstance()._commandTotal)
                {
                    if (boostedRoom.percentageCommand > 0)
                    {
                        val1 += (val1 * boostedRoom.percentageCommand) / 100;
                    }

                    //Completed percentage per level in generator room
                    if (passedRoomPercentage > 0)
                    {
                        val1 = ((val1 * passedRoomPercentage) / 100);
                    }

                    //Multiplier Bonus
                    if (Hud.Instance().ProductionMultiplierStatus())
                    {
                        val1 = val1 * Hud.Instance().productionMultiplierIndex;
                    }

                    if(val1 == subCost.command)
                        GetHudInstance().InstantUpdateHUDData(val1, 0, 0, 0); // added when timer finishes for second level
                    else
                        GetHudInstance().InstantUpdateHUDData(val1, 0, 0, 0, true); // added when timer finishes for second level

                    GetHudInstance().SaveTempDataOfResorces(ShipView.RoomType.CommandGenRoom, val1);
                    Ship.Instance().DistributeResourceAmongAllStorageRooms(val1, "Command");
                    QuestManager.Instance().UpdateResources(val1, 0, 0, 0, rsm);
                    AchievementManager.Instance().CheckCollectResource(false, val1, 0, 0, 0);

                }
                else
                {
                    flag = false;
                }
                room.GetComponent<RoomStateMachine>()._commandRoomFlag = flag;

                if (Hud.Instance().ProductionMultiplierStatus())
                {
                    t = "<color=#FCD300>" + (val1 / Hud.Instance().productionMultiplierIndex) + "+" + (val1 / Hud.Instance().productionMultiplierIndex) + "(BONUS) " + LocalizationManager.Instance.GetText("UI_COMMAND") + "</color>";
                }
                else
                {
                    t = "<color=#FCD300>+" + val1 + " " + LocalizationManager.Instance.GetText("UI_COMMAND") + "</color>";
                }
            }

            else if (rsm.GetRoomType() == ShipView.RoomType.ResearchGenRoom)
            {
                eventParams.Add("Resource_type", ShipView.RoomType.ResearchGenRoom.ToString());
                int val2 = subCost.research;
                if (GetHudInstance()._CollectibleResearch < GetHudInstance()._researchTotal)
                {
                    if (boostedRoom.percentageResearch > 0)
                    {
                        val2 += (val2 * boostedRoom.percentageResearch) / 100;
                    }
                    //Completed percentage per level in generator room
                    if (passedRoomPercentage > 0)
                    {
                        val2 = ((val2 * passedRoomPercentage) / 100);
                    }

                    //Multiplier Bonus
                    if (Hud.Instance().ProductionMultiplierStatus())
                    {
                        val2 = val2 * Hud.Instance().productionMultiplierIndex;
                    }

                    if (val2 == subCost.research)
                        GetHudInstance().InstantUpdateHUDData(0, val2, 0, 0); // added when timer finishes for second level
                    else
                        GetHudInstance().InstantUpdateHUDData(0, val2, 0, 0, true); // added when timer finishes for second level
                    GetHudInstance().SaveTempDataOfResorces(ShipView.RoomType.ResearchGenRoom, val2);
                    Ship.Instance().DistributeResourceAmongAllStorageRooms(val2, "Research");
                    QuestManager.Instance().UpdateResources(0, val2, 0, 0, rsm);
                    AchievementManager.Instance().CheckCollectResource(false, 0, val2, 0, 0);
                }
                else
                {
                    flag = false;
                }
                room.GetComponent<RoomStateMachine>()._researchRoomFlag = flag;

                if (Hud.Instance().ProductionMultiplierStatus())
                {
                    t = "<color=#3250D9>" + (val2 / Hud.Instance().productionMultiplierIndex) + "+" + (val2 / Hud.Instance().productionMultiplierIndex) + "(BONUS) " + LocalizationManager.Instance.GetText("UI_RESEARCH") + "</color>";
                }
                else
                {
                    t = "<color=#3250D9>+" + val2 + " " + LocalizationManager.Instance.GetText("UI_RESEARCH") + "</color>";
                }
            }

            else if (rsm.GetRoomType() == ShipView.RoomType.PowerGenRoom)
            {
                eventParams.Add("Resource_type", ShipView.RoomType.PowerGenRoom.ToString());
                int val3 = subCost.power;
                if (GetHudInstance()._CollectiblePower < GetHudInstance()._powerTotal)
                {
                    if (boostedRoom.percentagePower > 0)
                    {
                        val3 += (val3 * boostedRoom.percentagePower) / 100;
                    }

                    //Completed percentage per level in generator room
                    if (passedRoomPercentage > 0)
                    {
                        val3 = ((val3 * passedRoomPercentage) / 100);
                    }

                    //Multiplier Bonus
                    if (Hud.Instance().ProductionMultiplierStatus())
                    {
                        val3 = val3 * Hud.Instance().productionMultiplierIndex;
                    }

                    if (val3 == subCost.power)
                        GetHudInstance().InstantUpdateHUDData(0, 0, val3, 0); // added when timer finishes for second level
                    else
                        GetHudInstance().InstantUpdateHUDData(0, 0, val3, 0, true); // added when timer finishes for second level

                    GetHudInstance().SaveTempDataOfResorces(ShipView.RoomType.PowerGenRoom, val3);
                    Ship.Instance().DistributeResourceAmongAllStorageRooms(val3, "Power");
                    QuestManager.Instance().UpdateResources(0, 0, val3, 0, rsm);
                    AchievementManager.Instance().CheckCollectResource(false, 0, 0, val3, 0);
                }
                else
                {
                    flag = false;
                }
                room.GetComponent<RoomStateMachine>()._powerRoomFlag = flag;

                if (Hud.Instance().ProductionMultiplierStatus())
                {
                    t = "<color=#D71A1D>" + (val3 / Hud.Instance().productionMultiplierIndex) + "+" + (val3 / Hud.Instance().productionMultiplierIndex) + "(BONUS) " + LocalizationManager.Instance.GetText("UI_POWER") + "</color>";
                }
                else
                {
                    t = "<color=#D71A1D>+" + val3 + " " + LocalizationManager.Instance.GetText("UI_POWER") + "</color>";
                }
            }


            if (boostedRoom.boostRoomsListConnected != null)
            {
                boostedRoom.boostRoomsListConnected.Clear();
            }
            if (flag == true)
                rsm.CreateSkillIncreasedText (rsm, t, Color.white, new Vector3(Const.FLOAT_TEXTSCALE, Const.FLOAT_TEXTSCALE, Const.FLOAT_TEXTSCALE));
        }

        STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.COLLECT_RESOURCES, eventParams);


        //to unLockRewards incase they have reached required level
        foreach (string code in RoomStore.Instance.roomthumbnailDict.Keys)
        { 
          RoomThumbnail tempRoomThumb =  RoomStore.Instance.roomthumbnailDict[code];
          tempRoomThumb.unlockBasedOnLevel();
        }
    }

    public void collect(FriendRoomStateMachine rsm,GameObject room,bool flag=true)
    {
        FriendRoomStateMachine boostedRoom = null;
        if (rsm.isMultipleRoom == false)
        {
            boostedRoom = rsm;
        }
        else if (rsm.isMultipleRoom == true)
        {
            boostedRoom = FriendShipView.Instance().getParentRoom(rsm.gameObject).GetComponent<FriendRoomStateMachine>();
        }


        //getting Boost percentage for the room 
        if (rsm.GetRoomType() != FriendShipView.RoomType.ProbeRoom)
        {
            FriendShip.Instance().getBoostPercentage(boostedRoom);
        }

        var roomThumbnail = RoomStore.Instance.roomthumbnailDict[rsm.code];
        RoomDataStruct dataStruct = roomThumbnail._roomData;


        if (rsm._timer != null)
        {

            int val = rsm._timer.getRemainingTime();

            int genTimer = dataStruct.roomRecurringIncome.time * 60;

            //Completed percentage per level in generator room
            int passedRoomPercentage = Mathf.CeilToInt((1f - (float)val / (float)genTimer) * 100);

            //until the finish time is 0 make sure that the room is ready 
            if (rsm.finishTime == 0)
            {
                passedRoomPercentage = 0;
            }

            int incrementPercent = MVController.Instance().getRoomResourceUpgradeIncrementBasedOnLevel(rsm.upgradeLevelCount);

            Cost subCost = STGameManager.Instance().getCostWithPercentage(dataStruct.roomRecurringIncome, incrementPercent, true);

            string t = string.Empty;

            //Burst Room
            if (rsm.roomType == FriendShipView.RoomType.UnlockRewardRoom)
            {
                int count = Const.DILITHIUM_GENERATION_COUNT;
                if (boostedRoom.percentageDilithium > 0)
                {
                    count += (Const.DILITHIUM_GENERATION_COUNT * boostedRoom.percentageDilithium) / 100;
                }
                GetHudInstance().UpdateResources(0, 0, 0, count, false, true);
                room.GetComponent<FriendRoomStateMachine>()._dilithiumRoomFlag = flag;
            }

            if (rsm.GetRoomType() == FriendShipView.RoomType.ProbeRoom)
            {
                if (rsm.finishTime == 0)
                {
                    GetHudInstance().UpdateHUDData();
                    t = "<color=#FCD300>+" + rsm.upgradeLevelCount + " Probe</color>";
                }
                room.GetComponent<FriendRoomStateMachine>()._probeRoomFlag = flag;
            }

            if (rsm.GetRoomType() == FriendShipView.RoomType.CommandGenRoom)
            {
                int val1 = subCost.command;
                if (GetHudInstance()._CollectibleCommand < GetHudInstance()._commandTotal)
                {
                    if (boostedRoom.percentageCommand > 0)
                    {
                        val1 += (val1 * boostedRoom.percentageCommand) / 100;
                    }

                    //Completed percentage per level in generator room
                    if (passedRoomPercentage > 0)
                    {
                        val1 = ((val1 * passedRoomPercentage) / 100);
                    }
                    FriendShip.Instance().DistributeResourceAmongAllStorageRooms(val1, "Command");
                }

                room.GetComponent<FriendRoomStateMachine>()._commandRoomFlag = flag;

                t = "<color=#FCD300>+" + val1 + " " + LocalizationManager.Instance.GetText("UI_COMMAND") + "</color>";
            }

            else if (rsm.GetRoomType() == FriendShipView.RoomType.ResearchGenRoom)
            {
                int val2 = subCost.research;
                if (GetHudInstance()._CollectibleResearch < GetHudInstance()._researchTotal)
                {
                    if (boostedRoom.percentageResearch > 0)
                    {
                        val2 += (val2 * boostedRoom.percentageResearch) / 100;
                    }
                    //Completed percentage per level in generator room
                    if (passedRoomPercentage > 0)
                    {
                        val2 = ((val2 * passedRoomPercentage) / 100);
                    }
                    FriendShip.Instance().DistributeResourceAmongAllStorageRooms(val2, "Research");
                }
                room.GetComponent<FriendRoomStateMachine>()._researchRoomFlag = flag;

                t = "<color=#3250D9>+" + val2 + " " + LocalizationManager.Instance.GetText("UI_RESEARCH") + "</color>";
            }

            else if (rsm.GetRoomType() == FriendShipView.RoomType.PowerGenRoom)
            {
                int val3 = subCost.power;
                if (GetHudInstance()._CollectiblePower < GetHudInstance()._powerTotal)
                {
                    if (boostedRoom.percentagePower > 0)
                    {
                        val3 += (val3 * boostedRoom.percentagePower) / 100;
                    }

                    //Completed percentage per level in generator room
                    if (passedRoomPercentage > 0)
                    {
                        val3 = ((val3 * passedRoomPercentage) / 100);
                    }
                    FriendShip.Instance().DistributeResourceAmongAllStorageRooms(val3, "Power");
                }
                room.GetComponent<FriendRoomStateMachine>()._powerRoomFlag = flag;

                t = "<color=#D71A1D>+" + val3 + " " + LocalizationManager.Instance.GetText("UI_POWER") + "</color>";
            }

            if (subCost.points > 0)
            {
                int xp = subCost.points;
                if (boostedRoom.percentageXP > 0)
                {
                    xp += (dataStruct.roomRecurringIncome.points * boostedRoom.percentageXP) / 100;
                }
                //Completed percentage per level in generator room
                if (passedRoomPercentage > 0)
                {
                    xp = ((xp * passedRoomPercentage) / 100);
                }

                if (xp > 0)
                {
                    t += "\n+" + xp + " XP";
                }
            }

            boostedRoom.percentageCommand = 0;
            boostedRoom.percentageResearch = 0;
            boostedRoom.percentagePower = 0;
            boostedRoom.percentageXP = 0;
            boostedRoom.percentageDilithium = 0;

            if (boostedRoom.boostRoomsListConnected != null)
            {
                boostedRoom.boostRoomsListConnected.Clear();
            }
            if (flag == true)
            {
                rsm.CreateSkillIncreasedText(rsm, t, Color.white,
                    new Vector3(Const.FLOAT_TEXTSCALE, Const.FLOAT_TEXTSCALE, Const.FLOAT_TEXTSCALE));
            }
        }

        GetHudInstance().UpdateHUDData();
    }

    void Update()
    {
        if (Input.GetMouseButtonUp(0)) {
            CheckCollectableIcon ();
        }
    }

    private Hud GetHudInstance()
    {
        if (hudInstance == null)
        {
            hudInstance = Hud.Instance();
        }
        return hudInstance;
    }
}
