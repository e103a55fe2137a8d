/*
 * Wraps the Facebook Unity SDK for the game: SDK start-up, login, the player's profile and
 * picture, the friends list with pictures, app requests and link sharing. Control moves through
 * SDK callbacks: Initialize leads to OnInitComplete, which starts login if needed; HandleResult
 * waits for the login, then requests /me, and InitializePlayerInfo loads the picture before
 * PlayerProfilePictureLoaded raises onProfileInfoLoaded. A stored FB_Status preference, written
 * after a login, lets Awake restart the SDK on later launches. callbackShareGame holds a share
 * that was put off until login; ResetShareCallback runs or drops it after each login result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Facebook.MiniJSON;

public struct ProfileInfo
{
	public string id;
    public string name;
	public string profilePictureUrl;
	public Sprite profilePicture;
	public bool isInvitable;
	
	/// <summary>
	/// Reads the "username" and "name" keys. A missing key gives null from the Hashtable indexer,
	/// so ToString throws a NullReferenceException. The picture fields start empty and the profile
	/// is not marked invitable.
	/// </summary>
	public ProfileInfo(Hashtable hashData)
	{
		id = hashData["username"].ToString();
		name = hashData["name"].ToString();
        profilePictureUrl = string.Empty;
		profilePicture = null;
		isInvitable = false;
	}
}

public class FacebookManager : MonoBehaviour
{
	/// <summary>
	/// Filled lazily by Instance and never set anywhere else here.
	/// </summary>
	private static FacebookManager _instance = null;

	public string fbGameLink = "https://fb.me/YOUR_APP_LINK_ID";
	public string shareImageLink = "https://assets.example/sprites/v-0-9-11/103/character.png";
	private string facebookID;
	private string facebookName;
	private Sprite playerProfilePic;

	/// <summary>
	/// Keyed by friend id and replaced with a new dictionary on each friends fetch.
	/// </summary>
	public Dictionary<string , ProfileInfo> playingFriendsInfoDictionary;

	/// <summary>
	/// Expected friend total, compared with the dictionary size to tell when every friend's picture
	/// callback has arrived.
	/// </summary>
	private int playingFriendsCount;
	
	/// <summary>
	/// Because ProfileInfo is a struct, the picture coroutines write into this field directly
	/// rather than into a copy.
	/// </summary>
	private ProfileInfo playerProfile;
	public string playerFBID;
	public event Action<int> onPlayingFriendsFetched;
	public event Action<ProfileInfo> onProfileInfoLoaded;
	public event Action<bool> onLoginSuccess;
	public event Action<string> onAppRequestSuccess;
	public event Action<bool> LogoutCallBack;
	private static Action dec;

	/// <summary>
	/// Pending share to run after a successful login. ResetShareCallback clears it.
	/// </summary>
	public event Action callbackShareGame;

	public static FacebookManager Instance
	{
		get
		{
			// Searches for a GameObject named "Facebook" only while nothing is cached. If none is
			// found, this returns null and the search is repeated on the next access.
			if ( _instance == null )
			{
				// find the gameObject
				if ( GameObject.Find( "Facebook" ) != null && GameObject.Find( "Facebook" ).GetComponent<FacebookManager>() != null )
					_instance = GameObject.Find( "Facebook" ).GetComponent<FacebookManager>();
			}
			return _instance;
		}
	}

	public void Initialize()
	{
		FB.Init( OnInitComplete, OnHideUnity , null);	
	}
    //Initialisation Complete
	private void OnInitComplete()
	{
		if ( FB.IsInitialized )
		{
			FB.ActivateApp();
		}
		else
		{
			Debug.Log( "<FacebookManager> Failed to Initialize the Facebook SDK." );
		}
		// Runs even when initialization failed. In that case LoginToFacebook calls Initialize
		// again instead of logging in.
		if ( !FB.IsLoggedIn )
		{
			LoginToFacebook();
		}
	}
	//Hide Unity
	private void OnHideUnity ( bool isGameShown  )
	{
		
	}

	void Awake()
	{
		// Starts the SDK automatically only when FB_Status is 1. CheckIfFBLoginSuccessful writes 1
		// and Logout writes 0.
		if( !FB.IsInitialized && PlayerPrefs.HasKey("FB_Status"))
		{
			int fbStatus = PlayerPrefs.GetInt("FB_Status");
			if(fbStatus == 1)
			{
				Initialize();
			}
		}
	}

	public void LoginToFacebook()
	{
		if(!Utility.IsInternetAvailable()){
			PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE" ,"NO_INTERNET" , "COMMON_OK" , null );
			return;
		}

		// When the SDK is not ready, Initialize runs instead, and OnInitComplete calls back into
		// this method if the player is not logged in.
		if ( FB.IsInitialized )
		{
			List<string> permissions = new List<string> () { "public_profile", "email", "user_friends" };
			FB.LogInWithReadPermissions( permissions, HandleResult );
		}
		else
		{
			Initialize();
		}
	}

	private void OnLoginComplete()
	{
	}

	public void FetchPlayer()
	{
		if ( FB.IsLoggedIn )
		{
			// Despite the indentation, only the event call is guarded. The /me request runs
			// whenever the player is logged in.
			if ( onLoginSuccess != null )
				onLoginSuccess( FB.IsLoggedIn );
				FB.API("/me?fields=id,name",	
				HttpMethod.GET, InitializePlayerInfo);
        }
		else
		{
            PopUp.Instance().CreateAlertWithOneButton(
				"ALERT_TITLE" ,
				LocalizationManager.Instance.GetText("ALERT_LOGIN_REQUEST")+" Facebook "+ LocalizationManager.Instance.GetText( "ALERT_POINTING_TO_SETTING" ),"OK" ,null
			);
		}
	}

	/// <summary>
	/// An error or a cancel drops the pending share without running it. A non-empty raw result
	/// starts the login wait. An empty response leaves the pending share in place.
	/// </summary>
	void HandleResult(IResult result)
	{
		if (result == null)
		{
			return;
		}

		if (!String.IsNullOrEmpty(result.Error))
		{
			Debug.Log("Error Response:\n" + result.Error);
			StartCoroutine(ResetShareCallback(0f));
		}
		else if (result.Cancelled)
		{
			Debug.Log("Cancelled Response:\n" + result.RawResult);
			StartCoroutine(ResetShareCallback(0f));
		}
		else if (!String.IsNullOrEmpty(result.RawResult))
		{
			Debug.Log("Success Response: is Logged in "+ FB.IsLoggedIn);
			StartCoroutine(CheckIfFBLoginSuccessful());
		}
		else
		{
			Debug.Log("Empty Response\n");
		}
	}

	IEnumerator CheckIfFBLoginSuccessful()
	{
		// Polls once per frame until the SDK reports a login. The coroutine never finishes if that
		// never happens.
		while (!FB.IsLoggedIn)
        {
			yield return null;
        }
		// Here the /me request is made only when something subscribes to onLoginSuccess, unlike in
		// FetchPlayer.
		if(onLoginSuccess != null)
		{
			onLoginSuccess(FB.IsLoggedIn);
			FB.API("/me?fields=id,name",	
			HttpMethod.GET, InitializePlayerInfo);
		}
        PlayerPrefs.SetInt("FB_Status" , 1);
		// After 0.2 seconds, runs the pending share, if any, and clears it.
		StartCoroutine(ResetShareCallback(0.2f , true));
	}

	public void Logout()
	{
		if ( FB.IsLoggedIn )
		{
			FB.LogOut();
			PlayerPrefs.SetInt("FB_Status" , 0);
		}

		// Raised with false even when no one was logged in.
		if ( LogoutCallBack != null )
			LogoutCallBack( false );
	}

	private void InitializePlayerInfo(IGraphResult result)
	{	
		Debug.Log("*********"+result.RawResult);
		var parsedResponse = Util.DeserializeJSONProfile( result.RawResult );
		Debug.Log("*********"+result.RawResult);
		// Replaces the whole profile, so any earlier picture and URL are dropped until the new
		// picture loads.
		playerProfile = new ProfileInfo();
		playerProfile.id = parsedResponse["id"].ToString();
		playerFBID = playerProfile.id;
		Debug.Log("<<FacebookManager>> InitializePlayerInfo() : "+playerFBID);
		playerProfile.name = parsedResponse["name"].ToString();
		LoadPicture( playerProfile.id , PlayerProfilePictureLoaded );
	}

	//1st call for profile info
	//Load the profile picture from FB URL
	private void LoadPicture( string facebookID , Action<Texture2D> callback )
	{
		// Takes a 180 by 180 picture path from Util, queries it through the Graph API, and
		// extracts the image URL from the response before downloading it.
		string pictureurl = Util.GetPictureURL( facebookID , 180 , 180 );
		FB.API( pictureurl ,HttpMethod.GET, result =>
			{
				string url = Util.DeserializePictureURLString( result.RawResult );
				StartCoroutine( LoadSinglePictureEnumerator( url , callback ) );
			}
		);
	}

	IEnumerator LoadSinglePictureEnumerator( string url , Action<Texture2D> callback )
	{
		// Always written to the player's profile, whatever callback is passed.
		playerProfile.profilePictureUrl = url;
		WWW request = new WWW(url);
		// Waits until the WWW download has finished.
		yield return StartCoroutine( request );
		// When no texture arrives, the callback is skipped, so onProfileInfoLoaded does not fire
		// for this load.
		if ( request.texture != null )
		{
			callback(request.texture);
		}
		request.Reset();
	}

	//2nd call for profile info
	private void PlayerProfilePictureLoaded( Texture2D texture )
	{
		// The fixed 180 by 180 rect matches the size requested in LoadPicture, so it relies on the
		// texture being at least that large.
		playerProfilePic = Sprite.Create( texture , new Rect(0,0,180,180) , new Vector2(0.5f,0.5f) );
		playerProfile.profilePicture = playerProfilePic;
		if(onProfileInfoLoaded != null)
			onProfileInfoLoaded( playerProfile );
	}
	 
	//Friends Information
	public void FetchPlayingFriendsInformation()
	{
	    FB.API( "/me/friends?fields=id,name,picture.width(180).height(180),limit=1000" ,
		HttpMethod.GET, PlayingFriendsInfoLoaded );
	}

	private void PlayingFriendsInfoLoaded(IGraphResult result)
	{
		// Built before any picture finishes. Friend callbacks add to whichever dictionary is
		// current when they complete.
		playingFriendsInfoDictionary = new Dictionary<string, ProfileInfo>();
		List<object> friendsList = Util.DeserializeJSONFriends( result.RawResult );
		// Completion is counted against this total. For example, with 3 friends the third callback
		// brings the count to 3 and the event fires. With zero friends, or two entries sharing an
		// id, the count is never reached and the event never fires.
		playingFriendsCount = friendsList.Count;
		for(int i = 0; i < friendsList.Count; i++)
		{
			Dictionary<string, object> dict = friendsList[i] as Dictionary<string, object>;
			// Each struct copy is passed by value into its coroutine, so the picture comes back
			// only through the callback argument.
			ProfileInfo friendsProfileInfo = new ProfileInfo();
			friendsProfileInfo.id = dict["id"] as string;
			friendsProfileInfo.name = dict["name"] as string;
			friendsProfileInfo.isInvitable = true;
			friendsProfileInfo.profilePictureUrl = Util.GetInvitableFriendsPictureURL(dict);
			LoadFriendsProfilePicture(friendsProfileInfo, FriendProfilePictureLoaded);
		}
	}

	private void LoadFriendsProfilePicture(ProfileInfo profileinfo, Action<ProfileInfo> callback)
	{
		StartCoroutine(LoadFriendsPictureEnumerator( profileinfo , callback));
	}

	private IEnumerator LoadFriendsPictureEnumerator(ProfileInfo profileInfo, Action<ProfileInfo> callback)
	{
		WWW request = new WWW(profileInfo.profilePictureUrl);
		yield return StartCoroutine(request);
		// The failure branch still reports the friend, so the expected count can still be reached.
		if ( string.IsNullOrEmpty( request.error ) && request.texture != null )
		{
			Sprite pic = Sprite.Create( request.texture , new Rect(0,0,180,180) , new Vector2(0.5f,0.5f) );
			profileInfo.profilePicture = pic;
			callback( profileInfo);
		}
		else
		{
			// Still report the friend, without a picture.
			callback( profileInfo );
		}
		request.Reset();
	}

	private void FriendProfilePictureLoaded(ProfileInfo profileInfo)
	{
		string id = profileInfo.id;
		if( ! playingFriendsInfoDictionary.ContainsKey( id ) )
		{
			playingFriendsInfoDictionary.Add( id , profileInfo );
		}

		if( playingFriendsInfoDictionary.Count == playingFriendsCount )
		{
			// The event passes 0, not the friend count.
			if( onPlayingFriendsFetched != null )
				onPlayingFriendsFetched( 0 );
		}
	}

	public void ChallengeFriend(string facebookID, OGActionType requestType)
	{
		var friendIDs = new List<string>();
		friendIDs.Add(facebookID);

		IDictionary<string , object> extraData = new Dictionary<string , object>();
		extraData.Add( "Type", "Send" );
        extraData.Add( "Name" , "App Invite" );

		string extraDataString = Json.Serialize(extraData);
		Debug.Log("friendIDs : "+ facebookID);

		// Sends to the single friend with no filters or exclusions, a maximum of 100 recipients,
		// and the MiniJSON-encoded extra data.
		FB.AppRequest( 
			"Play this game! Its awesome..",
			friendIDs

			,null
			,null
			,100 
			,extraDataString
			,"NorvaDor" ,
			result => {
				
				// A result without error text that was not cancelled counts as success and reports the friend's id.
				if (!String.IsNullOrEmpty(result.Error))
				{
					Debug.Log("AppRequest Error: " + result.Error);
				}
				else if (result.Cancelled)
				{
					Debug.Log("AppRequest Cancelled");
				}
				else if( onAppRequestSuccess != null )
				{
					onAppRequestSuccess( facebookID );
				}
			}
		);
	}

	public void AppInvite()
	{
        FB.Mobile.AppInvite(new Uri("https://play.google.com/store/apps/details?id=com.fenrerio.norvador"), null,null);
	}

    /// <summary>
    /// LvlUpPvp 1 checks the level-up share quest, 2 checks the PvP share achievement, and 0 checks
    /// neither. The checks and analytics run right after ShareLink is called, before the share
    /// result is known.
    /// </summary>
    public void ShareLinkOnFacebook(int LvlUpPvp = 0)
	{
        if (!Utility.IsInternetAvailable())
        {
            PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE" , "NO_INTERNET" , "OK" ,null);
			// Moves the popup's parent to the end of its siblings so it draws above the other UI.
			PopUp.Instance()._popupObject.transform.parent.SetAsLastSibling();
            return;
        }

		if(FB.IsLoggedIn)
		{
			string link = string.Empty;

			link = "https://play.google.com/store/apps/details?id=com.example.sharedgame";
			
			FB.ShareLink(
				new Uri( link ),
				"NorvaDor Game" , " share game desc",
				new Uri( "https://assets.example/SplashScreen.png" ),
				ShareCallback
			);
            switch (LvlUpPvp)
            {
                case 1:
                    QuestManager.Instance().CheckShareLevelUpQuest();
                    break;
                case 2:
                    AchievementManager.Instance().CheckSharePvpResultAchievement();
                    break;
            }

            var attribute = new Dictionary<string, object>() { { "Current_level", Hud.Instance()._currentLevel }, { "Typeof_share", LvlUpPvp } };
            STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.FB_SHARE, attribute);
            STGameManager.Instance().TriggerSocialActionsEvent("Facebook", "Share Link", "Sharing app link");
		}
		else
		{
			// The retry after login calls ShareLinkOnFacebook with the default 0, so the quest or
			// achievement check is not repeated.
			callbackShareGame = new Action(shareCallBackOnLoginSuccess);
            PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "PLEASE_LOGIN_FB_ALERT", "OK", null);
		}
	}
    public void shareCallBackOnLoginSuccess()
    {
		ShareLinkOnFacebook();
    }

	/// <summary>
	/// Waits for the delay and runs the pending share only when callCallback is true. In both cases
	/// it clears the pending share.
	/// </summary>
	public IEnumerator ResetShareCallback(float delay = 0f , bool callCallback = false)
	{
		yield return new WaitForSeconds(delay);
		if ( callbackShareGame != null)
		{
			if(callCallback)
			{
				callbackShareGame();
			}
			callbackShareGame = null;
		}
	}

    public void ShareScreenshotOnFacebook()
    {
        if (!Utility.IsInternetAvailable())
        {
            PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "NO_INTERNET", "COMMON_OK", null);
            return;
        }

        if (FB.IsLoggedIn)
        {
            // The coroutine waits for the end of the frame and then shares the link with no level
            // flag.
            StartCoroutine(TakeScreenshotAndShare());
            STGameManager.Instance().TriggerSocialActionsEvent("Facebook", "Share", "Share Screenshot");
        }
        else
        {
			// Stored so that a successful login from the popup's button retries the share through
			// CheckIfFBLoginSuccessful.
			callbackShareGame = new Action(shareCallBackOnLoginSuccess);
            PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "PLEASE_LOGIN_FB_ALERT", "Login", () => {
                FacebookManager.Instance.LoginToFacebook();
            } , true );
        }

	}

	private IEnumerator TakeScreenshotAndShare()
	{
		yield return new WaitForEndOfFrame();

		ShareLinkOnFacebook();
	}

	private void ShareCallback (IShareResult result) 
	{
		// Order matters: cancel, then error, then a post id that is only logged. The success popup
		// shows only when none of these apply.
		if (result.Cancelled)
		{
			Debug.Log("Share Cancelled");
		}
		else if (!string.IsNullOrEmpty(result.Error)) 
		{
			Debug.Log("ShareLink Error: " + result.Error);
		}
		else if (!string.IsNullOrEmpty(result.PostId)) 
		{
			Debug.Log ("Share result :" + result.PostId);
		}
		else
		{
            PopUp.Instance().CreateAlertWithOneButton("FB_SHARE_SUCCESS_HEADER", "FB_SHARE_SUCCESS_MSG", "OK", null);
            //  remove below msg popup ok button
            if (Hud.Instance() != null && Hud.Instance().GetComponent<LevelUpUI>().levelUpPopup != null && PopUp.Instance()._popupObject != null)
            {
                // Reparents the success popup under the level-up popup without keeping world
                // position, then hides its Panel/Button2 child.
                PopUp.Instance()._popupObject.transform.SetParent(Hud.Instance().GetComponent<LevelUpUI>().levelUpPopup.transform, false);
                GameObject gg = PopUp.Instance()._popupObject.transform.Find("Panel/Button2").gameObject;
                if (gg != null)
                {
                    gg.SetActive(false);
                }
            }
		}
	}
}
