/*
 * Drives the in-game settings screen: it switches between option, help, credits and support tabs,
 * loads and saves audio, vibration and notification toggles through PlayerPrefs, and handles
 * social logins, the support contact form and account reset. OnEnable fills every label from
 * LocalizationManager and wires the button listeners, and it subscribes to the Facebook and
 * Twitter login events that OnDisable unsubscribes again. Update polls the support email field
 * every frame to show the valid-email tick and save a changed address through Hud. A data reset
 * asks for confirmation, then DeleteUser calls the server and wipes local data before quitting.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using TwitterKit.Unity;
using Facebook.Unity;

public class Settings : MonoBehaviour
{
	//Panels
	public GameObject optionPanel;
	public GameObject connectPanel;
	public GameObject helpPanel;
	public GameObject creditScreenPanel;
	public GameObject supportPanel;

	public GameObject fbConnected;
	public GameObject twitterConnected;

	/// <summary>
	/// Set only when the Support tab opens; Update reads it while the support panel is active.
	/// </summary>
	private GameObject tickIndicator;
	public Button googleplayButton;

	public GameObject cheatButton;

	//UI Elements
	public Text settingHeader;
	public Text helpDescription;
	public Text optionText;
	public Text connectText;
	public Text helpText;
	public Text helpHeader;
	public Text creditsText;

	public Text vibrationText;
	public Text notificationText;
	public Text musicText;
	public Text soundText;
	public Text incrementalZoom;
	public Text changeLanguage;
	public Text supportText;
	public Text emailIdText;
	public Text MessageText;
	public Text sendButtonText;
	public Text emailIdPlaceHolder;
	public Text messagePlaceHolder;
	public Text selectedLang;
	public Text supportEmailID;
	public Text placeHoldertext;
	public Text UDID_title;
	public Text UDID_ID;


	public Text versionNumber;
	public Text versionNoLable;
	public Text pressTapText;
	public Text helpDetails;
	public Text privacyText;
	public Text resetdataButtonText;
	public Text topicLabel;
	public Text selectionReasonText;


	public Text inboxButtonText;

	//Toggle buttons
	public Toggle vibrationToggle;
	public Toggle notificationToggle;
	public Toggle musicToggle;
	public Toggle sfxToggle;
	public Toggle zoomToggle;
	public Toggle supportToggle;
	Button closeButton;


	public Button inboxButton;
	public Button contactUsButton;
	public Button resetData;
	public Button changeLanguageButton;
	public Button privacyButton;

	/// <summary>
	/// Last address passed to Hud by SaveEmailAddress, so that Update does not push the same
	/// address again every frame.
	/// </summary>
	private string previousEmailAddress;

	/// <summary>
	/// Raw zero-based index of the selected support topic in the dropdown; the contact-us button
	/// sends this value, not topictype.
	/// </summary>
	public int topicIndex;

	public enum TOPIC_TYPE
	{

		REPORT_BUG = 1,
		PURCHASING_ISSUE = 2,
		FEATURE_REQUEST = 3,
		OTHERS = 3
	}
	public TOPIC_TYPE topictype = TOPIC_TYPE.REPORT_BUG;

	public GameObject languageGO;
	public Text _emailText;
	public Text _commentText;

	public GameObject go_connecting;

	public Dropdown m_Dropdown;
	private string optionType;
	/// <summary>
	/// Localized topic names shown in m_Dropdown; CreateDropDownList appends to it and
	/// ClearSupportDropDownList empties it together with the dropdown.
	/// </summary>
	private List<string> m_DropOptions = new List<string> ();
	public GameObject dropDownBlocker;

	void Awake ()
	{
		// Looks the button up by its child name under connectPanel, so renaming the "GooglePlay"
		// object breaks this lookup.
		googleplayButton = connectPanel.transform.Find ("GooglePlay").GetComponent<Button> ();
		googleplayButton.gameObject.GetComponent<Image> ().sprite = ResourceDatabase.Instance ().GetSprite ("google-play-icon");

	}

	/// <summary>
	/// Runs each time the screen is shown, so every listener below is cleared before it is added
	/// again; without RemoveAllListeners, reopening the screen would stack handlers and fire each
	/// action several times.
	/// </summary>
	public void OnEnable ()
	{
		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL,STAnalytics.EVENT_NAME.SETTINGS_BUTTON,new Dictionary<string, object> (){ { "Current_level", Hud.Instance ()._currentLevel}},false);
		cheatButton.SetActive (Hud.Instance ().bEnableCHeat);

		TwitterManager.Instance.CheckAndUpdateFix ();
		// These subscriptions pair with the removals in OnDisable; the login results of
		// FacebookLoginLogout and TwitterLoginLogout arrive through these handlers.
		FacebookManager.Instance.onLoginSuccess += OnLoginSuccessFacebook;
		TwitterManager.Instance.onLoginSuccess += OnLoginSuccessTwitter;
		StartCoroutine (FacebookManager.Instance.ResetShareCallback (0, false));
		if (FB.IsLoggedIn) {
			fbConnected.SetActive (true);
		} else {
			fbConnected.SetActive (false);
		}

		// A missing key or any stored value other than 0 counts as on, so a fresh install starts
		// with music, sound, vibration and notifications enabled; only an explicit 0 turns a
		// toggle off.
		if (PlayerPrefs.HasKey ("Music") && PlayerPrefs.GetInt ("Music") == 0) {
			musicToggle.isOn = false;

		} else
			musicToggle.isOn = true;

		if (PlayerPrefs.HasKey ("sfx") && PlayerPrefs.GetInt ("sfx") == 0) {
			sfxToggle.isOn = false;
		} else
			sfxToggle.isOn = true;

		if (PlayerPrefs.HasKey ("Vibration") && PlayerPrefs.GetInt ("Vibration") == 0)
			vibrationToggle.isOn = false;
		else
			vibrationToggle.isOn = true;

		if (PlayerPrefs.HasKey ("Notification") && PlayerPrefs.GetInt ("Notification") == 0)
			notificationToggle.isOn = false;
		else
			notificationToggle.isOn = true;

		// Each label is filled once with GetText and also registered with AddText; some
		// registration keys carry a "SETTING-" or "UI-" prefix that the GetText key lacks, so keep
		// both keys when editing a label.
		versionNoLable.text = LocalizationManager.Instance.GetText ("APP_VERSION");
		LocalizationManager.Instance.AddText (versionNoLable, "APP_VERSION");

		versionNumber.text = ": " + Hud.Instance ().versionNumber;

		LocalizationManager.Instance.AddText (UDID_title, "TXT_PLAYER_ID");
		UDID_title.text = LocalizationManager.Instance.GetText ("TXT_PLAYER_ID");
		UDID_ID.text = ": " + SessionManager.Instance ().GetSKUDID ();

		settingHeader.text = LocalizationManager.Instance.GetText ("UI_SETTINGS");
		LocalizationManager.Instance.AddText (settingHeader, "SETTING-UI_SETTINGS");

		optionText.text = LocalizationManager.Instance.GetText ("UI_OPTION");
		LocalizationManager.Instance.AddText (optionText, "SETTING-UI_OPTION");

		helpText.text = LocalizationManager.Instance.GetText ("UI_HELP");
		LocalizationManager.Instance.AddText (helpText, "SETTING-UI_HELP");

		helpDetails.text = LocalizationManager.Instance.GetText ("HELP_TEXT");
		LocalizationManager.Instance.AddText (helpDetails, "HELP_TEXT");

		helpHeader.text = LocalizationManager.Instance.GetText ("UI_HELP");
		LocalizationManager.Instance.AddText (helpHeader, "UI_HELP");

		creditsText.text = LocalizationManager.Instance.GetText ("UI_CREDITS");
		LocalizationManager.Instance.AddText (creditsText, "SETTING-UI_CREDITS");

		vibrationText.text = LocalizationManager.Instance.GetText ("UI_VIBRATION");
		LocalizationManager.Instance.AddText (vibrationText, "SETTING-UI_VIBRATION");

		notificationText.text = LocalizationManager.Instance.GetText ("UI_NOTIFICATION");
		LocalizationManager.Instance.AddText (notificationText, "SETTING-UI_NOTIFICATION");

		musicText.text = LocalizationManager.Instance.GetText ("UI_MUSIC");
		LocalizationManager.Instance.AddText (musicText, "SETTING-UI_MUSIC");

		soundText.text = LocalizationManager.Instance.GetText ("UI_SOUND");
		LocalizationManager.Instance.AddText (soundText, "SETTING-UI_SOUND");

		incrementalZoom.text = LocalizationManager.Instance.GetText ("UI_INCREMENTAL_ZOOM");
		LocalizationManager.Instance.AddText (incrementalZoom, "SETTING-UI_INCREMENTAL_ZOOM");

		changeLanguage.text = "LANG";

		supportText.text = LocalizationManager.Instance.GetText ("SUPPORT");
		LocalizationManager.Instance.AddText (supportText, "SUPPORT");

		emailIdText.text = LocalizationManager.Instance.GetText ("EMAIL_ID");
		LocalizationManager.Instance.AddText (emailIdText, "EMAIL_ID");

		sendButtonText.text = LocalizationManager.Instance.GetText ("UI_CONTACT_US");
		LocalizationManager.Instance.AddText (sendButtonText, "UI_CONTACT_US");

		pressTapText.text = LocalizationManager.Instance.GetText ("TAP_ON_CONTACT_US");
		LocalizationManager.Instance.AddText (pressTapText, "UI-TAP_ON_CONTACT_US");

		privacyText.text = LocalizationManager.Instance.GetText ("PRIVACY_POLICY");
		LocalizationManager.Instance.AddText (privacyText, "PRIVACY_POLICY");

		resetdataButtonText.text = LocalizationManager.Instance.GetText ("RESET_DATA_BUTTON");
		LocalizationManager.Instance.AddText (resetdataButtonText, "RESET_DATA_BUTTON");

		topicLabel.text = LocalizationManager.Instance.GetText ("SUPPORT_TOPIC");
		LocalizationManager.Instance.AddText (topicLabel, "SUPPORT_TOPIC");

		inboxButtonText.text = LocalizationManager.Instance.GetText ("SUPPORT_INBOX");
		LocalizationManager.Instance.AddText (inboxButtonText, "SUPPORT_INBOX");

		selectionReasonText.text = LocalizationManager.Instance.GetText ("SELECT REASON");
		LocalizationManager.Instance.AddText (selectionReasonText, "SELECT REASON");

		// The close button is found by path under this object, so the prefab hierarchy must keep
		// "ContentHolder/Frame/Close".
		closeButton = gameObject.transform.Find ("ContentHolder/Frame/Close").GetComponent<Button> ();
		closeButton.onClick.RemoveAllListeners ();
		closeButton.onClick.AddListener (() => {
			TweenAnimationManager.Instance ().ButtonFeedback (closeButton.transform, Vector3.one, (Vector3.one * 0.8f));
			CloseButtonAction ();
		});
		selectedLang.text = LocalizationManager.Instance.GetNameWithKey (LocalizationManager.Instance.GetCurrentLanguage ());
		LocalizationManager.Instance.AddText (selectedLang, LocalizationManager.Instance.GetCurrentLanguage ().ToUpper ());

		// Registers the close routine with ExitTheGame; CloseButtonAction removes it again, so the
		// two calls stay paired.
		ExitTheGame.Instance ().AddActionToList (CloseButtonAction);


		contactUsButton.onClick.RemoveAllListeners ();
		contactUsButton.onClick.AddListener (() => {
			TweenAnimationManager.Instance ().ButtonFeedback (contactUsButton.transform, Vector3.one, (Vector3.one * 0.8f));
			// The email is read from the input field at click time rather than from
			// supportEmailID, and is stored through Hud before the mail is sent.
			string email_id = supportPanel.transform.Find ("eMailID InputField").GetComponent<InputField> ().text;
			Hud.Instance ().SetEmailAddress (email_id);
			STGameManager.Instance().SendSupportMail (email_id, topicIndex);
		});

		inboxButton.onClick.RemoveAllListeners ();
		inboxButton.onClick.AddListener (() => {
			TweenAnimationManager.Instance ().ButtonFeedback (inboxButton.transform, Vector3.one, (Vector3.one * 0.8f));
			Utility.DebugLogError ("Zendesk Request Creation Start");
			ZendeskSDK.ZDKRequests.ShowRequestList ();
			Utility.DebugLogError ("Zendesk Request Creation End)");
		});

		resetData.onClick.RemoveAllListeners ();
		resetData.onClick.AddListener (() => {
			// The internet check comes before the confirmation popup, so offline players never
			// reach ResetDataConfirmation.
			if(!Utility.IsInternetAvailable()){
				PopUp.Instance().CreateAlertWithOneButton ("ALERT_TITLE", "NO_INTERNET", "COMMON_OK");

				return ;
			}
			TweenAnimationManager.Instance ().ButtonFeedback (resetData.transform, Vector3.one, (Vector3.one * 0.8f));
			ResetDataConfirmation ();
			SoundManager.Instance ().playSound (SoundManager.SOUND_ID.SFX_POP_UP);

		});

		if (TwitterManager.Instance.isLogin) {
			twitterConnected.SetActive (true);
		} else {
			twitterConnected.SetActive (false);
		}
	}

	/// <summary>
	/// Builds a yes/no popup, hides its third button and replaces the stock listeners on the yes
	/// and no buttons with the reset and dismiss actions.
	/// </summary>
	void ResetDataConfirmation ()
	{
		PopUp.Instance ().CreatePopUp (POPUP_TYPE.YESNO, "ALERT_TITLE", "ALERT_RESET", "ALERT_YES", "CLOSE", "ALERT_NO");
		GameObject alert = PopUp.Instance ()._popupObject;
		Button yesButton = null;
		Button noButton = null;

		yesButton = alert.transform.Find ("Panel/Button1").GetComponent <Button> ();
		noButton = alert.transform.Find ("Panel/Button2").GetComponent <Button> ();
		GameObject closeButton = alert.transform.Find ("Panel/Button3").gameObject;
		closeButton.SetActive (false);

		yesButton.onClick.RemoveAllListeners ();
		noButton.onClick.RemoveAllListeners ();
		yesButton.onClick.AddListener (() => {
			
			STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.FLURRY,STAnalytics.EVENT_NAME.Reset_Data,new Dictionary<string, object> (){ { "Reset_Data_Current_level", Hud.Instance ()._currentLevel}},false);
			SoundManager.Instance ().playSound (SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
			TweenAnimationManager.Instance ().ButtonFeedback (yesButton.transform, Vector3.one, (Vector3.one * 0.8f));
			// StartCoroutine runs DeleteUser up to its first yield before returning, and the
			// button is then disabled so a second reset cannot start while the request is pending;
			// DeleteUser turns it back on if the server call fails.
			StartCoroutine (DeleteUser ());
			resetData.interactable = false;
			PopUp.Instance ().Destroy ();
		});

		noButton.onClick.AddListener (() => {

			SoundManager.Instance ().playSound (SoundManager.SOUND_ID.SFX_POPUP_CLOSE);
			TweenAnimationManager.Instance ().ButtonFeedback (noButton.transform, Vector3.one, (Vector3.one * 0.8f));
			PopUp.Instance ().Destroy ();
		}
		);
		PopUp.Instance().negativeActionButton = noButton;
	}

	/// <summary>
	/// Local data is wiped only after the server reports success. On failure the error is logged,
	/// local data stays and the reset button can be used again.
	/// </summary>
	IEnumerator DeleteUser ()
	{
		// A "ResetingdataBG" child of optionPanel covers the screen while the server request runs.
		GameObject resetingDataBG=optionPanel.transform.Find ("ResetingdataBG").gameObject;
		resetingDataBG.SetActive (true);
		string userName=SessionManager.Instance ().getUser ();


		WWW www;
		// The username comes from SessionManager and is appended to the query string as is.
		string uri = MainDriver.Instance ().getSKURL () + "users/delete.json?username=" + userName;
		www = new WWW (uri);
		yield return www;
		// On success the PlayerPrefs keys and four folders under Utility.getDataPath (Session,
		// GameInfo, FriendSession, AnalyticsData) are removed, which also drops the toggle
		// settings read in OnEnable.
		if (Utility.isSuccess (www.text)) {
			PlayerPrefs.DeleteAll ();
			string filePath = Utility.getDataPath ();
			string sessionDirectory = filePath +"/Session";
			string gameInfoDirectory = filePath +"/GameInfo";
			string friendsDirectory= filePath+"/FriendSession";
			string analyticsPath=filePath+ "/AnalyticsData";
			DeleteDirectory (sessionDirectory);
			DeleteDirectory (gameInfoDirectory);
			DeleteDirectory (friendsDirectory);
			DeleteDirectory (analyticsPath);

		} else {
			Utility.DebugLogError (userName + " not deleted: " + www.error);
			www.Dispose ();
			resetingDataBG.SetActive (false);
			resetData.interactable = true;
			yield break;
		}
		www.Dispose ();
		www = null;

		// After a successful wipe the only way out of this alert is its confirm button, which
		// flags MainDriver as resetting and quits the application.
		PopUp.Instance ().CreateAlertWithOneButton ("ALERT_TITLE", "ALERT_RESET_DONE", "COMMON_OK");

		GameObject _alertObj = PopUp.Instance ()._popupObject;
		GameObject closeButton = _alertObj.transform.Find ("Panel/Button2").gameObject;
		closeButton.SetActive (false);
		Button yesButton = _alertObj.transform.Find ("Panel/Button1").GetComponent <Button> ();
		yesButton.onClick.AddListener (() => {

			SoundManager.Instance ().playSound (SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
			TweenAnimationManager.Instance ().ButtonFeedback (yesButton.transform, Vector3.one, (Vector3.one * 0.8f));
			MainDriver.Instance ().isResetingData = true;
			Application.Quit ();
		}
		);
	}


	/// <summary>
	/// Deletes the folder and all its contents recursively; a path that does not exist is skipped,
	/// so a missing folder does not throw.
	/// </summary>
	void DeleteDirectory (string path)
	{
		if (System.IO.Directory.Exists (path)) {
			System.IO.Directory.Delete (path, true);
		}
	}

	void SendConfirmation ()
	{
		PopUp.Instance ().CreateAlertWithOneButton (string.Empty, "SEND_SUCCESSFULLY", "OK");
	}

	/// <summary>
	/// Shared by the close button, ShowCheatPanel and the ExitTheGame list. It saves the typed
	/// email, unregisters itself, and animates the screen out; the object is destroyed only inside
	/// the tween callback, so it stays alive if TweenAnimationManager is missing.
	/// </summary>
	void CloseButtonAction ()
	{
		string email_id = supportPanel.transform.Find ("eMailID InputField").GetComponent<InputField> ().text;
		Hud.Instance ().SetEmailAddress (email_id);
		ExitTheGame.Instance ().RemoveActionFromList (CloseButtonAction);
		SoundManager.Instance ().playSound (SoundManager.SOUND_ID.SFX_POPUP_CLOSE);		
		if (TweenAnimationManager.Instance () != null) {
			TweenAnimationManager.Instance ().PopUpOutgoing (this.gameObject.transform, 0.15f, () => {
				Destroy (this.gameObject);

			});
		}
		KongregateAPI kongregateAPI = KongregateAPI.GetAPI ();			
		kongregateAPI.Mobile.ButtonHide ();


	}

	/// <summary>
	/// Handler for TwitterManager.onLoginSuccess; a failed login only hides the connected mark, and
	/// Hud re-checks the login status in both cases.
	/// </summary>
	public void OnLoginSuccessTwitter (bool success)
	{
		if (success) {
			twitterConnected.SetActive (true);
			PopUp.Instance ().CreateAlertWithOneButton ("Twitter!","Twitter "+LocalizationManager.Instance.GetText ("ALERT_LOGIN_SUCCESS"), "OK");
			STGameManager.Instance().TriggerCurrentLevelOnlyEvent (STAnalytics.EVENT_NAME.TWITTER_CONNECTED);
		} else {
			twitterConnected.SetActive (false);
		}

		Hud.Instance ().CheckLoginStatus ();
	}

	/// <summary>
	/// Handler for FacebookManager.onLoginSuccess and also called directly with false after a
	/// logout; only a success shows the alert and schedules the session upload.
	/// </summary>
	public void OnLoginSuccessFacebook (bool success)
	{
		if (success) {
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.AM_STING_CONGRATULATION);
			fbConnected.SetActive (true);
			PopUp.Instance ().CreateAlertWithOneButton ("Facebook!","Facebook "+LocalizationManager.Instance.GetText ("ALERT_LOGIN_SUCCESS"), "OK");
			StartCoroutine (UploadUserSessionOnFBLogin());
			STGameManager.Instance().TriggerCurrentLevelOnlyEvent (STAnalytics.EVENT_NAME.FB_CONNECTED);
		} else
			fbConnected.SetActive (false);

		Hud.Instance ().CheckLoginStatus ();
	}

	/// <summary>
	/// Undoes the event subscriptions made in OnEnable, so a hidden or destroyed screen no longer
	/// receives login callbacks.
	/// </summary>
	public void OnDisable ()
	{
		FacebookManager.Instance.onLoginSuccess -= OnLoginSuccessFacebook;
		TwitterManager.Instance.onLoginSuccess -= OnLoginSuccessTwitter;

		if (dropDownBlocker != null) {		
			Destroy (dropDownBlocker);
		}
		KongregateAPI kongregateAPI = KongregateAPI.GetAPI ();			
		if (!kongregateAPI.Mobile.ButtonIsHidden ()) {
			kongregateAPI.Mobile.ButtonHide ();
		}


	}

	/// <summary>
	/// Waits five seconds before zipping and uploading the session files tagged as a Facebook login
	/// from settings.
	/// </summary>
	IEnumerator UploadUserSessionOnFBLogin(){
		yield return new WaitForSeconds(5);
		SessionManager.Instance ().zipAndUploadFiles (SessionManager.UPLOAD_SESSION.FbLogIn_Settings);
	}


	//Toggle the panels
	public void OnCLickToggle (String toggle)
	{
		optionPanel.SetActive (false);
		helpPanel.SetActive (false);
		creditScreenPanel.SetActive (false);
		supportPanel.SetActive (false);
		SoundManager.Instance ().playSound (SoundManager.SOUND_ID.SFX_TAP_GENERIC);
		switch (toggle) {
		case "Options":
			ClearSupportDropDownList ();
			optionPanel.SetActive (true);

			break;
		case "Help":
			ClearSupportDropDownList ();
			helpPanel.SetActive (true);
			STGameManager.Instance().TriggerCurrentLevelOnlyEvent (STAnalytics.EVENT_NAME.HELP_BUTTON);
			break;
		case "Credits":
			ClearSupportDropDownList ();
			creditScreenPanel.SetActive (true);
			STGameManager.Instance().TriggerCurrentLevelOnlyEvent (STAnalytics.EVENT_NAME.HELP_BUTTON);
			break;
		case "Support":
			supportPanel.SetActive (true);

			CreateDropDownList ();			
			// tickIndicator and supportEmailID are looked up here because Update relies on both
			// while the support panel is active.
			tickIndicator = supportPanel.transform.Find ("eMailID InputField/Checkmark").gameObject;
			supportEmailID = supportPanel.transform.Find ("eMailID InputField/Text").GetComponent<Text> ();
			placeHoldertext.text = LocalizationManager.Instance.GetText ("ENTER_EMAIL");
			LocalizationManager.Instance.AddText (placeHoldertext, "ENTER_EMAIL");
			// A stored address equal to the placeholder sentence exits the switch early, leaving
			// the field empty and the contact-us and inbox buttons in their current state.
			if (!string.IsNullOrEmpty (Hud.Instance ()._emailAddress)) {
				if (Hud.Instance ()._emailAddress.Equals ("PLEASE ENTER YOUR EMAIL ADDRESS"))
					break;
				supportPanel.transform.Find ("eMailID InputField").GetComponent<InputField> ().text = Hud.Instance ()._emailAddress;
				supportEmailID.text = Hud.Instance ()._emailAddress;
				contactUsButton.gameObject.SetActive (true);
				inboxButton.gameObject.SetActive (true);
				previousEmailAddress = Hud.Instance ()._emailAddress;
			}
			break;
		}
	}

	public void GooglePlayButtonAction ()
	{
		
		SoundManager.Instance ().playSound (SoundManager.SOUND_ID.SFX_TAP_GENERIC);
		// The connected mark is shown only if the player is already authenticated when
		// AuthenticateButton returns.
		if (!Social.localUser.authenticated) {
			TrexelsSocialManager.SharedInstance().AuthenticateButton();
			if(Social.localUser.authenticated){
				googleplayButton.transform.Find("Connected").gameObject.SetActive(true);
			}	

		} else {
			TrexelsSocialManager.SharedInstance().SignOut();
			googleplayButton.transform.Find("Connected").gameObject.SetActive(false);

		}

	}

	public void FacebookLoginLogout ()
	{
		SoundManager.Instance ().playSound (SoundManager.SOUND_ID.SFX_POP_UP);
		// When logged in, the popup's confirm button is rewired to log out and reuse
		// OnLoginSuccessFacebook(false) to hide the connected mark; when logged out, the login
		// result arrives later through the event hooked in OnEnable.
		if (FB.IsLoggedIn) {
			PopUp.Instance ().CreateAlertWithOneButton ("Facebook!", LocalizationManager.Instance.GetText ("ALERT_LOGOUT") + " facebook", "OK");
			Button yesbutton = PopUp.Instance ()._popupObject.transform.Find ("Panel/Button1").GetComponent<Button> ();

			yesbutton.onClick.RemoveAllListeners ();
			yesbutton.onClick.AddListener (() => {
				SoundManager.Instance ().playSound (SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
				TweenAnimationManager.Instance ().ButtonFeedback (yesbutton.transform, Vector3.one, (Vector3.one * 0.8f));
				FacebookManager.Instance.Logout ();
				OnLoginSuccessFacebook (false);
				PopUp.Instance ().Destroy ();
				STGameManager.Instance().TriggerSocialActionsEvent ("Facebook","Log Out", null);
			});
		} else{
			FacebookManager.Instance.LoginToFacebook ();
			STGameManager.Instance().TriggerSocialActionsEvent ("Facebook","Log In", null);
		}
			

		Hud.Instance ().CheckLoginStatus ();
	}

	public void TwitterLoginLogout ()
	{
		SoundManager.Instance ().playSound (SoundManager.SOUND_ID.SFX_POP_UP);
		if (!Utility.IsInternetAvailable ()) {
			PopUp.Instance ().CreateAlertWithOneButton ("ALERT_TITLE", "NO_INTERNET", "COMMON_OK");
			return;
		}
		// Login starts here and its result comes back through OnLoginSuccessTwitter; logout waits
		// for the alert's callback before signing out and clearing isLogin.
		if (!TwitterManager.Instance.isLogin) {
			TwitterManager.Instance.StartLogin ();
			STGameManager.Instance().TriggerSocialActionsEvent ("Twitter","Log In",null);
		} else {
			PopUp.Instance ().CreateAlertWithOneButton ("Twitter!", LocalizationManager.Instance.GetText ("ALERT_LOGOUT") + " twitter", "OK", () => {
				Twitter.LogOut();
				twitterConnected.SetActive (false);
				TwitterManager.Instance.isLogin = false;
			});
			STGameManager.Instance().TriggerSocialActionsEvent ("Twitter","Log Out",null);
		}
		Hud.Instance ().CheckLoginStatus ();
	}

	/// <summary>
	/// Keeps MainDriver's flag and the "Vibration" key in step with the toggle; one vibration plays
	/// as feedback when it is switched on.
	/// </summary>
	public void VibrationToggle ()
	{
		if (vibrationToggle.isOn) {
			MainDriver.Instance ().isVibrationEnable = true;
			PlayerPrefs.SetInt ("Vibration", 1);
			Handheld.Vibrate ();
		} else {
			MainDriver.Instance ().isVibrationEnable = false;
			PlayerPrefs.SetInt ("Vibration", 0);
		}
	}

	public void NotificationToggle ()
	{
		if (notificationToggle.isOn) {
			MainDriver.Instance ().isNotificationEnable = true;
			PlayerPrefs.SetInt ("Notification", 1);
		} else {
			MainDriver.Instance ().isNotificationEnable = false;
			PlayerPrefs.SetInt ("Notification", 0);
		}
	}

	/// <summary>
	/// On turn-on the loop to play is chosen by context: children under the Hud's quark object win
	/// first, then an open shop, then the active scene name. Scene names are compared one by one,
	/// so a scene not listed plays no music.
	/// </summary>
	public void MusicToggle ()
	{
		bool isOn;
		if (musicToggle.isOn) {
			SoundManager.Instance () .playSound (SoundManager.SOUND_ID.SFX_TAP_GENERIC);
			PlayerPrefs.SetInt ("Music", 1);
			if (Hud.Instance ().go_QuarkObject.transform.childCount != 0) {
				SoundManager.Instance ().playSound (SoundManager.SOUND_ID.LOOP_QUARK_MUSIC, true);
			} else if (Hud.Instance ().go_Shop.activeInHierarchy) {
				SoundManager.Instance ().playSound (SoundManager.SOUND_ID.LOOP_MUSIC_STORE, true);
			} else {
				string scene = SceneManager.GetActiveScene ().name;
				if (scene.Equals (Const.SCENE.AwayMission.ToString ())) {
					SoundManager.Instance ().PlayRandomAMMusic ();
				}
				
				if (scene.Equals (Const.SCENE.System.ToString ())) {
					SoundManager.Instance ().playSound (SoundManager.SOUND_ID.LOOP_SYSTEM, true);
				}

				if (scene.Equals (Const.SCENE.PvP.ToString ())) {
					SoundManager.Instance ().playSound (SoundManager.SOUND_ID.LOOP_PVP_BATTLE, true);
				}

				if (scene.Equals (Const.SCENE.ShipView.ToString ())) {
					SoundManager.Instance ().playSound (SoundManager.SOUND_ID.LOOP_SV, true);
				}

				if (scene.Equals (Const.SCENE.FleetSetup.ToString ())) {
					SoundManager.Instance ().playSound (SoundManager.SOUND_ID.LOOP_FLEET_SETUP, true);
				}
			}

			isOn = true;
		} else {
			SoundManager.Instance ().stopMusic ();
			PlayerPrefs.SetInt ("Music", 0);
			isOn = false;
		}
			
		// Logs both On and Off for the same change, with Off = !isOn, and passes !isOn to
		// TriggerSettingsChangesEvent.
		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL,STAnalytics.EVENT_NAME.MUSIC_TOGGLE,new Dictionary<string, object> (){ { "Current_level", Hud.Instance ()._currentLevel}, { "On", isOn }, { "Off", !isOn}},false);
		STGameManager.Instance().TriggerSettingsChangesEvent ("Music",!isOn);
	}

	public void ZoomToggle ()
	{
	}

	/// <summary>
	/// The tap sound plays after the key is set to 1, so turning effects on gives audible feedback.
	/// </summary>
	public void SFXToggle ()
	{
		if (sfxToggle.isOn) {
			PlayerPrefs.SetInt ("sfx", 1);
			SoundManager.Instance ().playSound (SoundManager.SOUND_ID.SFX_TAP_GENERIC);
		} else {
			PlayerPrefs.SetInt ("sfx", 0);
		}
	}

	public void ShowLanguagePanel ()
	{
		TweenAnimationManager.Instance ().ButtonFeedback (changeLanguageButton.transform, Vector3.one, (Vector3.one * 0.8f));
		// The panel is created from a prefab and parented to the Hud object with
		// worldPositionStays false, so it keeps its prefab layout.
		GameObject languagePanel = ResourceDatabase.Instance ().GetPrefab ("LanguagePanel");
		languageGO = Instantiate (languagePanel) as GameObject;
		GameObject parentObject = Hud.Instance ().gameObject;
		Button continueButton = languageGO.transform.Find ("PopUpBG/Continue").transform.GetComponent<Button> ();
		languageGO.transform.SetParent (parentObject.transform, false);
		if (TweenAnimationManager.Instance () != null) {
			TweenAnimationManager.Instance ().PopUpIncoming (languageGO.transform.GetChild (0).transform, 0.4f);
		}


		continueButton.onClick.RemoveAllListeners ();
		continueButton.onClick.AddListener (() => {
			TweenAnimationManager.Instance ().ButtonFeedback (continueButton.transform, Vector3.one, (Vector3.one * 0.8f));
			if (TweenAnimationManager.Instance () != null) {
				// After the outgoing tween, the language label is refreshed first, then
				// LanguageSelection.OnClickOk runs and the panel is destroyed; nothing here runs
				// if TweenAnimationManager is missing.
				TweenAnimationManager.Instance ().PopUpOutgoing (languageGO.transform.GetChild (0).transform, 0.15f, () => {
					selectedLang.text = LocalizationManager.Instance.GetNameWithKey (LocalizationManager.Instance.GetCurrentLanguage ());
					LocalizationManager.Instance.AddText (selectedLang, LocalizationManager.Instance.GetCurrentLanguage ().ToUpper ());
					LanguageSelection languageSelection = languageGO.GetComponent<LanguageSelection> ();
					languageSelection.OnClickOk ();

					Destroy (languageGO.gameObject);

				});
			}

		});

	}

	private void CloseLanguagePanel ()
	{
		Destroy (languageGO);
	}

	/// <summary>
	/// Closes the settings screen first, then asks Hud to show the cheat panel.
	/// </summary>
	public void ShowCheatPanel(){
		CloseButtonAction ();
			Hud.Instance ().EnableCheatPanel (true);
	}


	public void OnClickSend ()
	{
	}

	private bool IsValidEmail (string email)
	{
		if (!email.Contains ("@")) {
			return false;
		}

		string[] pieces = email.Split (new char[] { '@' });
		if ((pieces [0].Length > 0) && (pieces [1].Contains ("."))) {
			string[] domains = pieces [1].Split (new char[] { '.' });
			if ((domains [0].Length > 2) && (domains [1].Length > 1)) {

				return true;
			} else {

				return false;
			}
		} else {

			return false;
		}
	}

	/// <summary>
	/// Topic keys are translated in place and appended to m_DropOptions, then added to the
	/// dropdown, so index 0 is the bug-report topic.
	/// </summary>
	public void CreateDropDownList ()
	{
		string concatenatedStr = "REPORT_GAME_BUG,PURCHASING_ISSUES,FEATURE_REQUEST,OTHERS" ;
		string[] words = concatenatedStr.Split (',');
		for (int k = 0; k < words.Length; k++) {
			words [k] = LocalizationManager.Instance.GetText (words [k]);
		}			
		m_DropOptions.AddRange (words);
		optionType = LocalizationManager.Instance.GetText (m_DropOptions [0].ToString().ToUpper());
		m_Dropdown.AddOptions (m_DropOptions);
	}

	public void ClearSupportDropDownList ()
	{
		if (m_Dropdown.options != null) {
			m_Dropdown.ClearOptions ();
			m_DropOptions.Clear ();
		}
	}

	void Update ()
	{
		// Turns off the sorting override on the generated "Dropdown List" canvas each frame while
		// it exists, so the open list draws in the parent canvas order.
		if (m_Dropdown.transform.Find ("Dropdown List") != null && m_Dropdown.transform.Find ("Dropdown List").transform.GetComponent<Canvas> ().overrideSorting) {
			m_Dropdown.transform.Find ("Dropdown List").transform.GetComponent<Canvas> ().overrideSorting = false;
		}
		if (supportPanel.activeSelf) {
			// The tick shows when the typed text is a valid address, or when nothing is typed and
			// the placeholder text itself is a valid address. Only the input field's own text is
			// saved, and SaveEmailAddress skips it when it matches the last saved value.
			if (((!string.IsNullOrEmpty (supportEmailID.text)) && IsValidEmail (((string)supportEmailID.text).ToString ())) || (!string.IsNullOrEmpty (placeHoldertext.text) && (string.IsNullOrEmpty (supportEmailID.text)) && IsValidEmail (((string)placeHoldertext.text).ToString ()))) {
				tickIndicator.SetActive (true);
				pressTapText.gameObject.SetActive (true);
				string email_id = supportPanel.transform.Find ("eMailID InputField").GetComponent<InputField> ().text;
				if (IsValidEmail (email_id)) {
					SaveEmailAddress (email_id);
				}

			} else {
				tickIndicator.SetActive (false);

				pressTapText.gameObject.SetActive (false);

			}
		}

	}

	void SaveEmailAddress (string email)
	{
		if (email != previousEmailAddress) {
			Hud.Instance ().SetEmailAddress (email);
			previousEmailAddress = email;
		}
	}

	/// <summary>
	/// Stores both the option text and the raw index; topicIndex is what SendSupportMail receives.
	/// Index 0 leaves topictype unchanged.
	/// </summary>
	public void DropDown_IndexChanged (int index)
	{
		optionType = m_DropOptions [index];
		topicIndex = index;
		if (index == 1) {
			topictype = TOPIC_TYPE.FEATURE_REQUEST;
		} else if (index == 2) {
			topictype = TOPIC_TYPE.PURCHASING_ISSUE;
		} else if (index == 3) {
			topictype = TOPIC_TYPE.FEATURE_REQUEST;
		} else if (index == 4) {
			topictype = TOPIC_TYPE.FEATURE_REQUEST;
		}
	}

	public void PrivacyPolacyButtonAction ()
	{
		TweenAnimationManager.Instance ().ButtonFeedback (privacyButton.transform, Vector3.one, (Vector3.one * 0.8f));
		// The link comes from the master values under "privacypolicyLink"; an empty or missing
		// value falls back to the fixed page below.
		string url = MVController.Instance ().getStringMasterValueBasedOnKey ("privacypolicyLink");
		if (string.IsNullOrEmpty (url)) {
			url = "https://www.kongregate.com/pages/privacy";
		}
		Application.OpenURL (url);
	}

	public void KongregateButtonAction ()
	{
		// Opening the window requires a connection; offline players get the same alert as the
		// reset and Twitter actions.
		if (!Utility.IsInternetAvailable ()) {
			PopUp.Instance ().CreateAlertWithOneButton ("ALERT_TITLE", "NO_INTERNET", "COMMON_OK");
			return;
		}
		KongregateAPI kongregateAPI = KongregateAPI.GetAPI ();
		kongregateAPI.Mobile.OpenKongregateWindow ();


	}
}
