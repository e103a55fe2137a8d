/*
 * Builds, fills and closes the game's modal popups from prefabs loaded through Resources, keeping
 * the open one in _popupObject (officer popups also in _popupTraining) under this object's
 * transform. Most creation methods play a sound and return early if _popupObject is already set.
 * They then raise the static popup-exists flag, instantiate and centre a prefab, fill texts found
 * by child path, and wire button listeners that end in Destroy. When the tween manager exists,
 * Destroy animates the popup out, clears the reference only if it still names the closing popup,
 * and lowers the static flag 0.2 seconds later through delayFine. Callers that replace a popup at
 * once clear _popupObject themselves before building the next one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Class to manage all UI pop ups
/// </summary>
public class PopUp : MonoBehaviour
{
    /// <summary>
    /// Holds the dismissing button (close or cancel) of the most recently built popup; each builder
    /// that wires a close button overwrites it.
    /// </summary>
    public Button negativeActionButton;
    /// <summary>
    /// _popupObject is the single "current" popup that the early-return guards and Destroy work on;
    /// _popupTraining holds officer popups, objectPopUp and _popupProgressRewards hold popups
    /// handed back to callers.
    /// </summary>
    public GameObject _popupObject = null,
        _popupTraining = null, objectPopUp = null, _popupProgressRewards = null;
    /// <summary>
    /// Static, so every PopUp instance and IsPopupExists share it; set true when a popup is built
    /// and set false again by delayFine after a close.
    /// </summary>
    private static bool bIsPopUpExists;
    /// <summary>
    /// Cached by Instance() on first use and reused for the rest of the object's life.
    /// </summary>
    private static PopUp _instance = null;
    /// <summary>
    /// Driven by the science and engineering info toggles through the integer parameters
    /// "scienceState" and "enggState".
    /// </summary>
    public Animator enggPanelAnim, sciPanelAnim;
    private Image sOfficerHead, sOfficerBody, sOfficerHand, eOfficerHead, eOfficerBody, eOfficerHand;
    public Text onlineProfileName;
    /// <summary>
    /// Component on the current officer prefab; ShowTrainedOfficerPopUp reuses it for later updates
    /// while the training popup stays open.
    /// </summary>
    private OfficerPopUp officerPopUp;
    /// <summary>
    /// Set true after the first training-complete popup is shown; while it is true,
    /// ShowTrainedOfficerPopUp updates the existing popup instead of instantiating a new one.
    /// </summary>
    public bool isOfficerTrainingPopUpShowing;

    /// <summary>
    /// Popup kinds, passed as the button-count case of CreatePopUp.
    /// </summary>
    public static class PopUpType
    {
        public const int ALERT = 1;
    }

    /// <summary>
    /// Button layouts, cast to the button-count case of CreatePopUp.
    /// </summary>
    public enum POPUP_BUTTONS
    {
        DOUBLE = 2
    }

    /// <summary>
    /// Finds the component on the scene object named "InGameAlerts" the first time it is asked for,
    /// then returns the cached reference.
    /// </summary>
    public static PopUp Instance()
    {
        if (_instance == null)
        {
            _instance = GameObject.Find("InGameAlerts").GetComponent<PopUp>();
        }
        return _instance;
    }

    /// <summary>
    /// Shared builder behind the alert helpers. noOfButtons selects the prefab and gates how many
    /// buttons get text. Each text key is looked up in LocalizationManager, and the raw key is
    /// shown when the lookup returns empty. Listeners are removed from every configured button, so
    /// callers must attach their own after this returns.
    /// </summary>
    public void CreatePopUp(int noOfButtons, string title_key, string description_key, string button1Name_key, string button2Name_key, string button3Name_key, GameObject parentObj = null)
    {
        // The sound plays even when the guard below returns without building anything.
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POP_UP);
        // Only one current popup at a time; a second call while one is open does nothing, so
        // replacement callers destroy and null the field first.
        if (_popupObject != null)
            return;

        // In the away-mission scene, that scene's buttons are disabled while the popup is up;
        // Destroy re-enables the abort and skip-turn buttons.
        if (SceneManager.GetActiveScene().name == Const.SCENE.AwayMission.ToString())
            AMManager.Instance().enableButtons(false);

        if ((noOfButtons <= 0) && (noOfButtons >= 4))
            return;

        // Raised before instantiation; delayFine lowers it 0.2 seconds after Destroy.
        SetPopupExistsStatus(true);

        // Default for any code not matched below, so an unknown noOfButtons still yields the
        // one-button prefab.
        string prefabName = "AlertWithOneButton_New";
        switch (noOfButtons)
        {
            case 1:
                {
                    prefabName = "AlertWithOneButton_New";
                    break;
                }
            // Code 2 loads the same prefab as code 1; the second button is still configured below
            // because noOfButtons is greater than 1.
            case 2:
                {
                    prefabName = "AlertWithOneButton_New";
                    break;
                }
            case 3:
                {
                    prefabName = "AlertWithThreeButtons_New";
                    break;
                }
            case 4:
                {
                    prefabName = "AlertWithTwoButtonsCombat";
                    break;
                }
            // Codes 5 to 7 pick special prefabs but still pass the button-count checks further
            // down, so a passed second or third key would be applied to them too.
            case 5:// FBLogin
                {
                    prefabName = "AlertWithOneButton_FBLogin";
                    break;
                }
            case 6:// FTUE story end
                {
                    prefabName = "AlertWithOneButton_StoryStepComplete";
                    break;
                }
            case 7:// Maintanance
                {
                    prefabName = "MaintainencePopUp";
                    break;
                }
        }


        // The prefab name doubles as the instance name, so the instance is named after the prefab
        // rather than the default "(Clone)" name.
        _popupObject = Instantiate(Resources.Load("Prefabs/Common/" + prefabName)) as GameObject;
        _popupObject.name = prefabName;
        // Parenting with worldPositionStays false keeps the prefab's local layout; the level-up FB
        // login alert passes a parent so the alert sits inside that popup.
        if(parentObj != null)
        {
            _popupObject.transform.SetParent(parentObj.transform, false);
        }
        else
        {
            _popupObject.transform.SetParent(this.transform, false);
        }
        _popupObject.GetComponent<RectTransform>().localPosition = Vector3.zero;
        _popupObject.transform.localScale = Vector3.one;

        // Child index 1 of the prefab is the part that is tweened in; Destroy tweens the same
        // child out, so prefabs used here need that child order.
        if (TweenAnimationManager.Instance() != null)
            TweenAnimationManager.Instance().PopUpIncoming(_popupObject.transform.GetChild(1).transform);

        string sTitle = LocalizationManager.Instance.GetText(title_key);
        string sDescription = LocalizationManager.Instance.GetText(description_key);

        Text title = _popupObject.transform.Find("Panel/titleText").GetComponent<Text>();
        // An empty lookup means the key has no entry, so the key itself is shown and is not
        // registered for later relocalization.
        if (string.IsNullOrEmpty(sTitle))
        {
            sTitle = title_key;
            title.text = sTitle;
        }
        else
        {
            // Registering the Text with its key lets LocalizationManager keep the label tied to
            // that key.
            title.text = LocalizationManager.Instance.GetText(title_key);
            LocalizationManager.Instance.AddText(title, title_key);
        }

        Text description = _popupObject.transform.Find("Panel/descText").GetComponent<Text>();
        if (string.IsNullOrEmpty(sDescription))
        {
            sDescription = description_key;
            description.text = sDescription;
        }
        else
        {
            description.text = LocalizationManager.Instance.GetText(description_key);
            LocalizationManager.Instance.AddText(description, description_key);
        }

        // An empty key skips the button entirely, leaving the prefab's default label and listeners
        // untouched.
        if (button1Name_key != string.Empty)
        {
            string sButtonText = LocalizationManager.Instance.GetText(button1Name_key);
            Text button1Text = _popupObject.transform.Find("Panel/Button1/Text").GetComponent<Text>();
            if (string.IsNullOrEmpty(sButtonText))
            {
                button1Text.text = button1Name_key;
            }
            else
            {
                button1Text.text = LocalizationManager.Instance.GetText(button1Name_key);
                LocalizationManager.Instance.AddText(button1Text, button1Name_key);
            }
            Button okButton = _popupObject.transform.Find("Panel/Button1").GetComponent<Button>();
            // Old listeners are stripped here; the calling helper adds the real action afterwards.
            okButton.onClick.RemoveAllListeners();
        }

        // Button2 is filled only for codes above 1, so single-button alerts keep the prefab's own
        // second-button state.
        if (button2Name_key != string.Empty && noOfButtons > 1)
        {
            Button closeButton = _popupObject.transform.Find("Panel/Button2").GetComponent<Button>();
            // A third key containing "TITLE_BEAMOUT" swaps Button2 to the HUD's green sprite and
            // its animator controller.
            if(button3Name_key.Contains("TITLE_BEAMOUT"))
            {
                closeButton.GetComponent<Image>().sprite = HUDUI.Instance()._greenButton;
                closeButton.GetComponent<Animator>().runtimeAnimatorController = HUDUI.Instance()._greenButtonAnimController;
            }
            string sButtonText = LocalizationManager.Instance.GetText(button2Name_key);
            Text button2Text = _popupObject.transform.Find("Panel/Button2/Text").GetComponent<Text>();
            if (string.IsNullOrEmpty(sButtonText))
            {
                button2Text.text = button2Name_key;
            }
            else
            {
                button2Text.text = LocalizationManager.Instance.GetText(button2Name_key);
                LocalizationManager.Instance.AddText(button2Text, button2Name_key);
            }

            closeButton.onClick.RemoveAllListeners();
        }

        // Runs only for codes above 2 with a non-empty third key.
        if (button3Name_key != string.Empty && noOfButtons > 2)
        {
            string sButtonText = LocalizationManager.Instance.GetText(button3Name_key);
            Text button3Text = _popupObject.transform.Find("Panel/Button2/Text").GetComponent<Text>();
            if (string.IsNullOrEmpty(sButtonText))
            {
                button3Text.text = button3Name_key;
            }
            else
            {
                button3Text.text = LocalizationManager.Instance.GetText(button3Name_key);
                LocalizationManager.Instance.AddText(button3Text, button3Name_key);
            }
            Button closeButton = _popupObject.transform.Find("Panel/Button3").GetComponent<Button>();
            closeButton.onClick.RemoveAllListeners();
        }
    }
    /// <summary>
    /// Shows a resource popup whose OK button leaves for the ShipView scene and puts the tutorial
    /// into its destroy state.
    /// </summary>
    public void DirectToAnotherScenePopUp(string description_key, string button1Name_key, int command = 0, int research = 0,
                                                     int power = 0, int dilithium = 0)
    {
        // Any open popup is closed first and the pending delayFine is cancelled, so the flag
        // raised by the new popup is not lowered 0.2 seconds later.
        if (_popupObject != null)
        {
            Destroy();
            _popupObject = null;
            CancelInvoke("delayFine");
        }
        // CreateResourcePopUp already wires Button1 to close the popup; the listener added below
        // runs in addition to that close.
        CreateResourcePopUp(description_key, command, research, power, dilithium);
        if (_popupObject.transform.Find("Panel/Button1"))
        {
            Button okButton = _popupObject.transform.Find("Panel/Button1").GetComponent<Button>();
            if (_popupObject.transform.Find("Panel/Button2"))
            {
                // Hiding Button2 leaves OK as the only way out of this popup.
                _popupObject.transform.Find("Panel/Button2").gameObject.SetActive(false);
            }

            // The click shows the loading screen with ship hint 2, re-enables the common HUD
            // canvas, unloads unused assets, and starts loading ShipView asynchronously before
            // closing the popup.
            okButton.onClick.AddListener(() =>
            {
                SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC);
                MainDriver.Instance().sceneLoading = Const.SCENE.ShipView.ToString();
                MainDriver.Instance().enableLoading(true, true);
                Hud.Instance().enableCommonHudCanvas(true);
                Resources.UnloadUnusedAssets();
                MainDriver.Instance().setLoadingHint(2);// Ship
                SceneManager.LoadSceneAsync(Const.SCENE.ShipView.ToString());
                // The tutorial is moved to TutorialDestroy and marked not available to finish once
                // the scene change has been started.
                TutorialStateMachine tsm = MainDriver.Instance()._tutManager._tutorialGO.GetComponent<TutorialStateMachine>();
                tsm.ChangeState<TutorialDestroy>();
                tsm.isAvailabletoFinish = false;
                Destroy();
            });
        }
    }

    /// <summary>
    /// Builds the "AlertwithResource" popup listing each positive cost in its own row and sets up
    /// the store button. If the player's collectible dilithium covers the converted cost and no
    /// dilithium is asked for, the store button buys the shortfall. Otherwise it sends the player
    /// to the dilithium store tab. _callback runs only after a successful quick buy.
    /// </summary>
    public void CreateResourcePopUp(string description_key, int command = 0, int research = 0, int power = 0, int dilithium = 0, bool isPoor = false,
                                                        string stringToAppend = "", int xp = 0, int probe = 0, Action _callback = null)
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POP_UP);
        if (_popupObject != null)
            return;

        if (SceneManager.GetActiveScene().name == Const.SCENE.AwayMission.ToString())
        {
            AMManager.Instance().enableButtons(false);
        }

        SetPopupExistsStatus(true);

        _popupObject = Instantiate(Resources.Load("Prefabs/Common/AlertwithResource")) as GameObject;
        // The cost rows already exist inside this scroll content; they are switched on one by one
        // below rather than instantiated.
        GameObject scrollViewContent = _popupObject.transform.Find("Panel/CostPanel/Scroll View/Viewport/Content").gameObject;
        _popupObject.transform.SetParent(this.transform, false);

        Vector3 popUpLocalPos = new Vector3(0.0f, 0.0f, 0.0f);
        _popupObject.GetComponent<RectTransform>().localPosition = popUpLocalPos;
        _popupObject.transform.localScale = Vector3.one;

        if (TweenAnimationManager.Instance() != null)
            TweenAnimationManager.Instance().PopUpIncoming(_popupObject.transform.GetChild(1).transform);

        Text titleText = _popupObject.transform.Find("Panel/titleText").GetComponent<Text>();
        titleText.text = LocalizationManager.Instance.GetText("UI_ALERT");

        Text costText = _popupObject.transform.Find("Panel/CostPanel/Text").GetComponent<Text>();
        costText.text = LocalizationManager.Instance.GetText("YOU_NEED");
        
        // When the description lookup is empty, descText is set from that empty result and
        // stringToAppend is not added.
        Text descText = _popupObject.transform.Find("Panel/descText").GetComponent<Text>();
        string sDescription = LocalizationManager.Instance.GetText(description_key);
        if (string.IsNullOrEmpty(sDescription))
        {
            descText.text = sDescription;
        }
        else
        {
            descText.text = LocalizationManager.Instance.GetText(description_key) + stringToAppend;
            LocalizationManager.Instance.AddText(descText, description_key);
        }

        // When isPoor is false, the label reads the plain cost, the store button is hidden and
        // Button1 is shown. When isPoor is true, the prefab's own button visibility stays as it
        // is.
        if (isPoor == false)
        {
            costText.text = LocalizationManager.Instance.GetText("UI_COST");
            _popupObject.transform.Find("Panel/StoreButton").gameObject.SetActive(false);
            _popupObject.transform.Find("Panel/Button1").gameObject.SetActive(true);
        }

        // Each resource row is shown only for an amount above zero; zero or negative amounts leave
        // that row hidden.
        if (command > 0)
        {
            GameObject commandPanel = scrollViewContent.transform.Find("command").gameObject;
            commandPanel.SetActive(true);
            commandPanel.transform.Find("commandText").GetComponent<Text>().text = command.ToString();
            commandPanel.transform.SetParent(scrollViewContent.transform, false);
        }
        if (research > 0)
        {
            GameObject researchPanel = scrollViewContent.transform.Find("research").gameObject;
            researchPanel.SetActive(true);
            researchPanel.transform.Find("researchText").GetComponent<Text>().text = research.ToString();
            researchPanel.transform.SetParent(scrollViewContent.transform, false);
        }
        if (power > 0)
        {
            GameObject powerPanel = scrollViewContent.transform.Find("power").gameObject;
            powerPanel.SetActive(true);
            powerPanel.transform.Find("powerText").GetComponent<Text>().text = power.ToString();
            powerPanel.transform.SetParent(scrollViewContent.transform, false);
        }
        if (dilithium > 0)
        {
            GameObject dilithiumPanel = scrollViewContent.transform.Find("dilithium").gameObject;
            dilithiumPanel.SetActive(true);
            dilithiumPanel.transform.Find("dilithiumText").GetComponent<Text>().text = dilithium.ToString();
            dilithiumPanel.transform.SetParent(scrollViewContent.transform, false);
        }
        if(xp > 0)
        {
            GameObject xpPanel = scrollViewContent.transform.Find("xp").gameObject;
            xpPanel.SetActive(true);
            xpPanel.transform.Find("xpText").GetComponent<Text>().text = xp.ToString();
            xpPanel.transform.SetParent(scrollViewContent.transform, false);
        }

        if(probe > 0)
        {
            GameObject probePanel = scrollViewContent.transform.Find("probe").gameObject;
            probePanel.SetActive(true);
            probePanel.transform.Find("probeText").GetComponent<Text>().text = probe.ToString();
            probePanel.transform.SetParent(scrollViewContent.transform, false);
        }

        // Converts the command, research and power amounts into one dilithium price for the
        // quick-buy option.
        ResourceToDilithiumConversion conversion = new ResourceToDilithiumConversion();
        Button storeButton = Instance()._popupObject.transform.Find("Panel/StoreButton").GetComponent<Button>();
        _popupObject.transform.Find("Panel/StoreButton/Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("BUY_BUTTON");

        int resourceDilithium = conversion.GetDilithiumFromResources(command, research, power); 
         // Quick buy is offered only when the price fits within the HUD's collectible dilithium
         // and the popup asks for no dilithium. For example, a price of 40 against 100 collectible
         // qualifies, but any positive dilithium amount forces the store branch.
         if (resourceDilithium <= Hud.Instance()._CollectibleDilithium && dilithium == 0)
        {
            Instance()._popupObject.transform.Find("Panel/StoreButton/Cost/Text").GetComponent<Text>().text = resourceDilithium.ToString();
            // With a cost badge shown, the button label is moved left and resized to leave room
            // for it.
            _popupObject.transform.Find("Panel/StoreButton/Text").GetComponent<RectTransform>().anchoredPosition = new Vector2(-105.0f, 0.0f);
            _popupObject.transform.Find("Panel/StoreButton/Text").GetComponent<RectTransform>().sizeDelta = new Vector2(195.0f,115.0f);

            storeButton.onClick.RemoveAllListeners();
            storeButton.onClick.AddListener(() =>
            {
                // The popup closes before the storage check, so the "INCREASE_STORAGE" alert can
                // be built as the new current popup.
                Instance().Destroy();
                // Buying is refused when the bought command, research and power would not fit the
                // player's storage.
                if (!STGameManager.Instance().HaveEnoughStorage(command, research, power))
                {
                    Instance().CreateAlertWithOneButton("ALERT_TITLE", "INCREASE_STORAGE", "COMMON_OK");
                }
                else
                {
                    // The quick-buy analytics event records the player level, the dilithium spent
                    // and the description key as the purpose.
                    Dictionary<string, System.Object> _params = new Dictionary<string, System.Object>() {
                                        {"Current_level", Hud.Instance()._currentLevel},
                                        {"Dilithium", resourceDilithium},
                                        {"Purpose", description_key}
                    };
                    STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.Quick_Buy, _params);
                    // Adds the bought resources and subtracts the dilithium price in a single HUD
                    // update.
                    Hud.Instance().UpdateResources(command, research, power, -resourceDilithium, false, false, false, true, true);
                    if (_callback != null)
                    {
                        _callback();
                    }
                }
            });
        }
        else/// ONLY GOTO STORE
        {
            // The label says "go to store" when the shop is closed and "buy dilithium" when it is
            // already open.
            if (!Hud.Instance().go_Shop.activeInHierarchy)
            {
                _popupObject.transform.Find("Panel/StoreButton/Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("GOTO_STORE");
            }
            else
            {
                _popupObject.transform.Find("Panel/StoreButton/Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("BUY_DILITHIUM");
            }
            _popupObject.transform.Find("Panel/StoreButton/Cost").gameObject.SetActive(false);
            // The click logs the same quick-buy event without a price, opens the shop if needed,
            // switches it to the dilithium tab, then closes this popup.
            storeButton.onClick.AddListener(() =>
            {
                Dictionary<string, System.Object> _params = new Dictionary<string, System.Object>() {
                                    {"Current_level", Hud.Instance()._currentLevel},
                                    {"Purpose", description_key}
                };
                STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.Quick_Buy, _params);
                // The second check runs after ShowShop, so a shop that was closed is also switched
                // to the dilithium tab in the same click.
                if (Hud.Instance().go_Shop != null && !Hud.Instance().go_Shop.activeInHierarchy)
                {
                    Hud.Instance().ShowShop();
                }
                if (Hud.Instance().go_Shop != null && Hud.Instance().go_Shop.activeInHierarchy)
                {
                    Hud.Instance().go_Shop.GetComponent<ShopController>().OnStoreToggleClick("dilithium");
                }
                Destroy(0, null);
            });
        }

        // Both Button1 and Button2 only close the popup; Button2 is kept as the negative action.
        Button okButton = _popupObject.transform.Find("Panel/Button1").GetComponent<Button>();
        Button closeButton = _popupObject.transform.Find("Panel/Button2").GetComponent<Button>();

        okButton.onClick.RemoveAllListeners();
        okButton.onClick.AddListener(() =>
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC);
            Destroy();
        });

        closeButton.onClick.RemoveAllListeners();
        closeButton.onClick.AddListener(() =>
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC);
            Destroy();
        });

        // Set after setup so the instance carries the prefab name rather than the default clone
        // name.
        _popupObject.name = "AlertwithResource";

        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POP_UP);

        negativeActionButton = closeButton;
    }

    /// <summary>
    /// Instantiates the probe purchase prefab under this object and hands it back to the caller. It
    /// does not touch _popupObject or the popup-exists flag, so the caller owns its setup and
    /// closing.
    /// </summary>
    public GameObject CreateResourceProbePurchasePopUp(string title, string description)
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POP_UP);

        string prefabName = "ProbePopup";
        objectPopUp = Instantiate(Resources.Load("Prefabs/Common/" + prefabName), this.transform, false) as GameObject;
  
        return objectPopUp;
    }

    /// <summary>
    /// One-button alert that replaces any current popup at once rather than waiting for a close
    /// tween. The OK button runs FBLoginPopUpAction when given and then closes; Button2 closes and
    /// becomes the negative action.
    /// </summary>
    public void CreateAlertWithOneButton(string title_key, string description_key, string buttonName = "OK", Action FBLoginPopUpAction = null, bool isFBLoginOnlevelUpAlert = false)
    {
        // The old popup is destroyed immediately and the field is nulled so the guard inside
        // CreatePopUp lets the new alert through.
        if (_popupObject)
        {
            Destroy(_popupObject);
            SetPopupExistsStatus(false);
            _popupObject = null;
        }
        if (isFBLoginOnlevelUpAlert)
        {
            // Code 5 loads the FB login prefab and parents it inside the level-up popup; that
            // prefab's Button3 is then hidden.
            CreatePopUp(5, title_key, description_key, buttonName, string.Empty, string.Empty, Hud.Instance().GetComponent<LevelUpUI>().levelUpPopup);
            Button Button3 = _popupObject.transform.Find("Panel/Button3").GetComponent<Button>();
            Button3.gameObject.SetActive(false);
        }
        else
        {
            CreatePopUp(1, title_key, description_key, buttonName, string.Empty, string.Empty);
        }

        // CreatePopUp removed this button's listeners, so this is its only handler.
        Button okButton = _popupObject.transform.Find("Panel/Button1").GetComponent<Button>();
        okButton.onClick.RemoveAllListeners();
        okButton.onClick.AddListener(() =>
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
            TweenAnimationManager.Instance().ButtonFeedback(okButton.transform, Vector3.one, Vector3.one * 0.8f);
            if (isFBLoginOnlevelUpAlert && FBLoginPopUpAction != null)
            {
                FBLoginPopUpAction();
                Destroy();
            }
            else if (FBLoginPopUpAction != null)
            {
                FBLoginPopUpAction();
                Destroy();
            }
            else
            {
                Destroy();
            }
        });

        Button closeButton = _popupObject.transform.Find("Panel/Button2").GetComponent<Button>();
        closeButton.onClick.RemoveAllListeners();
        closeButton.onClick.AddListener(() =>
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE);
            TweenAnimationManager.Instance().ButtonFeedback(closeButton.transform, Vector3.one, Vector3.one * 0.8f);
            Destroy();
        });
        negativeActionButton = closeButton;
    }

    /// <summary>
    /// One-button alert shown after a spin; its OK button may recompute spin odds before closing.
    /// </summary>
    public void CreateAlertWithOneButtonSpin(string title_key, string description_key, string buttonName = "OK")
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POP_UP);
        // Destroy() is called here only to start closing the old popup. The earlier reference is
        // then cleared so that CreatePopUp builds the new alert.
        Destroy();
        _popupObject = null;
        CancelInvoke("delayFine");
        CreatePopUp(1, title_key, description_key,buttonName, string.Empty, string.Empty);

        Button okButton = _popupObject.transform.Find("Panel/Button1").GetComponent<Button>();
        okButton.onClick.RemoveAllListeners();
        okButton.onClick.AddListener(() =>
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
            TweenAnimationManager.Instance().ButtonFeedback(okButton.transform, Vector3.one, Vector3.one * 0.8f);
            // Spin probability is recomputed only when no video-reward source is pending and the
            // HUD's quark object has children; the source is then reset to NONE in every case.
            if (PlacementVideoReward.Instance().sourceType.Equals(RewardScreenType.NONE) && Hud.Instance().go_QuarkObject != null && Hud.Instance().go_QuarkObject.transform.childCount > 0)
            {
                Hud.Instance().SetSpinProbability();
            }
            PlacementVideoReward.Instance().sourceType = RewardScreenType.NONE;
            Destroy();
        });

        Button closeButton = _popupObject.transform.Find("Panel/Button2").GetComponent<Button>();
        closeButton.onClick.RemoveAllListeners();
        closeButton.onClick.AddListener(() =>
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE);
            TweenAnimationManager.Instance().ButtonFeedback(closeButton.transform, Vector3.one, Vector3.one * 0.8f);
            Destroy();
        });

        negativeActionButton = closeButton;
    }

    /// <summary>
    /// Shows the spin-wheel rewards popup. For a paid spin, each passed amount is treated as
    /// already including the bonus. It is split into a base value and a bonus shown as "+N
    /// (BONUS)". For example, with a bonus factor of 2, a passed 300 becomes a base of 150 and a
    /// bonus of 150, shown as "150+150 (BONUS)".
    /// </summary>
    public void CreateResourcePopUpForSpinWheel(int command = 0, int research = 0, int power = 0, int dilithium = 0, int xp = 0,int probe = 0)
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POP_UP);
        if (_popupObject != null)
            return;

        SetPopupExistsStatus(true);

        _popupObject = Instantiate(Resources.Load("Prefabs/Common/RewardsPopup")) as GameObject;
        _popupObject.transform.SetParent(this.transform, false);  
        GameObject scrollViewContent = _popupObject.transform.Find("Panel/RewardsPanel").gameObject;
        // Paid spins use the separate bonus rewards panel; only the chosen panel is activated.
        if (Hud.Instance().isPaidSpin)
        {
            scrollViewContent = _popupObject.transform.Find("Panel/RewardsPanelBonus").gameObject;
        }
        scrollViewContent.SetActive(true);
        if (TweenAnimationManager.Instance() != null)
            TweenAnimationManager.Instance().PopUpIncoming(_popupObject.transform.GetChild(1).transform);

        Text titleText = _popupObject.transform.Find("Panel/titleText").GetComponent<Text>();
        titleText.text = LocalizationManager.Instance.GetText("CONGRATULATION_TITLE");
        Text rewardsTitleText = _popupObject.transform.Find("Panel/rewardsTitleText").GetComponent<Text>();
        rewardsTitleText.text = string.Empty;
        Text descText = _popupObject.transform.Find("Panel/descText").GetComponent<Text>();
        descText.text = LocalizationManager.Instance.GetText("WIN_TITLE");

        if (command > 0)
        {
            GameObject commandPanel = scrollViewContent.transform.Find("command").gameObject;
            commandPanel.SetActive(true);
            if (Hud.Instance().isPaidSpin)
            {
                // The amount is divided back by the bonus factor to get the base, and the bonus is
                // the base times the factor minus one. A zero bonus prints no suffix.
                command = Mathf.RoundToInt(command / Hud.Instance().paidSpinBonusPercentage);
                int bonus = Mathf.RoundToInt(command * (Hud.Instance().paidSpinBonusPercentage - 1.0f));
                commandPanel.transform.Find("commandText").GetComponent<Text>().text = command.ToString() + AddedBonusString(bonus);
            }
            else
            {
                commandPanel.transform.Find("commandText").GetComponent<Text>().text = command.ToString();
            }
            commandPanel.transform.SetParent(scrollViewContent.transform, false);
        }
        if (research > 0)
        {
            GameObject researchPanel = scrollViewContent.transform.Find("research").gameObject;
            researchPanel.SetActive(true);
            if (Hud.Instance().isPaidSpin)
            {
                research = Mathf.RoundToInt(research / Hud.Instance().paidSpinBonusPercentage);
                int bonus = Mathf.RoundToInt(research * (Hud.Instance().paidSpinBonusPercentage - 1.0f));
                researchPanel.transform.Find("researchText").GetComponent<Text>().text = research.ToString() + AddedBonusString(bonus);
            }
            else
            {
                researchPanel.transform.Find("researchText").GetComponent<Text>().text = research.ToString();
            }
            researchPanel.transform.SetParent(scrollViewContent.transform, false);
        }
        if (power > 0)
        {
            GameObject powerPanel = scrollViewContent.transform.Find("power").gameObject;
            powerPanel.SetActive(true);
            if (Hud.Instance().isPaidSpin)
            {
                power = Mathf.RoundToInt(power / Hud.Instance().paidSpinBonusPercentage);
                int bonus = Mathf.RoundToInt(power * (Hud.Instance().paidSpinBonusPercentage - 1.0f));
                powerPanel.transform.Find("powerText").GetComponent<Text>().text = power.ToString() + AddedBonusString(bonus);
            }
            else
            {
                powerPanel.transform.Find("powerText").GetComponent<Text>().text = power.ToString();
            }
            powerPanel.transform.SetParent(scrollViewContent.transform, false);
        }
        if (dilithium > 0)
        {
            GameObject dilithiumPanel = scrollViewContent.transform.Find("dilithium").gameObject;
            dilithiumPanel.SetActive(true);
            if (Hud.Instance().isPaidSpin)
            {
                dilithium = Mathf.RoundToInt(dilithium / Hud.Instance().paidSpinBonusPercentage);
                // Dilithium rounds its bonus up with CeilToInt, where command, research, power and
                // xp round to the nearest whole number.
                int bonus = Mathf.CeilToInt(dilithium * (Hud.Instance().paidSpinBonusPercentage - 1.0f));
                dilithiumPanel.transform.Find("dilithiumText").GetComponent<Text>().text = dilithium.ToString() + AddedBonusString(bonus);
            }
            else
            {
                dilithiumPanel.transform.Find("dilithiumText").GetComponent<Text>().text = dilithium.ToString();
            }
            dilithiumPanel.transform.SetParent(scrollViewContent.transform, false);
        }
        if (xp > 0)
        {
            GameObject xpPanel = scrollViewContent.transform.Find("xp").gameObject;
            xpPanel.SetActive(true);
            if (Hud.Instance().isPaidSpin)
            {
                xp = Mathf.RoundToInt(xp / Hud.Instance().paidSpinBonusPercentage);
                int bonus = Mathf.RoundToInt(xp * (Hud.Instance().paidSpinBonusPercentage - 1.0f));
                xpPanel.transform.Find("xpText").GetComponent<Text>().text = xp.ToString() + AddedBonusString(bonus);
            }
            else
            {
                xpPanel.transform.Find("xpText").GetComponent<Text>().text = xp.ToString();
            }
            xpPanel.transform.SetParent(scrollViewContent.transform, false);
        }

        if (probe > 0)
        {
            GameObject probePanel = scrollViewContent.transform.Find("probe").gameObject;
            probePanel.SetActive(true);
            if (Hud.Instance().isPaidSpin)
            {
                probe = Mathf.RoundToInt(probe / Hud.Instance().paidSpinBonusPercentage);
                // Probe also rounds its bonus up, like dilithium.
                int bonus = Mathf.CeilToInt(probe * (Hud.Instance().paidSpinBonusPercentage - 1.0f));
                probePanel.transform.Find("probeText").GetComponent<Text>().text = probe.ToString() + AddedBonusString(bonus);
            }
            else
            {
                probePanel.transform.Find("probeText").GetComponent<Text>().text = probe.ToString();
            }
            probePanel.transform.SetParent(scrollViewContent.transform, false);
        }
    }

    /// <summary>
    /// Returns the suffix only for a positive bonus, for example 50 gives "+50 (BONUS)" and 0 gives
    /// an empty string.
    /// </summary>
    private string AddedBonusString(int bonus)
    {
        return bonus > 0 ? "+" + bonus.ToString() + " (BONUS)" : string.Empty;
    }

    /// <summary>
    /// Confirm popup for buying a resource pack from the shop, built on the three-button prefab
    /// with Button3 hidden. Yes charges the pack cost and grants the pack's resource; Cancel only
    /// closes.
    /// </summary>
    public void CreateAlertWithOneButtonShopResource(string title_key, string description_key, string buttonName, ShopItem shopItem)
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POP_UP);
        Destroy();
        _popupObject = null;
        CancelInvoke("delayFine");
        CreatePopUp(3, title_key, description_key, "ALERT_YES", "UI_CANCEL", string.Empty);

        Button okButton = _popupObject.transform.Find("Panel/Button1").GetComponent<Button>();
        okButton.onClick.RemoveAllListeners();
        okButton.onClick.AddListener(() =>
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC);
            TweenAnimationManager.Instance().ButtonFeedback(okButton.transform, Vector3.one, Vector3.one * 0.8f);
            // Only command, research and power packs are handled; any other resource type just
            // closes the popup without charging.
            switch (shopItem.shopItemDetail.resourceType)
            {
                case ShipView.RESOURCE.COMMAND:
                    // packCost is parsed from its string form with int.Parse and charged through
                    // the dilithium slot. The second call adds resourceValue into the slot
                    // matching the type, then the icon flies from the shop item to the HUD.
                    Hud.Instance().UpdateResources(0, 0, 0, int.Parse(shopItem.shopItemDetail.packCost), true, false, false, true, true);
                    Hud.Instance().UpdateResources(shopItem.shopItemDetail.resourceValue, 0, 0, 0, false, false, true, true, false);
                    Hud.Instance().MoveResourceIconToHUD(shopItem.shopItemDetail.resourceType, shopItem.icon.transform.position);
                    break;
                case ShipView.RESOURCE.RESEARCH:
                    Hud.Instance().UpdateResources(0, 0, 0, int.Parse(shopItem.shopItemDetail.packCost), true, false, false, true, true);
                    Hud.Instance().UpdateResources(0, shopItem.shopItemDetail.resourceValue, 0, 0, false, false, true, true, false);
                    Hud.Instance().MoveResourceIconToHUD(shopItem.shopItemDetail.resourceType, shopItem.icon.transform.position);
                    break;
                case ShipView.RESOURCE.POWER:
                    Hud.Instance().UpdateResources(0, 0, 0, int.Parse(shopItem.shopItemDetail.packCost), true, false, false, true, true);
                    Hud.Instance().UpdateResources(0, 0, shopItem.shopItemDetail.resourceValue, 0, false, false, true, true, false);
                    Hud.Instance().MoveResourceIconToHUD(shopItem.shopItemDetail.resourceType, shopItem.icon.transform.position);
                    break;
            }
            Destroy();
        });

        Button closeButton = _popupObject.transform.Find("Panel/Button2").GetComponent<Button>();
        Button Button3 = _popupObject.transform.Find("Panel/Button3").GetComponent<Button>();

        closeButton.onClick.RemoveAllListeners();
        closeButton.onClick.AddListener(() =>
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC);
            TweenAnimationManager.Instance().ButtonFeedback(closeButton.transform, Vector3.one, Vector3.one * 0.8f);
            Destroy();
        });

        negativeActionButton = closeButton;
        Button3.gameObject.SetActive(false);
    }

    /// <summary>
    /// Opens the player-name prompt. The Continue button passes the input field's text to
    /// assignPlayerName, and the popup stays open until the name is accepted.
    /// </summary>
    public void CreateInputPlayerName()
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POP_UP);
        _popupObject = Instantiate(Resources.Load("Prefabs/Common/GetPlayerName")) as GameObject;
        _popupObject.transform.SetParent(this.transform, false);

        Vector3 popUpLocalPos = new Vector3(0.0f, 0.0f, 0.0f);
        _popupObject.GetComponent<RectTransform>().localPosition = popUpLocalPos;
        _popupObject.transform.localScale = Vector3.one;

        Button okButton = _popupObject.transform.Find("Continue").GetComponent<Button>();
        okButton.onClick.RemoveAllListeners();
        okButton.onClick.AddListener(() =>
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC);
            TweenAnimationManager.Instance().ButtonFeedback(okButton.transform, Vector3.one, Vector3.one * 0.8f);
            assignPlayerName(_popupObject.transform.Find("PopUpBG/InputField/Text").GetComponent<Text>());
        });
    }
    /// <summary>
    /// Rejects names shorter than five characters after trimming. For example, "  abc " trims to 3
    /// and shows the warning. An accepted name is stored and shown untrimmed, and the popup closes.
    /// </summary>
    public void assignPlayerName(Text textName)
    {
        if (textName.text.Trim().Length < 5)
        {
            // Cancelling the pending hide first restarts the 2-second warning timer on repeated
            // taps.
            CancelInvoke("createText");
            _popupObject.transform.Find("Text").gameObject.SetActive(true);
            Invoke("createText",2);
        }
        else
        {
            Hud.Instance().enableCommonHudCanvas(true);
            Destroy();
            FBOnlineGameplayHandler.Instance().localPlayerName = textName.text;
            Hud.Instance().SetPlayerName(textName.text);
        }
    }
    /// <summary>
    /// Invoked two seconds after a rejected name to hide the warning text again.
    /// </summary>
    private void createText()
    {
        _popupObject.transform.Find("Text").gameObject.SetActive(false);
    }

    /// <summary>
    /// Builds the challenge panel for an interactive item. The left side is always filled. The
    /// right side, with its own success chance, button and action-point costs, is filled only for
    /// SINGLE_TASK. Headings are coloured by the trimmed, upper-cased task title: COMBAT yellow,
    /// ENGINEERING red, DIPLOMACY white, anything else blue.
    /// </summary>
    public void createInteractivePopUpCommon(string title, string topDesc, string leftTitle, string rightTitle, 
        string leftDesc, string rightDesc,
        Sprite deviceImage, PlayerStateMachine psm,
        string leftBtnName,string rightBtnName,
        int costForLeftTask, int costForRightTask,
        int successRateLeft, int successRight,
        int popupType)
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POP_UP);
        if (_popupObject != null)
            return;

        SetPopupExistsStatus(true);
        string prefabName = string.Empty;
        // Each task type loads its own prefab from the Loader folder; the instance is always named
        // "ChallengePopup".
        if (popupType == (int)TaskType.DUAL_TASK)
            prefabName = "InitiatePanel Single";
        else if (popupType == (int)TaskType.SINGLE_TASK)
            prefabName = "InitiatePanel New";
        _popupObject = Instantiate(Resources.Load("Prefabs/Loader/" + prefabName)) as GameObject;
        _popupObject.name = "ChallengePopup";
        _popupObject.transform.SetParent(this.transform, false);

        _popupObject.GetComponent<RectTransform>().localPosition = Vector3.zero;
        _popupObject.GetComponent<RectTransform>().localScale = Vector3.one;

        // Unlike the alert prefabs, this popup is tweened in as a whole rather than by its child
        // at index 1.
        if (TweenAnimationManager.Instance() != null)
            TweenAnimationManager.Instance().PopUpIncoming(_popupObject.transform);

        _popupObject.transform.Find("Panel/InteractiveItem/Title").GetComponent<Text>().text = title;
        _popupObject.transform.Find("Panel/InteractiveItem/TopDesc").GetComponent<Text>().text = LocalizationManager.Instance.GetText(topDesc);
        LocalizationManager.Instance.AddText(_popupObject.transform.Find("Panel/InteractiveItem/TopDesc").GetComponent<Text>(), topDesc);
        Image deviceImg = _popupObject.transform.Find("Panel/InteractiveItem/Image").GetComponent<Image>();
        deviceImg.sprite = deviceImage;
        deviceImg.SetNativeSize();
        // SetNativeSize first takes the sprite's own pixel size, then the image is scaled up 2.5
        // times.
        deviceImg.transform.localScale = Vector3.one * 2.5f;

        Color subTitleColor = Color.blue;
        if (rightTitle.Trim().ToUpper().Equals("COMBAT"))
        {
            subTitleColor = Color.yellow;
        }
        else if (rightTitle.Trim().ToUpper().Equals("ENGINEERING"))
        {
            subTitleColor = Color.red;
        }
        else if (rightTitle.Trim().ToUpper().Equals("DIPLOMACY"))
        {
            subTitleColor = Color.white;
        }
        else
        {
            subTitleColor = Color.blue;
        }

        // With no state machine passed, the current player's one is used when a player object
        // exists.
        if (psm == null && PlayerManager.Instance().currentPlayerGO != null)
        {
            psm = PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>();
        }

        string colorToShow = "white";
        if (popupType == (int)TaskType.SINGLE_TASK)
        {
            // Creates right panel for challenge popup
            if (successRight >= 80)
            {
                colorToShow = "green";
            }
            else if (successRight > 49 && successRight < 80)
            {
                colorToShow = "yellow";
            }
            else
            {
                colorToShow = "red";
            }
            _popupObject.transform.Find("Panel/SubPanel_2/SuccessChance").GetComponent<Text>().text = LocalizationManager.Instance.GetText("UI_CHANCE_OF_SUCCESS") + ": <color="+colorToShow+">" + successRight + "%</color>";
            _popupObject.transform.Find("Panel/SubPanel_2/InitiateButton/text").GetComponent<Text>().text = LocalizationManager.Instance.GetText(rightBtnName);
            LocalizationManager.Instance.AddText(_popupObject.transform.Find("Panel/SubPanel_2/InitiateButton/text").GetComponent<Text>(), rightBtnName);
            _popupObject.transform.Find("Panel/SubPanel_2/Desc").GetComponent<Text>().text = "\"" + LocalizationManager.Instance.GetText(rightDesc) + "\"";
            LocalizationManager.Instance.AddText(_popupObject.transform.Find("Panel/SubPanel_2/Desc").GetComponent<Text>(), rightDesc);
            _popupObject.transform.Find("Panel/SubPanel_2/SubPanelTitle/Heading").GetComponent<Text>().color = subTitleColor;
            _popupObject.transform.Find("Panel/SubPanel_2/SubPanelTitle/Heading").GetComponent<Text>().text = LocalizationManager.Instance.GetText("UI_" + rightTitle.ToUpper());
            LocalizationManager.Instance.AddText(_popupObject.transform.Find("Panel/SubPanel_2/SubPanelTitle/Heading").GetComponent<Text>(), "UI_" + rightTitle.ToUpper());

            // An empty right button key leaves that Initiate button visible but not interactable.
            if (string.IsNullOrEmpty(rightBtnName))
            {
                Button rightButton = _popupObject.transform.Find("Panel/SubPanel_2/InitiateButton").GetComponent<Button>();
                rightButton.interactable = false;
            }
        }

        // Creates left panel for challenge popup
        if (successRateLeft >= 80)
        {
            colorToShow = "green";
        }
        else if (successRateLeft > 49 && successRateLeft < 80)
        {
            colorToShow = "yellow";
        }
        else
        {
            colorToShow = "red";
        }
        if (leftTitle.Trim().ToUpper().Equals("COMBAT"))
        {
            subTitleColor = Color.yellow;
        }
        else if (leftTitle.Trim().ToUpper().Equals("ENGINEERING"))
        {
            subTitleColor = Color.red;
        }
        else if (leftTitle.Trim().ToUpper().Equals("DIPLOMACY"))
        {
            subTitleColor = Color.white;
        }
        else
        {
            subTitleColor = Color.blue;
        }
        _popupObject.transform.Find("Panel/SubPanel_1/SuccessChance").GetComponent<Text>().text = LocalizationManager.Instance.GetText("UI_CHANCE_OF_SUCCESS") + ": <color=" + colorToShow + ">" + successRateLeft + "%</color>";
        _popupObject.transform.Find("Panel/SubPanel_1/InitiateButton/text").GetComponent<Text>().text = LocalizationManager.Instance.GetText(leftBtnName);
        LocalizationManager.Instance.AddText(_popupObject.transform.Find("Panel/SubPanel_1/InitiateButton/text").GetComponent<Text>(), leftBtnName);
        _popupObject.transform.Find("Panel/SubPanel_1/Desc").GetComponent<Text>().text = "\"" + LocalizationManager.Instance.GetText(leftDesc) + "\"";
        LocalizationManager.Instance.AddText(_popupObject.transform.Find("Panel/SubPanel_1/Desc").GetComponent<Text>(), leftDesc);
        _popupObject.transform.Find("Panel/SubPanel_1/SubPanelTitle/Heading").GetComponent<Text>().color = subTitleColor;
        _popupObject.transform.Find("Panel/SubPanel_1/SubPanelTitle/Heading").GetComponent<Text>().text = LocalizationManager.Instance.GetText("UI_" +  leftTitle.ToUpper());
        LocalizationManager.Instance.AddText(_popupObject.transform.Find("Panel/SubPanel_1/SubPanelTitle/Heading").GetComponent<Text>(), "UI_" + leftTitle.ToUpper());

        
        Button closeButton = _popupObject.transform.Find("Panel/Close").GetComponent<Button>();
        closeButton.onClick.RemoveAllListeners();
        closeButton.onClick.AddListener(() =>
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC);
            // Closing returns the player info HUD to its original place, undoing
            // BringPlayerInfoHUDToFrontLayer at the end of this method.
            HUDUI.Instance().MovePlayeInfoHUDToOrigin();
            Destroy();
        });

        negativeActionButton = closeButton;
        // One action-point icon is created per unit of cost inside each side's scroll content.
        Transform leftTaskActionPointArea = _popupObject.transform.Find("Panel/SubPanel_1/Cost/Scroll View/Viewport/Content");
        createActionPoints(leftTaskActionPointArea, costForLeftTask);
        if (popupType == (int)TaskType.SINGLE_TASK)
        {
            Transform rightTaskActionPointArea = _popupObject.transform.Find("Panel/SubPanel_2/Cost/Scroll View/Viewport/Content");
            createActionPoints(rightTaskActionPointArea, costForRightTask);
        }

        HUDUI.Instance().BringPlayerInfoHUDToFrontLayer();
    }

    /// <summary>
    /// Instantiates noofActionPts copies of the ActionPointUI prefab, named ActionPoint1 to
    /// ActionPointN; zero or a negative count creates none.
    /// </summary>
    void createActionPoints(Transform apParent, int noofActionPts)
    {
        for (int i = 0; i < noofActionPts; ++i)
        {
            GameObject objActionPoint = Instantiate(Resources.Load("Prefabs/Common/ActionPointUI")) as GameObject;
            objActionPoint.name = "ActionPoint" + (i + 1);
            // This SetParent keeps world position, so the scale is reset to one on the next line.
            objActionPoint.transform.SetParent(apParent);
            objActionPoint.transform.localScale = Vector3.one;
        }
    }
    /// <summary>
    /// Toggles the science info panel animator: a state of -1 or 0 opens it (1), and any other
    /// state closes it (-1).
    /// </summary>
    public void scienceInfoButtonAction()
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC);
        sciPanelAnim.enabled = true;
        if (sciPanelAnim.GetInteger("scienceState") == -1 || sciPanelAnim.GetInteger("scienceState") == 0)
        {
            sciPanelAnim.SetInteger("scienceState", 1);
        }
        else
        {
            sciPanelAnim.SetInteger("scienceState", -1);
        }
    }
    /// <summary>
    /// Same toggle as the science panel, using the "enggState" parameter.
    /// </summary>
    public void engineeringInfoButtonAction()
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC);
        enggPanelAnim.enabled = true;
        if (enggPanelAnim.GetInteger("enggState") == -1 || enggPanelAnim.GetInteger("enggState") == 0)
        {
            enggPanelAnim.SetInteger("enggState", 1);
        }
        else
        {
            enggPanelAnim.SetInteger("enggState", -1);
        }
    }

    /// <summary>
    /// Closes the current popup. With the tween manager present, it tweens child 1 out over 0.15
    /// seconds, then destroys that popup and runs callback. Without it, the popup is destroyed
    /// after delayDestroy seconds. Either way, the popup-exists flag drops 0.2 seconds later.
    /// </summary>
    public void Destroy(float delayDestroy = 0, Action callback = null)
    {
        // The Image on this host object is switched off even when there is no popup to close.
        transform.GetComponent<Image>().enabled = false;
        if (_popupObject == null)
            return;

        if (TweenAnimationManager.Instance() != null)
        {
            // Capturing the popup lets the tween finish on the right object even if a new popup
            // has been assigned to _popupObject meanwhile.
            GameObject closingPopup = _popupObject;
            TweenAnimationManager.Instance().PopUpOutgoing(_popupObject.transform.GetChild(1).transform, 0.15f, () =>
            {
                Destroy(closingPopup);
                // The field is cleared only if it still points at the closing popup, so a popup
                // built during the tween is kept.
                if (_popupObject == closingPopup)
                    _popupObject = null;
                if (callback != null)
                    callback();
            });
        }
        else
        {
            Destroy(_popupObject, delayDestroy);
        }
        if (SceneManager.GetActiveScene().name ==  Const.SCENE.AwayMission.ToString())
            AMManager.Instance().enableAbortAndSkipTurnButtons(true);
        // Callers that build a new popup right away cancel this invoke so the new popup's flag is
        // not lowered.
        Invoke("delayFine", 0.2f);
    }

    /// <summary>
    /// Closes the officer popup held in _popupTraining. When the tween manager is present, the
    /// popup is hidden after the 0.15-second tween and destroyed after any remaining delay. For
    /// example, delayDestroy 0.5 destroys it 0.35 seconds after the tween ends. Any delay of 0.15
    /// or less destroys it at once.
    /// </summary>
    public void DestroyTrainingPopUp(float delayDestroy = 0, Action callback = null)
    {
        if (_popupTraining == null)
            return;
        _popupTraining.transform.GetComponent<Image>().enabled = false;

        if (TweenAnimationManager.Instance() != null)
        {
            GameObject closingPopup = _popupTraining;
            TweenAnimationManager.Instance().PopUpOutgoing(_popupTraining.transform.GetChild(1).transform, 0.15f, () =>
            {
                closingPopup.gameObject.SetActive(false);
                if (delayDestroy > 0.15f)
                {
                    Destroy(closingPopup, Mathf.Abs(0.15f - delayDestroy));
                }
                else
                {
                    Destroy(closingPopup);
                }
                if (_popupTraining == closingPopup)
                    _popupTraining = null;
                if (callback != null)
                    callback();
            });
        }
        if (SceneManager.GetActiveScene().name == Const.SCENE.AwayMission.ToString())
            AMManager.Instance().enableAbortAndSkipTurnButtons(true);
        Invoke("delayFine", 0.2f);
    }

    /// <summary>
    /// Replaces any officer popup with the "OfficerFound" prefab over the HUD's black background
    /// and fills it for the given officer code.
    /// </summary>
    public void ShowRevealedOfficerPopUp(string officerCode, bool newOfficer)
    {
        if (_popupTraining != null)
        {
            Destroy(_popupTraining);
            Invoke("delayFine", 0.2f);
            _popupTraining = null;
        }
        Hud.Instance().ShowBlackBg();
        _popupTraining = Instantiate(Resources.Load("Prefabs/AwayMission/OfficerFound")) as GameObject;
        _popupTraining.transform.SetParent(this.transform, false);
        _popupTraining.GetComponent<RectTransform>().localPosition = Vector3.zero;
        _popupTraining.GetComponent<RectTransform>().localScale = Vector3.one;

        // Also storing it as the current popup makes the alert guards and Destroy treat it as the
        // open popup.
        _popupObject = _popupTraining;


        officerPopUp = _popupTraining.GetComponent<OfficerPopUp>();
        officerPopUp.Init();
        officerPopUp.UpdateCloakedOfficerPopUp(officerCode, newOfficer);
    }

    /// <summary>
    /// Shows or updates the training-complete popup for an officer. The first call instantiates it
    /// and replaces any current popup; later calls reuse the same OfficerPopUp while the flag is
    /// set. Each call then checks the officer skill achievement and the training quest for the
    /// training code.
    /// </summary>
    public void ShowTrainedOfficerPopUp(string code, string trainingCode = "", int skillIncrease = 0)
    {
        SessionOfficerData sOD = SessionOfficerSavedData.Instance().getOfficerData(code);
        if (!isOfficerTrainingPopUpShowing)
        {
            _popupTraining = Instantiate(Resources.Load("Prefabs/AwayMission/CloakedOfficerPopUp")) as GameObject;
            _popupTraining.transform.SetParent(this.transform, false);
            _popupTraining.GetComponent<RectTransform>().localPosition = Vector3.zero;
            _popupTraining.GetComponent<RectTransform>().localScale = Vector3.one;
            if (_popupObject != null)
            {
                Destroy(_popupObject);
                SetPopupExistsStatus(false);
            }
            _popupObject = _popupTraining;
            officerPopUp = _popupTraining.GetComponent<OfficerPopUp>();
        }
        // The flag passed here is its value before this call, so the popup can tell a fresh open
        // from an update.
        officerPopUp.UpdateTrainingCompletePopUp(sOD, trainingCode,skillIncrease,isOfficerTrainingPopUpShowing);
        isOfficerTrainingPopUpShowing = true;

        // achievement - trained officers
        AchievementManager.Instance().CheckOfficerSkillAchievement(trainingCode, skillIncrease);

        // quest training
        QuestManager.Instance().TrainingQuest(trainingCode);
    }
    /// <summary>
    /// Replaces any current popup at once, clears the HUD's other popups, and shows the
    /// construction-complete popup with the ship's stats and sprite.
    /// </summary>
    public void ShowShipReadyPopUp(ShipSessionData shipData, string desc, Sprite shipSprite)
    {
        if (_popupObject)
        {
            Destroy(_popupObject);
            SetPopupExistsStatus(false);
            _popupObject = null;
        }

        Hud.Instance().ClearAllPopUp();
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POP_UP);

        _popupObject = Instantiate(Resources.Load("Prefabs/FleetSetUp/ConstructionCompletePopup")) as GameObject;
        _popupObject.transform.SetParent(this.transform, false);

        _popupObject.GetComponent<RectTransform>().localPosition = Vector3.zero; ;
        _popupObject.GetComponent<RectTransform>().localScale = Vector3.one;
        _popupObject.transform.Find("Panel/titleText").GetComponent<Text>().text = LocalizationManager.Instance.GetText("SHIP_CONSTRUCTED");
        LocalizationManager.Instance.AddText(_popupObject.transform.Find("Panel/titleText").GetComponent<Text>(), "SHIP_CONSTRUCTED");
        // The description is looked up as a key but not registered with LocalizationManager,
        // unlike the title above it.
        _popupObject.transform.Find("Panel/DescText").GetComponent<Text>().text = LocalizationManager.Instance.GetText(desc);
        _popupObject.GetComponent<ShipStatsUI>().SetShipStats(shipData, shipSprite);
    }

    /// <summary>
    /// Instantiates the progress rewards prefab under this object and returns it; like the probe
    /// popup, it stays outside the _popupObject guard and the flag.
    /// </summary>
    public GameObject CreateProgressRewardPopUp()
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POP_UP);
        string prefabName = "ProgressRewardsPopup";

        _popupProgressRewards = Instantiate(Resources.Load("Prefabs/System/" + prefabName), this.transform, false) as GameObject;
        
        return _popupProgressRewards;
    }

    /// <summary>
    /// Called by Invoke 0.2 seconds after a close to lower the shared popup-exists flag.
    /// </summary>
    void delayFine()
    {
        SetPopupExistsStatus(false);
    }

    public void SetPopupExistsStatus(bool status)
    {
        bIsPopUpExists = status;
    }

    /// <summary>
    /// Reports the shared flag, which lags a close by 0.2 seconds because of delayFine.
    /// </summary>
    public static bool IsPopupExists()
    {
        return bIsPopUpExists;
    }
}
