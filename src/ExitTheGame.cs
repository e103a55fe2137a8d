using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The Android back button: open windows register their close action; a press closes the window
/// registered last, and with none open it asks whether to quit. Lives on its own object
/// "ExitTheGame", kept across scenes.
/// </summary>
public class ExitTheGame : MonoBehaviour
{
	private static ExitTheGame _instance = null;

	/// <summary>
	/// Close actions of the open windows, the latest last.
	/// </summary>
	private List<Action> actionList = new List<Action>();

	/// <summary>
	/// Off while a screen must not be left by the back button (cut scenes, level up, battles).
	/// </summary>
	public bool isBackButtonEnable = true;

	public event Action OnBackButtonPressed;

	public static ExitTheGame Instance()
	{
		if (_instance == null)
		{
			GameObject exitObject = new GameObject("ExitTheGame");
			_instance = exitObject.AddComponent<ExitTheGame>();
			DontDestroyOnLoad(exitObject);
		}
		return _instance;
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			BackButtonPressed();
		}
	}

	/// <summary>
	/// What a back-button press does: the listeners hear of it, then the window registered last
	/// closes (it removes itself from the list in its close action); with no window open the
	/// quit question comes up.
	/// </summary>
	public void BackButtonPressed()
	{
		if (!isBackButtonEnable)
		{
			return;
		}
		if (OnBackButtonPressed != null)
		{
			OnBackButtonPressed();
		}
		if (actionList.Count > 0)
		{
			Action closeAction = actionList[actionList.Count - 1];
			closeAction();
			// An action that did not take itself off the list is taken off here, so the next press
			// reaches the window below.
			if (actionList.Count > 0 && actionList[actionList.Count - 1] == closeAction)
			{
				actionList.RemoveAt(actionList.Count - 1);
			}
		}
		else
		{
			AskToQuit();
		}
	}

	private void AskToQuit()
	{
		if (PopUp.IsPopupExists())
		{
			return;
		}
		PopUp.Instance().CreatePopUp(2, "ALERT_TITLE", "QUIT_GAME", "COMMON_YES", "COMMON_NO", string.Empty);
		GameObject alert = PopUp.Instance()._popupObject;
		UnityEngine.UI.Button yesButton = alert.transform.Find("Panel/Button1").GetComponent<UnityEngine.UI.Button>();
		yesButton.onClick.RemoveAllListeners();
		yesButton.onClick.AddListener(() =>
		{
			PopUp.Instance().Destroy();
			Application.Quit();
		});
		Transform noButton = alert.transform.Find("Panel/Button2");
		if (noButton != null)
		{
			noButton.gameObject.SetActive(true);
			noButton.GetComponent<UnityEngine.UI.Button>().onClick.RemoveAllListeners();
			noButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
			{
				PopUp.Instance().Destroy();
			});
		}
	}

	public void AddActionToList(Action closeAction)
	{
		actionList.Remove(closeAction);
		actionList.Add(closeAction);
	}

	public void RemoveActionFromList(Action closeAction)
	{
		actionList.Remove(closeAction);
	}

	public void ClearActionList()
	{
		actionList.Clear();
	}
}
