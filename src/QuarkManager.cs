/*
 * Drives a Unity panel that shows a spin wheel with a countdown to the next free spin, along with
 * rewarded-video and offer-wall buttons. OnEnable looks up child objects by path, localizes their
 * labels, hands several references to the Hud singleton and rewires the button listeners.
 * ShowSpinWheel then uses the reset time and Hud flags to decide whether the spin is free, bought
 * or paid, and Update redraws the countdown every frame. Four pairs of static methods cap rewarded
 * videos per day: each Check method loads a timestamp and a count from the session hashtable into
 * Hud fields and decides eligibility, and its UpdateValueOnRewarding partner raises the count,
 * rolls the window and saves through SessionCommon. ShowSpinWheel needs OnEnable to have run
 * first, because spinWheelBG is set there.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class QuarkManager : MonoBehaviour
{
    /// <summary>
    /// Wheel object that ShowSpinWheel re-parents under spinWheelBG and activates, and that
    /// CloseSpinWheel hides again.
    /// </summary>
    public GameObject go_spinWheel;

    /// <summary>
    /// Hud singleton cached lazily by ShowSpinWheel and reassigned by the bottom-bar button
    /// actions.
    /// </summary>
    private Hud hudInstance;

    /// <summary>
    /// Countdown label written by Update every frame; ShowSpinWheel replaces it with the Text found
    /// at SpinNowTimer/Timer.
    /// </summary>
    public Text timer = null;
    /// <summary>
    /// Update shows this object while a countdown is running and shows tapSpinObj once it reaches
    /// zero; only one of the two is active at a time.
    /// </summary>
    public GameObject nextSpinObj;
    public GameObject tapSpinObj;

    GameObject spinWheelBG;

    /// <summary>
    /// Its sprite switches to greenBG while counting down and to blueBG when a spin is ready.
    /// </summary>
    public Image timerParentImage;
    public Sprite greenBG;
    public Sprite blueBG;

    public Button spinWheelButton;
    /// <summary>
    /// Child "VideoAd 1", wired in OnEnable to ShowVideoAds.
    /// </summary>
    GameObject rewardButton;
    /// <summary>
    /// Child "VideoAd 2", wired in OnEnable to ShowOfferWall.
    /// </summary>
    GameObject offerWallButton;
    /// <summary>
    /// Animator on the spin button, enabled only when the spin can be pressed; ShowSpinWheel
    /// fetches it again if it is still null.
    /// </summary>
    Animator AnimatorOnSpinButton;

    Text offerWallText;
    Text videoAdText;

    Text nextspin;
    Text tapToSpin;

    /// <summary>
    /// Inspector-assigned labels that OnEnable copies one by one onto the Hud fields of the same
    /// names.
    /// </summary>
    public Text commandBaseValueText1, commandBaseValueText2, researchBaseValueText1, researchBaseValueText2, powerbaseValuetext1, powerbaseValuetext2, dilithiumBaseValueText, xpBaseValueText1, xpBaseValueText2, probeBaseValueText, officerBaseValueText;



    /// <summary>
    /// Loads the first-visit flag before OnEnable runs; the stored value must be a boxed bool for
    /// the cast below.
    /// </summary>
    void Awake()
    {
        // A missing entry counts as "not first time", so a fresh save with no tutorial record
        // skips the introduction.
        if (TutorialSessionSavedData.Instance().GetTutorialData("FIRSTTIMEQUARKVISIT") == null)
        {
            Hud.Instance().isQuarkVisitFirstTime = false;
        }
        else
        {
            Hud.Instance().isQuarkVisitFirstTime = (bool)TutorialSessionSavedData.Instance().GetTutorialData("FIRSTTIMEQUARKVISIT");
        }
    }

    /// <summary>
    /// Rebuilds every reference on each enable, since the objects it hands to Hud belong to this
    /// panel.
    /// </summary>
    void OnEnable()
    {
        Hud.Instance().BringPanelAhead(true);


        nextspin = this.gameObject.transform.Find("SpinNowTimer/NextSpin").GetComponent<Text>();
        tapToSpin = this.gameObject.transform.Find("SpinNowTimer/SpinNow").GetComponent<Text>();

        nextspin.text = LocalizationManager.Instance.GetText("UI_NEXT_SPIN");
        LocalizationManager.Instance.AddText(nextspin, "UI_NEXT_SPIN");
        tapToSpin.text = LocalizationManager.Instance.GetText("UI_TAP_TO_SPIN");
        LocalizationManager.Instance.AddText(tapToSpin, "UI_TAP_TO_SPIN");

        // SpinWheelBackground is a child of the Hud, not of this panel; ShowSpinWheel and
        // CloseSpinWheel toggle it.
        spinWheelBG = Hud.Instance().transform.Find("SpinWheelBackground").gameObject;

        // Hud's close button reference is set to the Spin-Wheel child, whose Button gets
        // CloseSpinWheel below.
        Hud.Instance().go_closeButton = this.gameObject.transform.Find("Spin-Wheel").gameObject;
        Hud.Instance().spinCostObject = this.gameObject.transform.Find("Spin-Wheel/CostIcon").gameObject;
        Hud.Instance().watchVideoToSpin = this.gameObject.transform.Find("Spin-Wheel/WatchVideo").gameObject;


        Text watch = Hud.Instance().watchVideoToSpin.gameObject.transform.Find("Dilithium/Dilithium#").GetComponent<Text>();
        watch.text = LocalizationManager.Instance.GetText("FREE_SPIN");
        LocalizationManager.Instance.AddText(watch, "FREE_SPIN");





        // Label inside the cost icon, stored on Hud so Hud can write the spin price.
        Hud.Instance().spinCosttext = this.gameObject.transform.Find("Spin-Wheel/CostIcon/Dilithium/Dilithium#").GetComponent<Text>();

        // Shares the inspector-assigned button with Hud, which ShowSpinWheel later reads back to
        // set interactability.
        Hud.Instance().SpinWheelButton = spinWheelButton;
        AnimatorOnSpinButton = Hud.Instance().SpinWheelButton.GetComponent<Animator>();

        rewardButton = this.gameObject.transform.Find("VideoAd 1").gameObject;
        offerWallButton = this.gameObject.transform.Find("VideoAd 2").gameObject;
        videoAdText = this.gameObject.transform.Find("VideoAd 1/Text").GetComponent<Text>();
        offerWallText = this.gameObject.transform.Find("VideoAd 2/Text").GetComponent<Text>();
        videoAdText.text = LocalizationManager.Instance.GetText("VIDEO_AD");
        LocalizationManager.Instance.AddText(videoAdText, "VIDEO_AD");
        // The offer-wall label reuses the VIDEO_AD key.
        offerWallText.text = LocalizationManager.Instance.GetText("VIDEO_AD");


        Hud.Instance().commandBaseValueText1 = commandBaseValueText1;
        Hud.Instance().commandBaseValueText2 = commandBaseValueText2;
        Hud.Instance().researchBaseValueText1 = researchBaseValueText1;
        Hud.Instance().researchBaseValueText2 = researchBaseValueText2;
        Hud.Instance().powerbaseValuetext1 = powerbaseValuetext1;
        Hud.Instance().powerbaseValuetext2 = powerbaseValuetext2;
        Hud.Instance().dilithiumBaseValueText = dilithiumBaseValueText;
        Hud.Instance().xpBaseValueText1 = xpBaseValueText1;
        Hud.Instance().xpBaseValueText2 = xpBaseValueText2;
        Hud.Instance().probeBaseValueText = probeBaseValueText;
        Hud.Instance().officerBaseValueText = officerBaseValueText;



        // Listeners are cleared before each add, so repeated enables leave exactly one handler per
        // button.
        Hud.Instance().go_closeButton.GetComponent<Button>().onClick.RemoveAllListeners();
        Hud.Instance().go_closeButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            CloseSpinWheel();
        });

        rewardButton.GetComponent<Button>().onClick.RemoveAllListeners();
        rewardButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            ShowVideoAds();
        });

        offerWallButton.GetComponent<Button>().onClick.RemoveAllListeners();
        offerWallButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            ShowOfferWall();
        });

        //hide the video buttons below the minimum level

        if (Hud.Instance()._currentLevel < Hud.Instance().MIN_LVL_TO_REWADVIDEO)
        {
            rewardButton.SetActive(false);
            offerWallButton.SetActive(false);
        }
        else
        {
            rewardButton.SetActive(true);
            offerWallButton.SetActive(true);
        }

        // True only when the saved flag read in Awake was true; IntroductionTextAndVO clears it,
        // so the intro plays once.
        if (Hud.Instance().isQuarkVisitFirstTime)
        {
            IntroductionTextAndVO();
        }

     
    }

    /// <summary>
    /// Plays the voice line and puts a tutorial popup under the Hud with the localized QUARK_VO
    /// text. The popup is destroyed after 6 seconds, or earlier when Continue is clicked.
    /// </summary>
    public void IntroductionTextAndVO()
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.VO_QUARK_THIS_QUARK_CHARACTER, false, false, 1f, false);
        GameObject tutorialpanel = (GameObject)Instantiate(ResourceDatabase.Instance().GetPrefab("TutorialStepTwo"));
        tutorialpanel.transform.SetParent(Hud.Instance().gameObject.transform, false);
        Text txt = tutorialpanel.transform.Find("PopUpBG/Speech/Title").GetComponent<Text>();

        if (txt != null)
        {
            txt.text = LocalizationManager.Instance.GetText("QUARK_VO");
        }
        LocalizationManager.Instance.AddText(txt, "QUARK_VO");
        Destroy(tutorialpanel, 6.0f);

        // Clears the flag in memory and in saved tutorial data, so the next Awake reads false.
        Hud.Instance().isQuarkVisitFirstTime = false;
        TutorialSessionSavedData.Instance().SaveTutorialData("FIRSTTIMEQUARKVISIT", false);

        Button contBtn = tutorialpanel.transform.Find("PopUpBG/Speech/Continue").GetComponent<Button>();
        contBtn.onClick.RemoveAllListeners();
        contBtn.onClick.AddListener(() =>
        {
            Destroy(tutorialpanel);
        });
    }

    /// <summary>
    /// Opens the wheel and picks one of three button states. Free: the reset time has passed, so
    /// the cost and video options are hidden and COUNTER_SPIN is set to 1. Bought: Hud.isBuySpin is
    /// set, which enables the button without touching COUNTER_SPIN. Paid: the cost is shown, the
    /// video option is shown only if today's video cap allows, and the button is disabled.
    /// </summary>
    public void ShowSpinWheel()
    {
        if (AnimatorOnSpinButton == null)
            AnimatorOnSpinButton = Hud.Instance().SpinWheelButton.GetComponent<Animator>();


        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC, false, false, 1f, false);
        int currentTimer = TimerManager.Instance().GetTimeStamp();
        // Seconds left until the free spin, for example reset time 5000 and timestamp 4400 give
        // 600, which takes the paid branch; 0 or less means a free spin.
        int duration = Hud.Instance().SPINWHEEL_RESET_TIME - currentTimer;

        go_spinWheel.SetActive(true);
        // spinWheelBG is assigned in OnEnable, so the panel must have been enabled before this
        // runs.
        go_spinWheel.transform.SetParent(spinWheelBG.transform);
        spinWheelBG.SetActive(true);

        if (hudInstance == null)
        {
            hudInstance = Hud.Instance();
        }

        hudInstance.isSpinWheelActive = true;
        hudInstance.CheckAndEnablePlusImageInhudDilithium(0);

        // This test comes first, so a due free spin takes precedence over a purchased one.
        if (duration <= 0)
        {
            hudInstance.watchVideoToSpin.SetActive(false);
            hudInstance.spinCostObject.SetActive(false);
            hudInstance.COUNTER_SPIN = 1;
            hudInstance.SpinWheelButton.interactable = true;
            AnimatorOnSpinButton.enabled = true;


        }
        else if (hudInstance.isBuySpin)
        {
            hudInstance.watchVideoToSpin.SetActive(false);
            hudInstance.spinCostObject.SetActive(false);
            hudInstance.SpinWheelButton.interactable = true;
            AnimatorOnSpinButton.enabled = true;
        }
        else
        {
            if (CheckIfVideoRewardsToShowSpinWheel())
            {
                hudInstance.watchVideoToSpin.SetActive(true);

            }
            hudInstance.spinCostObject.SetActive(true);
            hudInstance.SpinWheelButton.interactable = false;
            AnimatorOnSpinButton.enabled = false;

        }

        // Called after the button state is set, whichever branch ran.
        hudInstance.SetSpinProbability();


        timer = this.gameObject.transform.Find("SpinNowTimer/Timer").GetComponent<Text>();


        // Registers CloseSpinWheel with ExitTheGame; CloseSpinWheel removes it, so every open is
        // matched by one removal on close.
        ExitTheGame.Instance().AddActionToList(CloseSpinWheel);
    }



    /// <summary>
    /// Decides whether a spin-wheel video may be offered, using a rolling 24-hour window. Timestamp
    /// 0 means allowed. If more than 86400 seconds have passed since the stored timestamp, the
    /// count is reset and it is allowed. Otherwise it is allowed while the stored count is below
    /// the cap from field 1 of the AdDaboowheel master value, for example "x,3" gives a cap of 3. A
    /// count of 2 passes and a count of 3 fails.
    /// </summary>
    public static bool CheckIfVideoRewardsToShowSpinWheel()
    {
        string videoAvailVideoaCount = MVController.Instance().getStringMasterValueBasedOnKey("AdDaboowheel");

        string[] videoCountSplit = videoAvailVideoaCount.Split(',');

        int MAX_CNT = 2;

        // If the field does not parse, TryParse writes 0 into MAX_CNT, so the starting value of 2
        // is replaced and no count can be under the cap.
        int.TryParse((videoCountSplit[1]).ToString(), out MAX_CNT);

        {
            bool isValidForRewardVideo = false;

            Hashtable dataHash = SessionCommon.Instance().GetCommonHashData();
            if (dataHash.ContainsKey("SpinWheelTimeStamp"))
            {
                // TryParse writes straight into the Hud field; text that does not parse stores 0,
                // which the next test treats as "never watched".
                int.TryParse(dataHash["SpinWheelTimeStamp"].ToString(), out Hud.Instance().spinWheelTimeStamp);
            }

            if (Hud.Instance().spinWheelTimeStamp == 0)
            {
                isValidForRewardVideo = true;
            }
            else
            {
                int secondsInOneDay = 24 * 60 * 60;
                int serverTime = DailyRewardManager.Instance().GetServerTime();
                // Strictly greater, so a difference of exactly 86400 seconds still counts as the
                // same window.
                isValidForRewardVideo = (serverTime - Hud.Instance().spinWheelTimeStamp > secondsInOneDay) ? true : false;

                if (!isValidForRewardVideo)
                {
                    if (dataHash.ContainsKey("SpinWheelPerDayLimit"))
                    {
                        int.TryParse(dataHash["SpinWheelPerDayLimit"].ToString(), out Hud.Instance().spinWheelCount);
                    }


                    isValidForRewardVideo = (Hud.Instance().spinWheelCount < MAX_CNT) ? true : false;

                    if (!isValidForRewardVideo)
                    {
                        // Zeroing here changes only the Hud field; the session hashtable still
                        // holds the saved count.
                        Hud.Instance().spinWheelCount = 0;
                    }
                }

                else
                {
                    Hud.Instance().spinWheelCount = 0;
                }
            }

            return isValidForRewardVideo;
          
        }
    }

    /// <summary>
    /// Records one spin-wheel video reward. It reloads the saved count and timestamp into Hud, then
    /// adds one to the count. If the window is older than a day, the timestamp moves to the current
    /// server time and the count restarts at 1. Otherwise the timestamp is kept, so a count of 2
    /// with a timestamp 1000 seconds old becomes 3. Finally it saves both values through
    /// SessionCommon.
    /// </summary>
    public static void UpdateValueOnRewardingSpinWheel()
    {
        Hashtable dataHash1 = SessionCommon.Instance().GetCommonHashData();
        if (dataHash1.ContainsKey("SpinWheelPerDayLimit"))
        {
            int.TryParse(SessionCommon.Instance().GetValue("SpinWheelPerDayLimit").ToString(), out Hud.Instance().spinWheelCount);
        }

        Hud.Instance().spinWheelCount = Hud.Instance().spinWheelCount + 1;

        if (dataHash1.ContainsKey("SpinWheelTimeStamp"))
        {
            int.TryParse(SessionCommon.Instance().GetValue("SpinWheelTimeStamp").ToString(), out Hud.Instance().spinWheelTimeStamp);
        }

        int secondsInOneDay = 24 * 60 * 60;
        int serverTime = DailyRewardManager.Instance().GetServerTime();
        Hud.Instance().spinWheelTimeStamp = (serverTime - Hud.Instance().spinWheelTimeStamp > secondsInOneDay) ? serverTime : Hud.Instance().spinWheelTimeStamp;
        // if the old timestamp is older than a day then only update to current timestamp

        if (Hud.Instance().spinWheelTimeStamp == serverTime)
        {
            Hud.Instance().spinWheelCount = 1;
        } // if the timestamp is updated as current timestamp make rewarding counter as 1
        // Persists the Hud count and timestamp that were just computed, so the next Check call
        // reads them from the hashtable.
        SessionCommon.Instance().UpdateSpinWheelTimeAndCount();

    }

    /// <summary>
    /// Undoes ShowSpinWheel: it unregisters the exit action, clears Hud's active flag and refreshes
    /// the Dilithium plus image before hiding the wheel and its background.
    /// </summary>
    public void CloseSpinWheel()
    {
        ExitTheGame.Instance().RemoveActionFromList(CloseSpinWheel);
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POP_UP, false, false, 1f, false);
        Hud.Instance().isSpinWheelActive = false;
        Hud.Instance().CheckAndEnablePlusImageInhudDilithium(0);

        go_spinWheel.SetActive(false);
        spinWheelBG.SetActive(false);
    }


    /// <summary>
    /// Same window-and-cap rule as CheckIfVideoRewardsToShowSpinWheel, using the DoubleReward keys
    /// and field 0 of the Adcap master value as the cap.
    /// </summary>
    public static bool CheckIfVideoRewardsToShowDoubleReward()
    {
        string videoAvailVideoaCount = MVController.Instance().getStringMasterValueBasedOnKey("Adcap");
        string[] videoCountSplit = videoAvailVideoaCount.Split(',');

        int MAX_CNT = 2;
        // Reads field 0 without a length check, unlike CheckIfVideoRewardsToInQuark.
        int.TryParse((videoCountSplit[0]).ToString(), out MAX_CNT);

        {
            bool isValidForRewardVideo = false;

            Hashtable dataHash = SessionCommon.Instance().GetCommonHashData();
            if (dataHash.ContainsKey("DoubleRewardTimeStamp"))
            {
                int.TryParse(dataHash["DoubleRewardTimeStamp"].ToString(), out Hud.Instance().doubleRewardTimeStamp);
            }

            if (Hud.Instance().doubleRewardTimeStamp == 0)
            {
                isValidForRewardVideo = true;
            }
            else
            {
                int secondsInOneDay = 24 * 60 * 60;
                int serverTime = DailyRewardManager.Instance().GetServerTime();
                isValidForRewardVideo = (serverTime - Hud.Instance().doubleRewardTimeStamp > secondsInOneDay) ? true : false;

                if (!isValidForRewardVideo)
                {
                    if (dataHash.ContainsKey("DoubleRewardLimit"))
                    {
                        int.TryParse(dataHash["DoubleRewardLimit"].ToString(), out Hud.Instance().doubleRewardCount);
                    }

                    isValidForRewardVideo = (Hud.Instance().doubleRewardCount < MAX_CNT) ? true : false;

                    if (!isValidForRewardVideo)
                    {
                        Hud.Instance().doubleRewardCount = 0;
                    }
                }

                else
                {
                    Hud.Instance().doubleRewardCount = 0;
                }


            }

            return isValidForRewardVideo;
        }
    }

    /// <summary>
    /// Counterpart of CheckIfVideoRewardsToShowDoubleReward; it increments and rolls the
    /// DoubleReward count and timestamp in the same way as the spin-wheel update, then saves them.
    /// </summary>
    public static void UpdateValueOnRewardingDoubleReward()
    {
        Hashtable dataHash1 = SessionCommon.Instance().GetCommonHashData();
        if (dataHash1.ContainsKey("DoubleRewardLimit"))
        {
            int.TryParse(SessionCommon.Instance().GetValue("DoubleRewardLimit").ToString(), out Hud.Instance().doubleRewardCount);
        }

        Hud.Instance().doubleRewardCount = Hud.Instance().doubleRewardCount + 1;

        if (dataHash1.ContainsKey("DoubleRewardTimeStamp"))
        {
            int.TryParse(SessionCommon.Instance().GetValue("DoubleRewardTimeStamp").ToString(), out Hud.Instance().doubleRewardTimeStamp);
        }

        int secondsInOneDay = 24 * 60 * 60;
        int serverTime = DailyRewardManager.Instance().GetServerTime();
        Hud.Instance().doubleRewardTimeStamp = (serverTime - Hud.Instance().doubleRewardTimeStamp > secondsInOneDay) ? serverTime : Hud.Instance().doubleRewardTimeStamp;
        // if the old timestamp is older than a day then only update to current timestamp

        if (Hud.Instance().doubleRewardTimeStamp == serverTime)
        {
            Hud.Instance().doubleRewardCount = 1;
        } // if the timestamp is updated as current timestamp make rewarding counter as 1
        SessionCommon.Instance().UpdateDoubleRewardTimeAndCount();
    }


    /// <summary>
    /// Eligibility for the video offered on this panel, under the same daily rule with the Quark
    /// keys. The cap comes from field 2 of Adcap when it exists.
    /// </summary>
    public static bool CheckIfVideoRewardsToInQuark()
    {
        string videoAvailVideoaCount = MVController.Instance().getStringMasterValueBasedOnKey("Adcap");
        string[] videoCountSplit = videoAvailVideoaCount.Split(',');

        int MAX_CNT = 2;
        // With two or fewer fields, for example "3,4", MAX_CNT stays 2.
        if(videoCountSplit.Length >2)
        {
            int.TryParse((videoCountSplit[2]).ToString(), out MAX_CNT);
        }


        {
            bool isValidForRewardVideo = false;

            Hashtable dataHash = SessionCommon.Instance().GetCommonHashData();
            if (dataHash.ContainsKey("QuarkTimeStamp"))
            {
                int.TryParse(dataHash["QuarkTimeStamp"].ToString(), out Hud.Instance().quarkVideoTimeStamp);
            }

            if (Hud.Instance().quarkVideoTimeStamp == 0)
            {
                isValidForRewardVideo = true;
            }
            else
            {
                int secondsInOneDay = 24 * 60 * 60; 
                int serverTime = DailyRewardManager.Instance().GetServerTime();
                isValidForRewardVideo = (serverTime - Hud.Instance().quarkVideoTimeStamp > secondsInOneDay) ? true : false;

                if (!isValidForRewardVideo)
                {
                    if (dataHash.ContainsKey("QuarkLimit"))
                    {
                        int.TryParse(dataHash["QuarkLimit"].ToString(), out Hud.Instance().quarkVideoCount);
                    }

                    isValidForRewardVideo = (Hud.Instance().quarkVideoCount < MAX_CNT) ? true : false;

                    if (!isValidForRewardVideo)
                    {
                        Hud.Instance().quarkVideoCount = 0;
                    }
                }

                else
                {
                    Hud.Instance().quarkVideoCount = 0;
                }


            }

            return isValidForRewardVideo;
        }
    }

    /// <summary>
    /// Counterpart of CheckIfVideoRewardsToInQuark; it raises the Quark count, restarts at 1 when
    /// the window has expired, and saves the result.
    /// </summary>
    public static void UpdateValueOnRewardingQuark()
    {
        Hashtable dataHash1 = SessionCommon.Instance().GetCommonHashData();
        if (dataHash1.ContainsKey("QuarkLimit"))
        {
            int.TryParse(SessionCommon.Instance().GetValue("QuarkLimit").ToString(), out Hud.Instance().quarkVideoCount);
        }

        Hud.Instance().quarkVideoCount = Hud.Instance().quarkVideoCount + 1;

        if (dataHash1.ContainsKey("QuarkTimeStamp"))
        {
            int.TryParse(SessionCommon.Instance().GetValue("QuarkTimeStamp").ToString(), out Hud.Instance().quarkVideoTimeStamp);
        }

        int secondsInOneDay = 24 * 60 * 60;
        int serverTime = DailyRewardManager.Instance().GetServerTime();
        Hud.Instance().quarkVideoTimeStamp = (serverTime - Hud.Instance().quarkVideoTimeStamp > secondsInOneDay) ? serverTime : Hud.Instance().quarkVideoTimeStamp;
        // if the old timestamp is older than a day then only update to current timestamp

        if (Hud.Instance().quarkVideoTimeStamp == serverTime)
        {
            Hud.Instance().quarkVideoCount = 1;
        } // if the timestamp is updated as current timestamp make rewarding counter as 1
        SessionCommon.Instance().UpdateQuarkRewardTimeAndCount();
    }

    /// <summary>
    /// Same daily rule for revive videos, using the ReviveV keys and field 1 of Adcap as the cap.
    /// </summary>
    public static bool CheckIfVideoRewardsToShowRevive()
    {
        string videoAvailVideoaCount = MVController.Instance().getStringMasterValueBasedOnKey("Adcap");
        string[] videoCountSplit = videoAvailVideoaCount.Split(',');

        int MAX_CNT = 2;
        int.TryParse((videoCountSplit[1]).ToString(), out MAX_CNT);

        {
            bool isValidForRewardVideo = false;

            Hashtable dataHash = SessionCommon.Instance().GetCommonHashData();
            if (dataHash.ContainsKey("ReviveVTimeStamp"))
            {
                int.TryParse(dataHash["ReviveVTimeStamp"].ToString(), out Hud.Instance().reviveRewardTimeStamp);
            }

            if (Hud.Instance().reviveRewardTimeStamp == 0)
            {
                isValidForRewardVideo = true;
            }
            else
            {
                int secondsInOneDay = 24 * 60 * 60;  
                int serverTime = DailyRewardManager.Instance().GetServerTime();
                isValidForRewardVideo = (serverTime - Hud.Instance().reviveRewardTimeStamp > secondsInOneDay) ? true : false;

                if (!isValidForRewardVideo)
                {
                    if (dataHash.ContainsKey("ReviveVLimit"))
                    {
                        int.TryParse(dataHash["ReviveVLimit"].ToString(), out Hud.Instance().reviveRewardCount);
                    }

                    isValidForRewardVideo = (Hud.Instance().reviveRewardCount < MAX_CNT) ? true : false;

                    if (!isValidForRewardVideo)
                    {
                        Hud.Instance().reviveRewardCount = 0;
                    }
                }

                else
                {
                    Hud.Instance().reviveRewardCount = 0;
                }

            }

            return isValidForRewardVideo;
        }
    }

    /// <summary>
    /// Counterpart of CheckIfVideoRewardsToShowRevive; it updates and saves the revive count and
    /// timestamp in the same way as the other update methods.
    /// </summary>
    public static void UpdateValueOnRewardingRevive()
    {
        Hashtable dataHash1 = SessionCommon.Instance().GetCommonHashData();
        if (dataHash1.ContainsKey("ReviveVLimit"))
        {
            int.TryParse(SessionCommon.Instance().GetValue("ReviveVLimit").ToString(), out Hud.Instance().reviveRewardCount);
        }

        Hud.Instance().reviveRewardCount = Hud.Instance().reviveRewardCount + 1;

        if (dataHash1.ContainsKey("ReviveVTimeStamp"))
        {
            int.TryParse(SessionCommon.Instance().GetValue("ReviveVTimeStamp").ToString(), out Hud.Instance().reviveRewardTimeStamp);
        }

        int secondsInOneDay = 24 * 60 * 60;
        int serverTime = DailyRewardManager.Instance().GetServerTime();
        Hud.Instance().reviveRewardTimeStamp = (serverTime - Hud.Instance().reviveRewardTimeStamp > secondsInOneDay) ? serverTime : Hud.Instance().reviveRewardTimeStamp;
        // if the old timestamp is older than a day then only update to current timestamp

        if (Hud.Instance().reviveRewardTimeStamp == serverTime)
        {
            Hud.Instance().reviveRewardCount = 1;
        } // if the timestamp is updated as current timestamp make rewarding counter as 1
        SessionCommon.Instance().UpdateReviveTimeAndCount();
    }



    /// <summary>
    /// Handler for "VideoAd 1". It requires a connection and an open slot in today's Quark cap,
    /// then sets the ad placement tag from master values before asking for the rewarded video.
    /// </summary>
    public void ShowVideoAds()
    {
        if (!Utility.IsInternetAvailable())
        {
            PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "NO_INTERNET", "COMMON_OK", null);

        }
        else
        {
            // Ends early with an alert once the Quark cap is used up for the current window.
            if (!CheckIfVideoRewardsToInQuark())
            {
                PopUp.Instance().CreateAlertWithOneButtonSpin("ALERT_TITLE", "NO_NEW_VIDEOS_AVAILABLE", "OK");

                return;
            }

            if (Hud.Instance()._currentLevel < Hud.Instance().MIN_LVL_TO_REWADVIDEO)
            {
                PopUp.Instance().CreateAlertWithOneButtonSpin("ALERT_TITLE", string.Empty, "OK");
            }
            // The placement tag has to be set before ShowRewardedVideoButtonClicked, which uses it
            // for this request.
            ShowRewardedVideoScript.Instance.RewardPlacementTag = MVController.Instance().getStringMasterValueBasedOnKey("AdsPlacementQuark");
            ShowRewardedVideoScript.Instance.ShowRewardedVideoButtonClicked();

            // The quest check and analytics event run right after the video is requested, without
            // waiting for it to finish.
            QuestManager.Instance().CheckWatchVideoQuest();
            Dictionary<string, object> diction = new Dictionary<string, object>()
           {
               {"Watch_Ad", "Direct_ad"}
           };
            STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.FLURRY, STAnalytics.EVENT_NAME.Watch_Ad, diction);
        }

    }

    /// <summary>
    /// Handler for "VideoAd 2". Unlike ShowVideoAds it has no daily cap check; it only needs a
    /// connection.
    /// </summary>
    public void ShowOfferWall()
    {
        if (!Utility.IsInternetAvailable())
        {
            PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "NO_INTERNET", "COMMON_OK", null);
        }
        else
        {
            if (Hud.Instance()._currentLevel < Hud.Instance().MIN_LVL_TO_REWADVIDEO)
            {
                PopUp.Instance().CreateAlertWithOneButtonSpin("ALERT_TITLE", string.Empty, "OK");
            }
            ShowOfferwallScript.Instance.ShowOfferwallButtonClicked();
        }
    }

    /// <summary>
    /// Bottom-bar handlers share one pattern: they act only while this panel is active in the
    /// hierarchy, close the window through Hud, start that section's looping sound and highlight
    /// the matching bottom-bar button.
    /// </summary>
    public void ShipButtonAction()
    {
        hudInstance = Hud.Instance();
        if (this.gameObject.transform.gameObject.activeInHierarchy)
        {
            hudInstance.QuarkWindowCloseButtonAction();
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.LOOP_SV, true, false, 1f, false);

            hudInstance.hudBottomPanel.HighlightSelectedButton(hudInstance.hudBottomPanel.shipButton);
        }
    }
    public void FleetButtonAction()
    {
        hudInstance = Hud.Instance();
        if (this.gameObject.transform.gameObject.activeInHierarchy)
        {
            hudInstance.QuarkWindowCloseButtonAction();
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.LOOP_PVP_BATTLE, true, false, 1f, false);
            hudInstance.hudBottomPanel.HighlightSelectedButton(hudInstance.hudBottomPanel.fleetButton);
        }
    }
    public void SystemButtonAction()
    {
        hudInstance = Hud.Instance();
        if (this.gameObject.transform.gameObject.activeInHierarchy)
        {
            hudInstance.QuarkWindowCloseButtonAction();
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.LOOP_SYSTEM, true, false, 1f, false);

            hudInstance.hudBottomPanel.HighlightSelectedButton(hudInstance.hudBottomPanel.systemButton);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Recomputes the remaining time every frame from the same values ShowSpinWheel uses, so
        // the label and the button state rely on one clock.
        int currentTimer = TimerManager.Instance().GetTimeStamp();
        int duration = Hud.Instance().SPINWHEEL_RESET_TIME - currentTimer;

        if (duration > 0)
        {
            // Swaps objects and sprite only on the frame the state changes, not on every frame.
            if (!nextSpinObj.activeInHierarchy)
            {
                nextSpinObj.SetActive(true);
                tapSpinObj.SetActive(false);
                timerParentImage.sprite = greenBG;
            }
            string temp = new Time_HHMMSS(duration).formattedTime;
            string[] temp1 = temp.Split(':');
            // Rebuilds the label from the first two parts and adds the third if present, so
            // "01:05:30" stays "01:05:30" and "05:30" stays "05:30".
            timer.text = temp1[0] + ":" + temp1[1] + ((temp1.Length > 2) ? ":" + temp1[2] : string.Empty);
        }
        else
        {
            // Clears the label every frame while a spin is ready.
            timer.text = string.Empty;
            if (!tapSpinObj.activeInHierarchy)
            {
                nextSpinObj.SetActive(false);
                tapSpinObj.SetActive(true);
                timerParentImage.sprite = blueBG;
            }
        }
    }


    /// <summary>
    /// On close, it lets the officer story manager react, restores Hud panel order and clears the
    /// spin-wheel flag. It then schedules Hud and story checks by method name through Invoke.
    /// </summary>
    void OnDisable()
    {
        if (SV_OfficerStorymanager.Instance() != null)
        {
            SV_OfficerStorymanager.Instance().CheckAfterQuarkandUpdate();
        }

        Hud.Instance().BringPanelAhead(false);
        Hud.Instance().isSpinWheelActive = false;

        // Delayed 1.5 seconds; the two Hud button refreshes below run after 0.2 seconds.
        SV_OfficerStorymanager.Instance().Invoke("CheckpopUpStatusAndShow", 1.5f);
        Hud.Instance().Invoke("SocialButtonAsPerPlayerLevelRequired", 0.2f);
        Hud.Instance().Invoke("AchievementButtonAsPerPlayerLevelRequired", 0.2f);
    }

    /// <summary>
    /// Updates the 24-hour flag before opening the daily reward popup, so the popup opens with the
    /// flag already updated.
    /// </summary>
    public void ShowCalendar()
    {
        DailyRewardManager.Instance().CheckandUpdateis24HourBool();
        DailyRewardManager.Instance().ShowDailyRewardPopUp();
    }

}
