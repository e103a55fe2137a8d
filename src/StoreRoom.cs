/*
 * Models one entry of the room store. iRoomData parses a room code and count from a Hashtable,
 * while StoreRoom holds a room's data, its store UI references and its tiered unlock state. A
 * room's unlockLevelData is a list of Hashtables, where level_id is the level of a tier and count
 * is how many of the room that tier allows. unlockBasedOnLevel compares the purchased count, read
 * from SessionRoomSavedData, and the player's level against the current tier, then shows the room
 * as buyable, locked until the next tier, or at its maximum. Tier index and unlock status are
 * written back to SessionRoomSavedData whenever they change.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public struct iRoomData
{
    public string code;
    public int roomCount;

    /// <summary>
    /// int.Parse throws if count is not an integer string, and a missing key makes ToString throw.
    /// </summary>
    public iRoomData(Hashtable data)
    {
        code = data["code"].ToString();
        roomCount = int.Parse(data["count"].ToString());
    }
}

/// <summary>
/// The constructor only copies data; the UI fields, maxRoomPlaceCount, maxRequireLevel and the tier
/// fields set by updateUnlockLevels must be filled before unlockBasedOnLevel runs.
/// </summary>
public class StoreRoom
{
    //init
    public GameObject _roomObj;
    public RoomDataStruct _roomData;
    public string code;
    public string categoryCode;
    public int purchasedCount;
    public int roomPlaceCountbasedOnLevel;		//this determines the number of rooms bought based on current level
    public int maxRoomPlaceCount;				//this signifies the max number of that particular room can be placed
    public int maxRequireLevel;					//level where all the rooms have been unlocked
    public int _index;

    //sets the level where the room is unlocked
    public int unlockLevel;	//room unlock based on level and unlockLevel variable

    /// <summary>
    /// isLocked is display state held only here, while isUnlocked is also saved in
    /// SessionRoomSavedData.
    /// </summary>
    private bool isLocked;		//is room lock/unlock based on level
    private bool isUnlocked;	//is room unlock


    public Text text_RoomName;
    public Text text_RoomDesc;
    public Text text_RoomType;
    public Text text_RoomCount;
    public Text text_LockText;
    public Text text_ReqLevel;
    public Text text_Command;
    public Text text_Research;
    public Text text_Power;
    public Text text_Dilithium;
    public GameObject go_CostPanel;
    public GameObject go_LockPanel;
    public GameObject go_NoArt;

    public Image lockImage;
    public Image roomImage;
    public Button selectButton;

    //room level unlock variables
    public int prevUnlockLevel;
    /// <summary>
    /// Level ids of the previous, current and next tier, kept by updateUnlockLevels;
    /// currUnlockLevel is the level the player must reach for the tier at unlockLevelIndex.
    /// </summary>
    public int currUnlockLevel;
    public int nextUnlockLevel;
    public int unlockLevelIndex;

    //called when store room is populated
    public StoreRoom(GameObject parentObj, RoomDataStruct roomData, int index)
    {
        setIsRoomLocked (false);
        this._roomData = roomData;
        this.code = roomData.code;
        this.categoryCode = roomData.categoryCode;
        this._index = index;
        this.unlockLevel = roomData.unlockLevel;
    }

    /// <summary>
    /// Reads the last tier's count as the overall limit; an empty unlockLevelData list makes the
    /// index -1 and throws.
    /// </summary>
    private int getMaxRoomsPlaceCount()
    {
        Hashtable lastUnlockLevelSize = (_roomData.unlockLevelData[_roomData.unlockLevelData.Count-1]) as Hashtable;
        return (int.Parse(lastUnlockLevelSize["count"].ToString()));
    }

    private int getMaxRequireLevel()
    {
        Hashtable lastUnlockLevelSize = (_roomData.unlockLevelData[_roomData.unlockLevelData.Count - 1]) as Hashtable;
        return (int.Parse(lastUnlockLevelSize["level_id"].ToString()));
    }

    public void unlockBasedOnLevel()
    {
        purchasedCount = SessionRoomSavedData.Instance().getRoomPurchasedCount(code);

        int currlevel = Hud.Instance()._currentLevel;
        // A room unlocked with dilithium skips the level check for its current tier.
        if (currlevel >= currUnlockLevel || isUnlockedWithDilithium())
        {
            setIsRoomLocked(false);
            go_LockPanel.SetActive (false);

            Hashtable hash = _roomData.unlockLevelData[getUnlockLevelIndex()] as Hashtable;
            int roomSizeBasedOnUnlockedLevel = int.Parse(hash["count"].ToString());
            roomPlaceCountbasedOnLevel = roomSizeBasedOnUnlockedLevel;
            // Example with tiers {level 2, count 1} and {level 5, count 3} at player level 4: tier
            // index 0 with no purchases shows OWNED: 0/1. If purchases exceed the tier count,
            // neither this branch nor the next changes the label, and only the max check below
            // can.
            if (purchasedCount < roomSizeBasedOnUnlockedLevel)
            {
                text_RoomCount.text = "OWNED: " + purchasedCount + "/" + roomSizeBasedOnUnlockedLevel;
                text_RoomCount.color = Color.yellow;
                _roomObj.transform.Find("Room size").gameObject.SetActive(true);
            }

            // Filling a tier clears the dilithium unlock, moves to the next tier and locks the
            // room; in the example, one purchase gives UNLOCKS AT LEVEL 5 with a limit of 3.
            if (purchasedCount == roomSizeBasedOnUnlockedLevel)
            {
                setRoomUnlockStatus(false);
                updateUnlockLevels(getUnlockLevelIndex() + 1);
                setIsRoomLocked(true);
                go_LockPanel.SetActive(true);

                if (_roomData.unlockLevelData.Count > getUnlockLevelIndex())
                {
                    hash = _roomData.unlockLevelData[getUnlockLevelIndex()] as Hashtable;
                    roomSizeBasedOnUnlockedLevel = int.Parse(hash["count"].ToString());
                    roomPlaceCountbasedOnLevel = roomSizeBasedOnUnlockedLevel;
                }
                text_RoomCount.text = "UNLOCKS AT LEVEL " + currUnlockLevel;
                text_RoomCount.color = Color.red;
                _roomObj.transform.Find("Room size").gameObject.SetActive(false);
            }

            // These checks are separate ifs, not else-ifs. A purchase that fills the last tier
            // runs the previous block and then this one, whose label, grey image and hidden lock
            // panel win.
            if (purchasedCount == maxRoomPlaceCount)
            {
                updateUnlockLevels(getUnlockLevelIndex()+1);
                // Pins the unlock level to the last tier's level in both the local copy and the
                // stored room data.
                _roomData.unlockLevel = unlockLevel = maxRequireLevel;
                roomPlaceCountbasedOnLevel = maxRoomPlaceCount;
                setIsRoomLocked(true);
                go_LockPanel.SetActive(false);
                roomImage.color = Color.grey;
                text_RoomCount.text = "MAX LIMIT REACHED!";
                text_RoomCount.color = Color.red;
                _roomObj.transform.Find("Room size").gameObject.SetActive(false);
            }
        }
        else
        {
            // Below the tier's level, a room already at its maximum still shows as maxed rather
            // than level-locked.
            if (purchasedCount == maxRoomPlaceCount)
            {
                updateUnlockLevels(getUnlockLevelIndex() + 1);
                _roomData.unlockLevel = unlockLevel = maxRequireLevel;
                roomPlaceCountbasedOnLevel = maxRoomPlaceCount;
                setIsRoomLocked(true);
                go_LockPanel.SetActive(false);
                roomImage.color = Color.grey;
                text_RoomCount.text = "MAX LIMIT REACHED!";
                text_RoomCount.color = Color.red;
                _roomObj.transform.Find("Room size").gameObject.SetActive(false);
            }
            else
            {
                // Otherwise the room shows the locked label for the current tier, while the limit
                // is still set to that tier's count.
                Hashtable hash = _roomData.unlockLevelData[getUnlockLevelIndex()] as Hashtable;
                int roomSizeBasedOnUnlockedLevel = int.Parse(hash["count"].ToString());
                roomPlaceCountbasedOnLevel = roomSizeBasedOnUnlockedLevel;
                setIsRoomLocked(true);
                go_LockPanel.SetActive(true);

                text_RoomCount.text = "UNLOCKS AT LEVEL " + currUnlockLevel;
                text_RoomCount.color = Color.red;
                _roomObj.transform.Find("Room size").gameObject.SetActive(false);
            }
        }

        // Any unlocked room is moved to the front of its list and scrolled into view; this expects
        // a ScrollRect three parents above the room object.
        if (!isRoomLocked())
        {
            _roomObj.transform.GetComponent<RectTransform>().SetAsFirstSibling();
            SnapToParticularElement(_roomObj.GetComponent<RectTransform>(), _roomObj.transform.parent.GetComponent<RectTransform>(), _roomObj.transform.parent.parent.parent.GetComponent<ScrollRect>());
        }
    }

    public void SnapToParticularElement(RectTransform target, RectTransform contentPanel, ScrollRect scrollRect)
    {
        Canvas.ForceUpdateCanvases();
        Vector2 dif = (Vector2)scrollRect.transform.InverseTransformPoint(contentPanel.position)
                     - (Vector2)scrollRect.transform.InverseTransformPoint(target.position);
        // Only the horizontal offset is applied here, for a horizontally scrolling list;
        // Canvas.ForceUpdateCanvases above makes the positions current first.
        contentPanel.anchoredPosition = new Vector2(dif.x, 0);
    }

    public void SetRoomType(Text _roomTypeText, int _index, Text _totalRoomCount, GameObject roomObject)
    {
        // The type label shows the enum's numeric value, not a name. The count label gets a fixed
        // number per type: 0 for an empty room, 6 for generator and crew rooms, 4 for probe and
        // storage rooms, and 2 for training rooms. An index matching none of these cases leaves
        // both labels unchanged.
        switch ((ShipView.RoomType)_index)
        {
            //Empty Room
            case ShipView.RoomType.EmptyRoom:
                _roomTypeText.text = _index.ToString();
                SetRoomCount(_totalRoomCount, 0);
                break;

            //Power Gen Room
            case ShipView.RoomType.PowerGenRoom:
                _roomTypeText.text = _index.ToString();
                SetRoomCount(_totalRoomCount, 6);
                break;

            //Crew Gen Room
            case ShipView.RoomType.CrewRoom:
                _roomTypeText.text = _index.ToString();
                SetRoomCount(_totalRoomCount, 6);
                break;

            //Command Gen Room
            case ShipView.RoomType.CommandGenRoom:
                _roomTypeText.text = _index.ToString();
                SetRoomCount(_totalRoomCount, 6);
                break;

            //Research Gen Room
            case ShipView.RoomType.ResearchGenRoom:
                _roomTypeText.text = _index.ToString();
                SetRoomCount(_totalRoomCount, 6);
                break;

            //Probes
            case ShipView.RoomType.ProbeRoom:
                _roomTypeText.text = _index.ToString();
                SetRoomCount(_totalRoomCount, 4);
                break;

            //Bin Power Room
            case ShipView.RoomType.BinPowerRoom:
                // Storage rooms hide their storage panel and give its bar a per-resource colour.
                roomObject.transform.Find("Bg/storageRoom").gameObject.SetActive(false);
                roomObject.transform.Find("Bg/storageRoom/sBar").GetComponent<Image>().color = new Color32(0xE1, 0x20, 0x37, 0xFF);
                _roomTypeText.text = _index.ToString();
                SetRoomCount(_totalRoomCount, 4);
                break;

            //Bin Research Room
            case ShipView.RoomType.BinResearchRoom:
                roomObject.transform.Find("Bg/storageRoom").gameObject.SetActive(false);
                roomObject.transform.Find("Bg/storageRoom/sBar").GetComponent<Image>().color = new Color32(0x00, 0x74, 0xb3, 0xFF);
                _roomTypeText.text = _index.ToString();
                SetRoomCount(_totalRoomCount, 4);
                break;

            //Bin Command Room
            case ShipView.RoomType.BinCommandRoom:
                roomObject.transform.Find("Bg/storageRoom").gameObject.SetActive(false);
                roomObject.transform.Find("Bg/storageRoom/sBar").GetComponent<Image>().color = new Color32(0xe3, 0xd6, 0x2c, 0xFF);
                _roomTypeText.text = _index.ToString();
                SetRoomCount(_totalRoomCount, 4);
                break;

            //Training Room
            case ShipView.RoomType.Training:
            case ShipView.RoomType.TrainingDioplomacy:
            case ShipView.RoomType.TrainingCombat:
            case ShipView.RoomType.TrainingEngineering:
            case ShipView.RoomType.TrainingScience:
                _roomTypeText.text = _index.ToString();
                SetRoomCount(_totalRoomCount, 2);
                break;
        }
    }

    private void SetRoomCount(Text _textCount, int _count)
    {
        _textCount.text = _count.ToString();
    }

    public void updateUnlockLevels(int currUnlockLevelIndex)
    {
        // The index is saved only while it points at an entry, so stepping past the last tier
        // keeps the last valid index.
        if (_roomData.unlockLevelData.Count > currUnlockLevelIndex)
        {
            setUnlockLevelIndex(currUnlockLevelIndex);
        }
        // Index 0 resets all three levels from the first tier, with next equal to current when
        // there is only one tier.
        if (currUnlockLevelIndex == 0)
        {
            Hashtable hash = _roomData.unlockLevelData[currUnlockLevelIndex] as Hashtable;
            prevUnlockLevel = currUnlockLevel = int.Parse(hash["level_id"].ToString());
            if (_roomData.unlockLevelData.Count > 1)
            {
                hash = _roomData.unlockLevelData[currUnlockLevelIndex+1] as Hashtable;
                nextUnlockLevel = int.Parse(hash["level_id"].ToString());
            }
            else
            {
                nextUnlockLevel = currUnlockLevel;
            }
        }
        else
        {
            // For later tiers the old current level becomes previous. With the example tiers,
            // moving to index 1 gives previous 2 and current 5, and next stays 5 because there is
            // no third tier.
            prevUnlockLevel = currUnlockLevel;
            if (_roomData.unlockLevelData.Count > currUnlockLevelIndex)
            {
                Hashtable hash = _roomData.unlockLevelData[currUnlockLevelIndex] as Hashtable;
                currUnlockLevel = int.Parse(hash["level_id"].ToString());
            }
            if (_roomData.unlockLevelData.Count > currUnlockLevelIndex + 1)
            {
                Hashtable hash1 = _roomData.unlockLevelData[currUnlockLevelIndex + 1] as Hashtable;
                nextUnlockLevel = int.Parse(hash1["level_id"].ToString());
            }
        }
    }

    public int getUnlockLevelDataIndex(int _currUnlockLevel)
    {
        // Returns 1 when _currUnlockLevel equals some tier's level_id and 0 otherwise, not the
        // tier's position: with levels 2 and 5, both 2 and 5 give 1, and 3 gives 0.
        int loopi = 0;
        for (int i=0; i<_roomData.unlockLevelData.Count; i++)
        {
            Hashtable hash = _roomData.unlockLevelData[i] as Hashtable;
            if (_currUnlockLevel == int.Parse(hash["level_id"].ToString()))
            {
                loopi += 1;
                break;
            }
        }
        return loopi;
    }

    public void setUnlockLevelIndex(int index)
    {
        this.unlockLevelIndex = index;
        // Each change of the tier index is saved under this room's code.
        SessionRoomSavedData.Instance().updateRoomUnlockLevelIndex(code, unlockLevelIndex);
    }

    public int getUnlockLevelIndex()
    {
        return this.unlockLevelIndex;
    }

    public void setIsRoomLocked(bool status)
    {
        isLocked = status;
    }

    public bool isRoomLocked()
    {
        return isLocked;
    }

    public void setRoomUnlockStatus(bool status) 
    {
        isUnlocked = status;
        SessionRoomSavedData.Instance().updateRoomUnlockedStatus(code, isUnlocked);
    }

    public bool isUnlockedWithDilithium()
    {
        return isUnlocked;
    }
}
