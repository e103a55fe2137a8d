/*
 * Closes a scene's tutorial by opening the tutorial panel with a Next button that plays a tap
 * sound and returns the machine to TutorialIdle. In ship view, the panel is hidden again and, once
 * that tutorial is finished, the music is switched, the daily reward may be offered and
 * TutorialIdle is entered at once. In fleet setup, a finished tutorial shows end text, logs an
 * analytics event and adds a second click action that starts the fleet music, saves completion and
 * shows all buttons. In an away mission, it only sets the end text. Exit hides the panel.
 */
using UnityEngine;
using System.Collections.Generic;
using Framework.StateMachine;
using Object = UnityEngine.Object;
using UnityEngine.UI;

public class TutorialEndState : State
{
    private TutorialStateMachine instance;

    public override void Enter()
    {
        instance = GetMachine<TutorialStateMachine>();
        base.Enter();

        if (!instance.TutorialPanel.activeInHierarchy)
            instance.TutorialPanel.SetActive(true);

        instance.CreateTutorialSpeechBubble(Hud.Instance().transform);

        // With raycastTarget on, the panel image catches clicks, so controls behind it cannot be
        // pressed while it is shown.
        instance.TutorialPanel.GetComponent<Image>().raycastTarget = true;
        instance.TutorialNextButton.gameObject.SetActive(true);

        instance.TutorialPanel.SetActive(true);
        // Clearing the listeners first means only the handlers added in this Enter run. A repeat
        // Enter does not stack them.
        instance.TutorialNextButton.onClick.RemoveAllListeners();
        instance.TutorialNextButton.onClick.AddListener(delegate {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC);
            instance.ChangeState<TutorialIdle>();
        });

        if (MainDriver.Instance().IsInShipView())
        {
            // Ship view uses no end panel, so it is hidden right after the setup above.
            instance.TutorialPanel.SetActive(false);
            if ((bool)instance.tutorialFinishState[Const.SCENE.ShipView.ToString()])
            {
                // Collider enabling and the SVENDED save only happen when the last completed
                // ship-view step is "SHIPVIEWCOMPLETED". TutorialIdle repeats this check when
                // SVENDED is still unset.
                if(MainDriver.Instance()._tutManager.tutorialLastCompletedForShipView == "SHIPVIEWCOMPLETED")
                {
                    instance.StartCoroutine(instance.EnableRoomColliderWithDelay(true));
                    Hud.Instance().isTutorialBtn = false;
                    TutorialSessionSavedData.Instance().SaveTutorialData("SVENDED", true);
                }

                SoundManager.Instance().stopSound((int)SoundManager.SOUND_ID.LOOP_SV);
                SoundManager.Instance().playSound(SoundManager.SOUND_ID.LAUNCH_MUSIC);
                Hud.Instance().isFirstLaunch = false;
                Hud.Instance().StartCoroutine(Hud.Instance().PlayMusicAfterDelay(44f, SoundManager.SOUND_ID.LOOP_SV, Const.SCENE.ShipView)); //44 - rough timer before music starts looping
                // The checks run left to right, so the null check comes before CanPopUp and
                // CheckLastSeenOfDailyReward.
                if (DailyRewardManager.Instance() != null && DailyRewardManager.Instance().CanPopUp() && DailyRewardManager.Instance().CheckLastSeenOfDailyReward())
                {
                    DailyRewardManager.Instance().OnClickDailyReward();
                }

                // Leaves the state within Enter, so Exit hides the panel right away.
                instance.ChangeState<TutorialIdle>();
            }
        }
        else if (MainDriver.Instance().IsInFleetSetUp())
        {
            if ((bool)instance.tutorialFinishState[Const.SCENE.FleetSetup.ToString()])
            {
                instance.TutorialText.text = LocalizationManager.Instance.GetText("END_TEXT_FLEET");
                // The next lines set the button active and interactable and show the panel again.
                instance.ShowOrHideTutorialNextButton(false);
                instance.TutorialNextButton.gameObject.SetActive(true);
                instance.TutorialNextButton.GetComponent<Button>().interactable = true;
                instance.TutorialPanel.SetActive(true);

                var o = new Dictionary<string, object>() { 
                    { "Current_level", Hud.Instance()._currentLevel }
                };
                instance.TutorialNextButton.transform.Find("Image").GetComponent<Image>().enabled = true;
                STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.FLEET_TUT_13, o, false);

                // This adds a second listener next to the one above. One click plays the tap sound
                // and enters TutorialIdle, then starts the fleet music, saves completion and shows
                // all buttons.
                instance.TutorialNextButton.onClick.AddListener(delegate {
                    SoundManager.Instance().playSound(SoundManager.SOUND_ID.LOOP_FLEET_SETUP, true);
                    instance.tutorialSessionData.SaveTutorialData("FLEETSETUPCOMPLETED", true);
                    instance.ShowAllButton(true);
                });
            }
        }
        else if (MainDriver.Instance().IsInAwayMission())
        {
            if ((bool)instance.tutorialFinishState[Const.SCENE.System.ToString()])
            {
                instance.TutorialText.text = LocalizationManager.Instance.GetText("END_TEXT_SYS");
            }
        }
    }

    public override void Execute()
    {
    }

    public override void Exit()
    {
        base.Exit();
        instance.TutorialPanel.SetActive(false);
    }

    /// <summary>
    /// Deletes six session JSON files from the data path, one PListManager.DeleteFile call each.
    /// </summary>
    private void CleanSession()
    {
        PListManager.DeleteFile(MainDriver.Instance().GetDataPath() + "/shipViewData.json");
        PListManager.DeleteFile(MainDriver.Instance().GetDataPath() + "/shipHashSavedData.json");
        PListManager.DeleteFile(MainDriver.Instance().GetDataPath() + "/achievementHashSavedData.json");
        PListManager.DeleteFile(MainDriver.Instance().GetDataPath() + "/questHashSavedData.json");
        PListManager.DeleteFile(MainDriver.Instance().GetDataPath() + "/officerHashSavedData.json");
        PListManager.DeleteFile(MainDriver.Instance().GetDataPath() + "/sessionCommon.json");
    }
}
