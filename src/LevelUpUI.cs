/*
 * Builds and runs the level-up popup. ShowLevelup reports analytics and task events, and shows the
 * rewards of the previous level's data. It lists ships, rooms and planets that unlock at the new
 * level and marks them as unlocked. Above level 1 it also grants the rewards and wires the OK and
 * share buttons. The popup then drives this class: it switches the level number, plays the unlock
 * animations one after another, and sets the animation-over flag. Only after that flag is set can
 * OK close the popup through DestroyLevelupPopup. The back button stays off from ShowLevelup until
 * DestroyLevelupPopup.
 */
using NorvaDor2;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
#pragma warning disable 0168
#pragma warning disable 0219
public class LevelUpUI : MonoBehaviour
{
    [HideInInspector]
    public GameObject levelUpPopup;

    /// <summary>
    /// Set by LevelUpAnimationEnded and cleared when OK closes the popup, so taps before the
    /// animation ends are ignored and a second tap cannot destroy the popup twice.
    /// </summary>
    bool isLevelUpAnimationOver = false;

    int currentLevel;
    int prevLevel;

    Text levelNumberText;
    Text levelPopUppanel;

    private List<GameObject> unlockedItems;
    /// <summary>
    /// Index of the next item in unlockedItems whose unlock animation has not played yet.
    /// </summary>
    private int unlockedItemIndex;

    public GameObject inGameAlert;

    public void ShowLevelup(List<string> unlockedRooms = null)
    {
        ExitTheGame.Instance().isBackButtonEnable = false;

        unlockedItems = new List<GameObject>();
        unlockedItemIndex = 0;
        currentLevel = Hud.Instance()._currentLevel;
        // Rewards are read from the previous level's data. For level 0 the result would be -1, so
        // it falls back to level 0.
        prevLevel = currentLevel - 1;
        if (prevLevel < 0)
            prevLevel = currentLevel;
        int unlockedCount = 0;

        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_LEVEL_UP);

        if (Hud.Instance()._currentLevel < 3 && MainDriver.Instance()._tutManager != null)
        {
            SoundManager.Instance().HandleVolumeForSpecificSound(0, 118);
        }

        LevelDataStruct levelData = STGameManager.Instance().GetLevelData(prevLevel);

        Dictionary<string, object> param = new Dictionary<string, object> { { "Current_level", currentLevel }, { "Command", levelData.rewards.command }, { "Research", levelData.rewards.research }, { "Power", levelData.rewards.power }, { "Dilithium", levelData.rewards.dilithium }, { "Probe", levelData.rewards.probes } };
        STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.FLURRY, STAnalytics.EVENT_NAME.LEVEL_UP, param);
        param.Clear();
        param.Add("new_level", currentLevel);
        STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.KONGREGATE, STAnalytics.EVENT_NAME.player_level_ups, param);

        // Announces the task for the following level. For example, at level 4 it reads "Reach
        // level 5" while level 4 is reported as reached.
        STGameManager.Instance().TriggerTaskAppearsEvent("LevelUp","LevelUp","Reach level "+ (currentLevel+1));
        STGameManager.Instance().TriggerTaskCompletesEvent("LevelUp","LevelUp","Reached level " + currentLevel, levelData.rewards.dilithium, levelData.rewards.command, levelData.rewards.research, levelData.rewards.power, null);

        levelUpPopup = Instantiate(Resources.Load("Prefabs/ShipView/LevelUpPopup")) as GameObject;

        levelUpPopup.transform.SetParent(transform, false);

        levelNumberText = levelUpPopup.transform.Find("PopUpBG/Level/LevelText").GetComponent<Text>();
        levelPopUppanel = levelUpPopup.transform.Find("PopUpBG/LevelTitleText").GetComponent<Text>();

        // The popup first shows the old level. UpdateLevelNumber later switches it to the new one.
        SetLevelNumberText(prevLevel.ToString());

        GameObject unlockedItemsPanel = levelUpPopup.transform.Find("PopUpBG/UnlockedPanel/Scroll View/Viewport/Content").gameObject;

        GameObject commandReward = levelUpPopup.transform.Find("PopUpBG/Rewards Panel/Command").gameObject;
        GameObject scienceReward = levelUpPopup.transform.Find("PopUpBG/Rewards Panel/Research").gameObject;
        GameObject powerReward = levelUpPopup.transform.Find("PopUpBG/Rewards Panel/Power").gameObject;

        // A reward entry is shown only when its amount is above zero, though all three counts are
        // written below.
        commandReward.SetActive(levelData.rewards.command > 0);
        scienceReward.SetActive(levelData.rewards.research > 0);
        powerReward.SetActive(levelData.rewards.power > 0);

        levelUpPopup.transform.Find("PopUpBG/Rewards Panel/Command/#count").GetComponent<Text>().text = levelData.rewards.command.ToString();
        levelUpPopup.transform.Find("PopUpBG/Rewards Panel/Research/#count").GetComponent<Text>().text = levelData.rewards.research.ToString();
        levelUpPopup.transform.Find("PopUpBG/Rewards Panel/Power/#count").GetComponent<Text>().text = levelData.rewards.power.ToString();

        GameObject noUnlockedItemsMessageText = levelUpPopup.transform.Find("PopUpBG/UnlockedPanel/Scroll View/Viewport/NoUnlockedItemMessage").gameObject;

        noUnlockedItemsMessageText.SetActive(false);

        // check all ships
        Dictionary<string, ShipDataStruct> shipData = GameInfoController.Instance().GetShipsDataDict();
        foreach (KeyValuePair<string, ShipDataStruct> item in shipData)
        {
            ShipDataStruct ship = shipData[item.Key];
            // A ship is listed only when it unlocks by level, unlocks exactly at this level and is
            // not already bought. Listing it also saves it as unlocked.
            if (ship.isUnlockedByLevel)
            {
                bool isShipPurchased = SessionShipSavedData.Instance().IsShipPurchased(ship.code);
                if (ship.unlockValue == currentLevel && !isShipPurchased)
                {
                    unlockedCount++;

                    GameObject unlockedItem = Instantiate(Resources.Load("Prefabs/ShipView/unlockedItem")) as GameObject;
                    unlockedItems.Add(unlockedItem);
                    unlockedItem.name = ship.code;

                    unlockedItem.transform.Find("Image").GetComponent<Image>().sprite = ResourceDatabase.Instance().GetSprite(ship.code + "_0");

                    unlockedItem.transform.SetParent(unlockedItemsPanel.transform, false);
                    unlockedItem.transform.Find("ItemName").GetComponent<Text>().text = ship.label;

                    SessionShipSavedData.Instance().UpdateShipUnlockedStatus(ship.code, true);
                }
            }
        }

        // check all base objs
        if (unlockedRooms != null)
        {
            for (var i = 0; i < unlockedRooms.Count; ++i)
            {
                // Each room code passed in must be a key in the thumbnail dictionary, or the
                // indexer throws.
                var roomthumbnail = RoomStore.Instance.roomthumbnailDict[unlockedRooms[i]];
                // The thumbnail's unlock state is refreshed first so currUnlockLevel is up to date
                // for the comparison.
                roomthumbnail.unlockBasedOnLevel();
                if (currentLevel == roomthumbnail.currUnlockLevel)
                {
                    unlockedCount++;

                    GameObject unlockedItem = Instantiate(Resources.Load("Prefabs/ShipView/unlockedItem")) as GameObject;
                    unlockedItems.Add(unlockedItem);
                    unlockedItem.GetComponent<Image>().enabled = false;
                    unlockedItem.name = roomthumbnail._roomData.code;

                    unlockedItem.transform.Find("Image").GetComponent<Image>().sprite = ResourceDatabase.Instance().GetSprite(roomthumbnail.code + "_0");

                    unlockedItem.transform.SetParent(unlockedItemsPanel.transform, false);
                    unlockedItem.transform.Find("ItemName").GetComponent<Text>().text = roomthumbnail._roomData.label;

                    // Adds the room to the Hud's list of rooms not yet visited and updates the
                    // notification counter.
                    Hud.Instance().listOfUnlockedRoomsNotVisited.Add(roomthumbnail.code);
                    Hud.Instance().UpdateNotificationCounter();
                }
            }
        }

        // check all planets
        Dictionary<string, PlanetDataStruct> planetsData = GameInfoController.Instance().GetPlanetDataDict();
        foreach (KeyValuePair<string, PlanetDataStruct> item in planetsData)
        {
            PlanetDataStruct planet = planetsData[item.Key];
            // Only planets with unlock type 0 that unlock exactly at the new level are listed.
            if (planet.unlocktype == 0 && planet.unlockvalue == currentLevel)
            {
                unlockedCount++;

                GameObject unlockedItem = Instantiate(Resources.Load("Prefabs/ShipView/unlockedItem")) as GameObject;
                unlockedItems.Add(unlockedItem);
                unlockedItem.name = planet.code;

                unlockedItem.transform.Find("Image").GetComponent<Image>().sprite = ResourceDatabase.Instance().GetSprite(planet.code + "_planet");

                unlockedItem.transform.SetParent(unlockedItemsPanel.transform, false);
                unlockedItem.transform.Find("ItemName").GetComponent<Text>().text = planet.label;

                if (MainDriver.Instance().IsInSystem())
                {
                    // inside the system the planet has to be unlocked immediately
                    PSectorManager.Instance().UnlockPlanet(planet.code);
                }
            }
        }

        // Resets the unlocked list to its start position.
        unlockedItemsPanel.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;


        // At level 1 or lower none of this runs: no rewards are granted, the OK button gets no
        // handler, and the share button stays as the prefab left it.
        if (currentLevel > 1)
        {
            Text congoText = levelUpPopup.transform.Find("PopUpBG/CongoText").GetComponent<Text>();
            congoText.text = LocalizationManager.Instance.GetText("CONGRATULATION_TITLE").ToUpper();
            LocalizationManager.Instance.AddText(congoText, "CONGRATULATION_TITLE");
            noUnlockedItemsMessageText.SetActive(unlockedCount <= 0);

            Button FBShareButton = levelUpPopup.transform.Find("SharePanel/FBShareButton").GetComponent<Button>();
            FBShareButton.gameObject.SetActive(false);
            // The share button is hidden first and shown five seconds later, unless the popup is
            // gone by then.
            StartCoroutine(ShowButtonWithDelay(FBShareButton.gameObject));
            
            Hud.Instance().UpdateResources(levelData.rewards.command, levelData.rewards.research, levelData.rewards.power, levelData.rewards.dilithium, false, false, false, true, true);

            var okButton = levelUpPopup.GetComponent<Button>();
            
            // Removing earlier listeners keeps a single close handler on this popup's button.
            okButton.onClick.RemoveAllListeners();
            okButton.onClick.AddListener(() => {

                if (isLevelUpAnimationOver)
                {
                    isLevelUpAnimationOver = false;
                    SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC);

                    DestroyLevelupPopup(levelUpPopup);

                    Hud.Instance().RateMePopupPre();
                }
                
            });

            FBShareButton.onClick.RemoveAllListeners();
            FBShareButton.onClick.AddListener(() =>
            {
                SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
                FacebookManager.Instance.ShareScreenshotOnFacebook();
            });
        }

        SessionManager.Instance().zipAndUploadFiles(SessionManager.UPLOAD_SESSION.LevelUp);
    }

    /// <summary>
    /// Returns true when the current level is at least the integer in the first comma-separated
    /// field of the master value.
    /// </summary>
    bool CheckIfLevelUpVideoToShow()
    {
        string typeOfAd = MVController.Instance().getStringMasterValueBasedOnKey("AdDaboowheel");
        string[] typeOfAdData = typeOfAd.Split(',');

        int level = 3;
        int.TryParse(typeOfAdData[0].ToString(), out level);

        if (Hud.Instance()._currentLevel >= level)
            return true;
        else
            return false;



    }

    void SetLevelNumberText(string levelNo)
    {

        levelNumberText.text = levelNo;
        levelPopUppanel.text = LocalizationManager.Instance.GetText("UI_LEVEL").ToUpper() + levelNo;
    }

    /// <summary>
    /// Switches both texts from the previous level to the new one.
    /// </summary>
    public void UpdateLevelNumber()
    {
        SetLevelNumberText(currentLevel.ToString());
    }

    public void LevelUpAnimationEnded()
    {
        isLevelUpAnimationOver = true;
    }

    IEnumerator ShowButtonWithDelay(GameObject btn)
    {
        yield return new WaitForSeconds(5f);
        if (btn != null)
        {
            btn.SetActive(true);
        }
    }

    /// <summary>
    /// Outside the ship view it frees the room store bundle and subscribes the story check to the
    /// story trigger event instead of running it now. In the ship view it runs the check at once,
    /// unless the rate popup is due. Any open popup is closed, the back button is enabled again and
    /// the level-up object is destroyed immediately.
    /// </summary>
    public void DestroyLevelupPopup(GameObject lvlObj)
    {
        if (!MainDriver.Instance().IsInShipView())
        {
            MainDriver.Instance().roomAssetDownloader.UnloadRoomStoreAssetBundle();
            if (SV_OfficerStorymanager.Instance())
            {
                SV_OfficerStorymanager.Instance().OnStoryTrigger += SV_OfficerStorymanager.Instance().CheckAndUpdateStateForStory;
            }
        }
        else
        {
            if (SV_OfficerStorymanager.Instance() && !Hud.Instance().IsToShowRatePopUp())
                SV_OfficerStorymanager.Instance().CheckAndUpdateStateForStory();
        }

        if (PopUp.Instance()._popupObject != null)
        {
            PopUp.Instance().Destroy();
        }



        ExitTheGame.Instance().isBackButtonEnable = true;
        DestroyImmediate(lvlObj);
        Hud.Instance().CheckAndEnableSupportIcon(true);
    }

    /// <summary>
    /// Plays the next pending unlock animation. After the last item it does nothing. With three
    /// items, StartUnlockingItems plays item 0, and the next calls play items 1 and 2.
    /// </summary>
    public void OnItemUnlocked()
    {
        if (unlockedItemIndex < unlockedItems.Count)
        {
            UnlockItem(unlockedItems[unlockedItemIndex]);
        }
    }

    /// <summary>
    /// Moving the index forward here makes each item play only once when the calls come in order.
    /// </summary>
    void UnlockItem(GameObject item)
    {
        item.GetComponent<Animator>().Play("Unlocked");
        unlockedItemIndex++;
    }

    /// <summary>
    /// Always starts from the first item and does not reset the index.
    /// </summary>
    public void StartUnlockingItems()
    {
        if (unlockedItems.Count > 0)
        {
            UnlockItem(unlockedItems[0]);
        }
    }

    public void ItemUnlockAnimationStarted()
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_UNLOCK_ITEM);
    }

}
