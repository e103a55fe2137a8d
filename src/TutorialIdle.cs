/*
 * Chooses the next tutorial state from the current scene and the saved progress each time the
 * machine goes idle. Once the saved INTROVIDEOCOMPLETE flag is true, nothing happens. In ship view
 * or the loader, an unfinished tutorial first asks for a language, then a player name, and only
 * then opens the intro story. The saved language is applied before the name or story state starts.
 * Fleet setup and away missions start their own introductions until their finish flag is set.
 */
using UnityEngine;
using Framework.StateMachine;

public class TutorialIdle : State
{
    private TutorialStateMachine instance;

    public override void Enter()
    {
        instance = GetMachine<TutorialStateMachine>();

        base.Enter();

        if ((bool)TutorialSessionSavedData.Instance().GetTutorialData("INTROVIDEOCOMPLETE"))
            return;

        if (MainDriver.Instance().IsInShipView() || MainDriver.Instance().IsInLoader())
        {
            if (!(bool)instance.tutorialFinishState[Const.SCENE.ShipView.ToString()])
            {
                // No saved language key yet means this is the first step of the intro.
                if (!PlayerPrefs.HasKey("selectLang"))
                {
                    instance.ChangeState<SelectLanguageIntroState>();
                }
                else if (string.IsNullOrEmpty(SessionCommon.Instance().GetValue("playerName") as string))
                {
                    // The saved language is stored in the session, loaded and then applied, in
                    // that order, so the next state's text is localized.
                    var language = PlayerPrefs.GetString("selectLang");
                    SessionCommon.Instance().UpdateLanguage(language);
                    LocalizationManager.Instance.LoadLanguage(language);
                    LocalizationManager.Instance.ChangeLanguage();
                    instance.ChangeState<SelectNameIntroState>();
                }
                else
                {
                    var language = PlayerPrefs.GetString("selectLang");
                    SessionCommon.Instance().UpdateLanguage(language);
                    LocalizationManager.Instance.LoadLanguage(language);
                    LocalizationManager.Instance.ChangeLanguage();
                    instance.ChangeState<IntroStoryEntryState>();
                }
            }
            else if (MainDriver.Instance()._tutManager.tutorialLastCompletedForShipView == "SHIPVIEWCOMPLETED" && !(bool)TutorialSessionSavedData.Instance().GetTutorialData("SVENDED"))
            {
                instance.StartCoroutine(instance.EnableRoomColliderWithDelay(true));
                Hud.Instance().isTutorialBtn = false;
                TutorialSessionSavedData.Instance().SaveTutorialData("SVENDED", true);
            }
        }
        else if (MainDriver.Instance().IsInFleetSetUp())
        {
            if (!(bool)instance.tutorialFinishState[Const.SCENE.FleetSetup.ToString()])
            {
                instance.ChangeState<TutorialFleetIntroduction>();
            }
        }
        else if (MainDriver.Instance().IsInAwayMission() && instance != null)
        {
            if (!(bool)instance.tutorialFinishState[Const.SCENE.System.ToString()])
            {
                instance.ChangeState<TutorialSystemIntroduction>();
            }
        }
    }

    public override void Execute()
    {
    }

    public override void Exit()
    {
        base.Exit();
    }

    /// <summary>
    /// Deletes the same six session JSON files as TutorialEndState.CleanSession.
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
