/*
 * Lets Unity code ask an Android Java plugin class to request and check runtime permissions. Each
 * public static entry point first runs initialize if needed, which caches the plugin class and the
 * current Unity activity in static fields, then passes the activity and a permission number to a
 * static Java method. checkDontAskAgain keeps a per-permission state in PlayerPrefs, and a string
 * result reaching permissionRequestCallbackInternal becomes a bool for the static
 * PermissionRequestCallback.
 */
using UnityEngine;
using System;

public class PermissionGranter : MonoBehaviour
{

	//In C# AndroidPermission, value order in the enum is part of the public API, do not splice items out of the middle of the list!
	public enum AndroidPermission
	{
		/// <summary>
		/// Incoming ints are compared against these values, so checkDontAskAgain treats 3 as
		/// READ_PHONE_STATE and 2 as WRITE_EXTERNAL_STORAGE.
		/// </summary>
		NONE = 0,
		READ_EXTERNAL_STORAGE = 1,
		WRITE_EXTERNAL_STORAGE = 2,
		READ_PHONE_STATE = 3,
		CALL_PHONE = 4,
		READ_CALL_LOG = 5,
		WRITE_CALL_LOG = 6,
		ADD_VOICEMAIL = 7,
		USE_SIP = 8,
		PROCESS_OUTGOING_CALLS = 9,
		CAMERA = 10,
		READ_CONTACTS = 11,
		WRITE_CONTACTS = 12,
		GET_ACCOUNTS = 13,
		SEND_SMS = 14,
		RECEIVE_SMS = 15,
		READ_SMS = 16,
		RECEIVE_WAP_PUSH = 17,
		RECEIVE_MMS = 18,
		READ_CALENDAR = 19,
		WRITE_CALENDAR = 20,
		ACCESS_FINE_LOCATION = 21,
		ACCESS_COARSE_LOCATION = 22,
		RECORD_AUDIO = 23,
		BODY_SENSORS = 24
	}

	PermissionController permissionController;

	#region Singleton
	static bool initialized;
	private static AndroidJavaClass permissionGranterClass;
	private static AndroidJavaObject activity;
	#endregion

	#region aaa
	private const string WRITE_EXTERNAL_STORAGE = "WRITE_EXTERNAL_STORAGE";
	private const string PERMISSION_GRANTED = "PERMISSION_GRANTED";
	private const string PERMISSION_DENIED = "PERMISSION_DENIED";
	private const string PERMISSION_GRANTER = "PermissionGranter";

	public static Action<bool> PermissionRequestCallback = null;
	#endregion

	void Start(){
		// Finds the object by the name Awake forces onto it; GameObject.Find returns the first
		// active object with that name.
		permissionController = GameObject.Find (PERMISSION_GRANTER).GetComponent<PermissionController> ();
	}




	public static void GrantPermission(int permission)
	{
		if(!initialized){
			initialize();
		}
		permissionGranterClass.CallStatic("grantPermission", new object[]{activity,permission});
	}
	public void Awake(){
	
		DontDestroyOnLoad(gameObject);

		if(name != PERMISSION_GRANTER){
			name = PERMISSION_GRANTER;
		}
	}

	/// <summary>
	/// Both handles start null, so every static caller runs this before CallStatic; the flag is set
	/// last.
	/// </summary>
	private static void initialize()
	{
		permissionGranterClass = new AndroidJavaClass ("com.fenrerio.unityplugins.PermissionGranter");

		AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		activity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");

		initialized = true;

	}

	private void permissionRequestCallbackInternal(string message){
		Debug.Log ("message : " + message);
		Debug.Log ("PPPP : permission for " + (PermissionController.OPTIONS)(PermissionController.selectedPermission));

		// Only the exact string PERMISSION_GRANTED gives true; PERMISSION_DENIED or any other
		// message gives false.
		bool result = (message == PERMISSION_GRANTED) ? true : false;

		if (PermissionRequestCallback != null) {
			PermissionRequestCallback (result);
		}
	}


	public static void checkOS(){

		if(!initialized){
			initialize();
		}

		// The version is written to the shared PermissionController.osVersion rather than
		// returned.
		PermissionController.osVersion = permissionGranterClass.CallStatic<int>("getAndroidVersion", new object[]{activity});
	}

	public static void checkDontAskAgain(int permission){
		if(!initialized){
			initialize();
		}

		bool result = permissionGranterClass.CallStatic<bool>("checkDontAskAgain", new object[]{activity, permission});
					
		// The stored state moves from 0 to 1 when the plugin reports true, and from 1 to 2 when it
		// later reports false. State 2 is never changed here. At 0 a true result stores 1, and the
		// next check then sees true, so the value stays 1 within that call. At 0 a false result
		// leaves it at 0.
		if((int)permission == (int)PermissionGranter.AndroidPermission.READ_PHONE_STATE) {
			if (PlayerPrefs.GetInt ("dontAskAgain_READ_PHONE_STATE", 0) == 0) {
				if (result == true) {
					PlayerPrefs.SetInt ("dontAskAgain_READ_PHONE_STATE", 1); //1
				}
			}	

			if (PlayerPrefs.GetInt ("dontAskAgain_READ_PHONE_STATE") == 1) {
				if (result == false) {
					PlayerPrefs.SetInt ("dontAskAgain_READ_PHONE_STATE", 2); //2
				}
			}
		}

		// Same state steps as above, under this permission's own key.
		if ((int)permission == (int)PermissionGranter.AndroidPermission.WRITE_EXTERNAL_STORAGE) {
			if (PlayerPrefs.GetInt ("dontAskAgain_WRITE_EXTERNAL_STORAGE", 0) == 0) {
				if (result == true) {
					PlayerPrefs.SetInt ("dontAskAgain_WRITE_EXTERNAL_STORAGE", 1); //1
				}
			}
			if (PlayerPrefs.GetInt ("dontAskAgain_WRITE_EXTERNAL_STORAGE") == 1) {
				if (result == false) {
					PlayerPrefs.SetInt ("dontAskAgain_WRITE_EXTERNAL_STORAGE", 2); //2
				}
			}
		}
	}

	public static void GrantPermissionCheck(int permission, bool withoutDialog){
		if(!initialized){
			initialize();
		}
		permissionGranterClass.CallStatic("grantPermissionCheck", new object[]{activity,permission});
	}
}
