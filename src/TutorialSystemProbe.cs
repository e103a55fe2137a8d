/*
 * Guides the player to probe the planet named o74 and then hands over to officer assignment. Enter
 * spawns a hand-gesture prefab, points it at the planet and hides the continue button. Execute
 * retries the planet lookup and moves the hand onto a popup's Button1 once one appears. It also
 * polls the planet's PSectorStateMachine until it reaches PSectorProbingCompleteState.
 * StartChooseOfficers then shows continue and starts a 5-second delayed switch to
 * TutorialSystemAssignOfficer, which pressing continue makes happen at once.
 */
using UnityEngine;
using UnityEngine.UI;


public class TutorialSystemProbe : Framework.StateMachine.State
{
	TutorialStateMachine instance;
	GameObject handGO;
	GameObject handgesture;
	GameObject planetObj;
    GameObject inGameAlert;


    /// <summary>
    /// Added to the hand's local position after it is parented to the planet; from a local origin
    /// it ends at (80, -50, 0).
    /// </summary>
    Vector3 handGestureOffset= new Vector3(80f,-50f,0f);
    PSectorStateMachine psm;
    Text instructionText;
    Animator handAnimator;
    Button continueButton;
    Button engageButton;
    bool isProbeComplete;
    bool popUpCustomized;
	public override void Enter()
	{
		instance =GetMachine<TutorialStateMachine>();
		base.Enter ();
        STGameManager.Instance().TriggerTutorialEventForKongregate(STGameManager.TUTORIAL_TYPE.SYSTEM.ToString(), "TutorialSystemProbe", 2, false);
        instance.ShowAllButton(false);
        handGO = ResourceDatabase.Instance().GetPrefab("HandGestures");
        planetObj = PSectorManager.Instance().planetsPanel.transform.Find("o74").gameObject;
        popUpCustomized=false;
        instance.CreateTutorialSpeechBubble(Hud.Instance().gameObject.transform);
        instructionText= instance.TutorialPanel.transform.Find(instance.titlePath).GetComponent<Text>();
        instructionText.text= LocalizationManager.Instance.GetText ("TUTORIAL_SYSTEM_PROBE1");

        STGameManager.Instance ().TriggerTutorialEventOtherThanKongregate (STAnalytics.EVENT_NAME.AM_TUT_4);
        continueButton= instance.TutorialPanel.transform.Find(instance.continueBtnPath).GetComponent<Button>();

        continueButton.transform.Find("Image").GetComponent<Image>().enabled=false;
        continueButton.gameObject.SetActive(false);
        // This hand instance is owned by the state, and Exit destroys it through DestroyElement.
        handgesture = GameObject.Instantiate (handGO);
        handgesture.transform.localScale = Vector3.one;




        if (planetObj != null)
        {
            PointOutTutorialPlanet();
        }
        continueButton.onClick.RemoveAllListeners();
        continueButton.onClick.AddListener(() =>
            {
                SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC);
                instance.tutorialSessionData.SaveTutorialData("SYSPROBE", true);
                // The delayed change StartChooseOfficers started would bring the step back later.
                instance.StopAllCoroutines();
                instance.ChangeState<TutorialSystemAssignOfficer>();
            
            });
       


    
	
	}
   

   
	public override void Execute()
	{
        if(planetObj==null)
        {
            PointOutTutorialPlanet();
        }
        // popUpCustomized makes the popup adjustment run once: Button2 is disabled so only Button1
        // responds, and the hand sits at (106, 0) inside Button1.
        if (PopUp.Instance()._popupObject!=null && popUpCustomized==false)
        {
            popUpCustomized=true;
            
            PopUp.Instance()._popupObject.transform.Find("Panel/Button2").GetComponent<Button>().interactable = false;
            handgesture.transform.SetParent(PopUp.Instance()._popupObject.transform.Find("Panel/Button1").gameObject.transform, false);
            handgesture.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(106, 0);
            instance.TutorialPanel.SetActive(false);
            
        }
        // psm is set in PointOutTutorialPlanet; isProbeComplete lets StartChooseOfficers run only
        // once.
        if (psm.IsCurrentState<PSectorProbingCompleteState>() && isProbeComplete==false)
        {
            StartChooseOfficers();
        }

	}
	
	public override void Exit()
	{
		instance.DestroyElement (handgesture, 0);
		instance.TutorialPanel.SetActive (false);
		base.Exit ();
	}
   

    void StartChooseOfficers()
    {
        instance.tutorialSessionData.SaveTutorialData("SYSPROBE", true);
        // Reparenting with worldPositionStays false keeps the panel's local layout under the
        // sector manager, the same parent the assign-officer step uses.
        instance.TutorialPanel.transform.SetParent(PSectorManager.Instance().gameObject.transform, false);

        instance.TutorialPanel.SetActive(true);
        instructionText.text = LocalizationManager.Instance.GetText ("TUTORIAL_SYSTEM_PROBE3");
       
		// Here the panel catches taps while the player reads, whereas PointOutTutorialPlanet turns
		// this off so the planet underneath can be tapped.
		instance.TutorialPanel.GetComponent<Image>().raycastTarget=true;

        continueButton.gameObject.SetActive(true);
        isProbeComplete=true;
        instance.EnableDisableUIPanels(false, "o2");
        instance.EnableDisableAssinButton(false);
        STGameManager.Instance ().TriggerTutorialEventOtherThanKongregate (STAnalytics.EVENT_NAME.AM_TUT_6);
        // Switches to TutorialSystemAssignOfficer after 5 seconds unless the continue button stops
        // the coroutine first.
        instance.StartCoroutine(instance.changeStateWithDelay("TutorialSystemAssignOfficer", 5, false));
    }

    void PointOutTutorialPlanet()
    {
        planetObj = PSectorManager.Instance().planetsPanel.transform.Find("o74").gameObject;
        handgesture.transform.SetParent(planetObj.transform, false);
        handgesture.transform.localScale = Vector3.one;
        // The offset is added each time this method runs.
        handgesture.transform.localPosition += handGestureOffset;

        psm = planetObj.GetComponent<PSectorStateMachine>();
        instance.DisablePlanet("o74", false, false);
        instance.TutorialPanel.GetComponent<Image>().raycastTarget=false;
        instance.TutorialPanel.SetActive(true);
        continueButton.gameObject.SetActive(false);
    }

}
