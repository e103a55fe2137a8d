/*
 * Drives the intro's ship choice. Start restores any saved flagship code, localizes the intro
 * texts and registers this instance with MainDriver. A tap on either choice button, or
 * CheckAndContinueIntro with a restored code, marks a ship as selected, saves it, asks MainDriver
 * to continue and hides the buttons. isLoadingScene blocks a second choice once one has started.
 * Until a ship is selected, a coroutine started on the first OnShipSelectionLoaded call plays a
 * random alert voice line every five seconds.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Intro_Controller : MonoBehaviour
{
    private Animator introControllerAnimator;
    public bool isIntroFinished;

    /// <summary>
    /// Empty on a first visit. It is filled from saved data in Start or by a choice button, and
    /// read by CheckAndContinueIntro and ContinueAimation.
    /// </summary>
    private string selectedShipCode;

    public Button[] selectionButtons;
    public GameObject selectionTextHolder;
    public Text[] textContent;
    public Text loadingText;
    public GameObject loadingObj;

    private bool isLoadingScene;
    private bool hasPlayerSelectedAShip;
    /// <summary>
    /// Counts OnShipSelectionLoaded calls so that the alert coroutine starts only on the first one.
    /// </summary>
    private int shipSelectionLoadCount = 0;

    // Use this for initialization
    private void Start()
    {
        introControllerAnimator = this.gameObject.GetComponent<Animator>();
        isIntroFinished = true;
        UpdateSelectionIfAlreadySelected();

        UpdateText();
        MainDriver.Instance().intro_Controller = this;
    }

    private void UpdateSelectionIfAlreadySelected()
    {
        //will only be fired if user already play
        if (!string.IsNullOrEmpty(SessionShipSavedData.Instance().currentFlagShipCode))
        {
            selectedShipCode = SessionShipSavedData.Instance().currentFlagShipCode;
        }
    }

    //Since The Intro is always played as the first time player who come in, this is reasonable
    private void CheckIfFileExistDeleteToReset()
    {
        // In friend-ship view the file is in FriendSessionManager's download folder; otherwise it
        // is under Session/ExtractedDownload in MainDriver's data path.
        string uri = MainDriver.Instance().IsInFriendShipView() ? FriendSessionManager.Instance().exportDownloadedSessionFilesLocation : MainDriver.Instance().GetDataPath() + "/Session/ExtractedDownload";
        uri = uri + "/shipViewData.json";

        if (File.Exists(uri))
        {
            if (SessionRoomSavedData.Instance() != null)
            { SessionRoomSavedData.Instance().ClearSavedData(); }

            if (!string.IsNullOrEmpty(SessionShipSavedData.Instance().currentFlagShipCode))
            {
                SessionShipSavedData.Instance().ResetShipData(SessionShipSavedData.Instance().currentFlagShipCode);
            }

            // The file is emptied rather than deleted, after room data is cleared and the current
            // flagship's data is reset.
            File.WriteAllText(uri, string.Empty);
        }
    }

    //Auto refresh from GameEffects
    public void CheckAndContinueIntro()
    {
        // Runs first so every call counts toward shipSelectionLoadCount, and the alert coroutine
        // can start even when no ship has been chosen yet.
        OnShipSelectionLoaded();

        // Proceeds only when a code was restored from saved data in Start and no load is under
        // way. It saves the flagship code again but, unlike the choice buttons, does not call
        // SaveShipAndOfficerData.
        if(!string.IsNullOrEmpty(selectedShipCode) && !isLoadingScene)
        {
            isLoadingScene = true;
            hasPlayerSelectedAShip = true;
            SessionShipSavedData.Instance().currentFlagShipCode = selectedShipCode;
            SessionShipSavedData.Instance().saveCurrentFlagShipCode();

            MainDriver mainDriver = MainDriver.Instance();
            mainDriver.OnShipBundleDownloaded();

            DisableButtons();
        }
    }

    public void CheckAndDisableButton()
    {
        if (!string.IsNullOrEmpty(selectedShipCode) && !isLoadingScene)
        {
            DisableButtons();            
        }
    }

    public void BotanyChoice()
    {
        // Taps are ignored once any choice has begun loading, so a second tap cannot save a second
        // ship.
        if (isLoadingScene)
        { return; }

        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM, false, false, 1f, false);

        // Setting this ends the alert loop in CheckIfPlayerHasNotSelectedAnyShip at its next
        // check.
        hasPlayerSelectedAShip = true;
        isLoadingScene = true;

        selectedShipCode = Const.SHIP_CODE_o395;

        SaveShipAndOfficerData(selectedShipCode);

        MainDriver mainDriver = MainDriver.Instance();
        mainDriver.OnShipBundleDownloaded();

        DisableButtons();
    }

    public void DominionChoice()
    {
        if (isLoadingScene)
        { return; }

        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM, false, false, 1f, false);

        hasPlayerSelectedAShip = true;
        isLoadingScene = true;

        selectedShipCode = Const.SHIP_CODE_o116;

        SaveShipAndOfficerData(selectedShipCode);

        MainDriver mainDriver = MainDriver.Instance();
        mainDriver.OnShipBundleDownloaded();

        DisableButtons();
    }

    private void SaveShipAndOfficerData(string shipCode)
    {
        // The tutorial info is read as colon-separated ship,officer pairs, and the officer ID is
        // the second field of each pair; for example "s1,o1:s2,o2" yields officerIDList {"o1",
        // "o2"}.
        string shipID_officerID_pair = MVController.Instance().getTutorialInfo();

        string[] array1 = shipID_officerID_pair.Split(':');

        string[] officerIDList = new string[2];
        string selectedOfficerID = string.Empty;
        for (int i = 0; i < array1.Length; i++)
        {
            string[] array2 = array1[i].Split(',');
            officerIDList[i] = array2[1];
        }
        // Ship o116 takes the officer from the first pair and o395 takes the officer from the
        // second; any other code leaves selectedOfficerID empty.
        if (shipCode == Const.SHIP_CODE_o116)
        {
            selectedOfficerID = officerIDList[0];
        }
        else if (shipCode == Const.SHIP_CODE_o395)
        {
            selectedOfficerID = officerIDList[1];
        }

        //ship
        SessionShipSavedData.Instance().UpdateShipPurchaseStatus(shipCode, true);
        SessionShipSavedData.Instance().UpdateShipUnlockedStatus(shipCode, true);
        SessionShipSavedData.Instance().currentFlagShipCode = shipCode;
        SessionShipSavedData.Instance().saveCurrentFlagShipCode();
        SessionShipSavedData.Instance().SaveShipPurchased(shipCode, true);
        ShipSessionData sfsd = SessionShipSavedData.Instance().getShipData(shipCode);
        // The officer is added to the ship's assigned list before that list is saved. The ship's
        // label is then written into the officer's record, so each record points to the other.
        sfsd.officersAssigned.Add(selectedOfficerID);
        SessionShipSavedData.Instance().saveShipAssignedOfficers(shipCode, sfsd.officersAssigned);
        Hud.Instance().UpdateResourceStorageBaseValues();

        //officer
        SessionOfficerSavedData.Instance().SaveOfficerPurchased(selectedOfficerID);
        SessionOfficerData data = SessionOfficerSavedData.Instance().getOfficerData(selectedOfficerID);
        data.shipAssigned = sfsd.label;
        SessionOfficerSavedData.Instance().UpdateOfficerData(data);

        //Fire Analytics
        Dictionary<string, object> gtmarameter = new Dictionary<string, object>()
        {
            { "Ship_name" , sfsd.label },
            { "Officer_name", data.label}
        };

        // Logs the chosen ship and officer labels under the SHIP_TUT_3 event.
        STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.SHIP_TUT_3, gtmarameter, false);
    }

    public void ContinueAimation()
    {
        // o116 sets the Dominion animator flag; any other code, including o395, sets Botany.
        if(selectedShipCode.Equals(Const.SHIP_CODE_o116))
        {
            introControllerAnimator.SetBool("Dominion", true);
        }
        else
        {
            introControllerAnimator.SetBool("Botany", true);
        }
    }

    public void DisableButtons()
    {
        if(selectionButtons != null && selectionButtons.Length > 0)
        {
            for(int i = 0; i < selectionButtons.Length; i++)
            {
                selectionButtons[i].interactable = false;
                // Besides blocking input, the button's child text and its image are hidden, so the
                // buttons disappear from view.
                selectionButtons[i].GetComponentInChildren<Text>().enabled = false;
                selectionButtons[i].GetComponent<Image>().enabled = false;
            }
        }

        if(selectionTextHolder != null)
        {
            selectionTextHolder.SetActive(false);
        }
    }

    public void IntroFinished()
    {
        // The intro-complete flag is saved only when MainDriver has a tutorial manager; the object
        // is unloaded either way.
        if (MainDriver.Instance()._tutManager != null)
        {
            TutorialSessionSavedData.Instance().SaveTutorialData("INTROVIDEOCOMPLETE", true);
        }

        isIntroFinished = false;
        MainDriver.Instance().Unload(this.gameObject, true, true, 3.0f);
        
    }

    public void OnShipSelectionLoaded()
    {
        shipSelectionLoadCount++;

        // Later calls only increment the counter, so at most one alert loop runs per instance.
        if(shipSelectionLoadCount == 1)
        {
            StartCoroutine(CheckIfPlayerHasNotSelectedAnyShip());
        }
    }

    private IEnumerator CheckIfPlayerHasNotSelectedAnyShip()
    {
        // The flag is checked after each five-second wait. No alert plays once a ship is selected,
        // and the coroutine ends at the next check.
        while(hasPlayerSelectedAShip == false)
        {
            PlayRandomAlertSound();

            yield return new WaitForSeconds(5.0f);
        }
    }

    private void PlayRandomAlertSound()
    {
        // The integer Range excludes its upper bound, giving 0 to 299, so each of the three alerts
        // has a one-in-three chance; for example 150 plays ALERT2.
        int randomNumber = UnityEngine.Random.Range(0, 300);

        if(randomNumber < 100)
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.VO_INTRO_ALERT1, false, false, 1f, false);
        }
        else if(randomNumber >= 100 && randomNumber < 200)
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.VO_INTRO_ALERT2, false, false, 1f, false);
        }
        else if(randomNumber >= 200 && randomNumber < 300)
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.VO_INTRO_ALERT3, false, false, 1f, false);
        }
    }

    private void UpdateText()
    {
        if(textContent != null)
        {
            for(int i = 0; i < textContent.Length; i++)
            {
                // Each index of textContent maps to one localization key. Indices 4 and 5 append
                // the ship names, and elements past index 9 are left unchanged.
                switch(i)
                {
                    case 0:
                        textContent[i].text = LocalizationManager.Instance.GetText("INTRO_TEXT1");
                        break;
                    case 1:
                        textContent[i].text = LocalizationManager.Instance.GetText("INTRO_TEXT2");
                        break;
                    case 2:
                        textContent[i].text = LocalizationManager.Instance.GetText("INTRO_TEXT3");
                        break;
                    case 3:
                        textContent[i].text = LocalizationManager.Instance.GetText("INTRO_TEXT4");
                        break;
                    case 4:
                        textContent[i].text = LocalizationManager.Instance.GetText("INTRO_SHIP_CHOOSE") + " SS BOTANY BAY";
                        break;
                    case 5:
                        textContent[i].text = LocalizationManager.Instance.GetText("INTRO_SHIP_CHOOSE") + " JEM'HADAR FIGHTER";
                        break;
                    case 6:
                        textContent[i].text = LocalizationManager.Instance.GetText("INTRO_TEXT5");
                        break;
                    case 7:
                        textContent[i].text = LocalizationManager.Instance.GetText("INTRO_TEXT6");
                        break;
                    case 8:
                        textContent[i].text = LocalizationManager.Instance.GetText("INTRO_TEXT7");
                        break;
                    case 9:
                        textContent[i].text = LocalizationManager.Instance.GetText("INTRO_TEXT8");
                        break;
                    default:
                        break;
                }
            }
        }
    }

    private void OnDestroy()
    {
        // Clears the reference that Start registered with MainDriver.
        MainDriver.Instance().intro_Controller = null;
    }
}
