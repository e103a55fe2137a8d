/*
 * Shows an optional language picker before the name entry step. When showLanguageSelectionPanel is
 * false, Execute moves straight to SelectNameIntroState on its first tick. When it is true, Enter
 * spawns the language panel under the tutorial root and tweens it in. The state change then waits
 * for the Continue button: its handler tweens the panel out, applies and fetches the chosen
 * localization, switches state and destroys the panel.
 */
using Framework.StateMachine;
using UnityEngine;
using UnityEngine.UI;

public class SelectLanguageIntroState : State
{

	private TutorialStateMachine instance;

	private bool showLanguageSelectionPanel;

	public override void Enter()
	{
		instance = GetMachine<TutorialStateMachine>();

		if(showLanguageSelectionPanel)
		{
			// The panel is parented to the shared tutorial root so it sits in the same canvas as
			// the other tutorial popups.
			GameObject languagePanel = ResourceDatabase.Instance ().GetPrefab ("LanguagePanel");
			GameObject languageGO = GameObject.Instantiate (languagePanel,MainDriver.Instance()._tutManager._tutorialGO.transform);
			Button continueButton = languageGO.transform.Find ("PopUpBG/Continue").transform.GetComponent<Button> ();

			if (TweenAnimationManager.Instance() != null) 
			{
				TweenAnimationManager.Instance ().PopUpIncoming (languageGO.transform.GetChild (0).transform, 0.4f);
			}

			continueButton.onClick.RemoveAllListeners ();
			continueButton.onClick.AddListener (()=>
			{
				TweenAnimationManager.Instance().ButtonFeedback(continueButton.transform,Vector3.one,Vector3.one * 0.8f);

				if (TweenAnimationManager.Instance() != null) 
				{
					// Applying the language, changing state and destroying the panel all run
					// inside the outgoing tween's completion callback. They therefore happen 0.15
					// s after the tap, not immediately.
					TweenAnimationManager.Instance().PopUpOutgoing(languageGO.transform.GetChild (0).transform,0.15f,()=>
					{
						LanguageSelection languageSelection = languageGO.GetComponent<LanguageSelection>();
						languageSelection.OnClickOk();
						languageSelection.UpdateLocalizationFetch();

						// The state changes before the panel is destroyed. The closure still holds
						// languageGO, so the destroy is not affected by leaving this state.
						instance.ChangeState<SelectNameIntroState>();
						GameObject.Destroy(languageGO.gameObject);
					});
				}
			});
		}
	}

	public override void Execute(){

		if (!showLanguageSelectionPanel)
		{
			// Execute runs every tick, so with the panel disabled this state lasts only until its
			// first update.
			instance.ChangeState<SelectNameIntroState>();
		}
	}

	public override void Exit()
	{
		base.Exit();
	}

}
