/*
 * Runs the intro cinematic step of the tutorial. On entry it loads and spawns the intro canvas,
 * sets its controller's isIntroFinished flag to true and logs a start event. Execute then polls
 * that flag every tick until it reads false. At that point it saves the intro and ship-choice
 * tutorial flags, starts the ship view tutorial if a ship exists, and logs a second event carrying
 * the current level.
 */
using System.Collections.Generic;
using Framework.StateMachine;
using UnityEngine;
using UnityEngine.UI;

public class IntroStoryEntryState : State
{

    private TutorialStateMachine instance;

    private Intro_Controller animationEvent;

    private Text placeHolderText;

    public Color colorStart = Color.green;
    public Color colorEnd = Color.black;
    public float duration = 0.3f;

    public override void Enter()
    {
        base.Enter();
        instance = GetMachine<TutorialStateMachine>();

        // Resources.Load returns null for a missing prefab. In that case no canvas is spawned,
        // animationEvent stays null, and Execute never completes this step.
        instance.introStoryPanel = Resources.Load("Prefabs/Loader/IntroCanvas") as GameObject;

        if (instance.introStoryPanel)
        {
            instance.introStoryPanel = GameObject.Instantiate(instance.introStoryPanel) as GameObject;
            animationEvent = instance.introStoryPanel.GetComponent<Intro_Controller>();
            // Setting the flag to true here is what lets Execute wait: the completion branch only
            // runs once the flag has gone back to false.
            animationEvent.isIntroFinished = true;
        }

        STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.SHIP_TUT_2, new Dictionary<string, object>{});
    }

    public override void Execute()
    {

        // This check passes once after the cinematic clears the flag; the controller reference is
        // then dropped so the saves and analytics do not repeat.
        if (animationEvent != null && !animationEvent.isIntroFinished)
        {
            // Save Introduction cinematic is completed.
            TutorialSessionSavedData.Instance().SaveTutorialData("INTROVIDEOCOMPLETE", true);
            instance.tutorialSessionData.SaveTutorialData("CHOOSESHIPCAP", true);

            // The ship view tutorial is only started when the Ship singleton converts to true. The
            // saves and the analytics event below still happen without it.
            if ((bool)Ship.Instance())
            {
                Ship.Instance().StartShipViewTutorial();
            }

            STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.SHIP_TUT_4, new Dictionary<string, object>{ {"Current_level", Hud.Instance()._currentLevel}});
            animationEvent = null;
        }
    }

    public override void Exit()
    {
        base.Exit();
    }

}
