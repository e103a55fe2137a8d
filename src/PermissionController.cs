using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Runs the PermissionCheck scene: on Android 6 and later it asks for storage access through
/// PermissionGranter (on the same object "PermissionGranter") and then opens the Loader scene;
/// elsewhere there is nothing to ask and the Loader scene opens at once.
/// </summary>
public class PermissionController : MonoBehaviour
{
	public enum OPTIONS
	{
		NONE = 0,
		WRITE_EXTERNAL_STORAGE = 1,
		READ_PHONE_STATE = 2
	}

	/// <summary>
	/// The permission being asked for, as an OPTIONS value.
	/// </summary>
	public static int selectedPermission = (int)OPTIONS.NONE;

	/// <summary>
	/// Android API level, filled in by PermissionGranter.checkOS.
	/// </summary>
	public static int osVersion = 0;

	/// <summary>
	/// Runtime permissions exist from Android 6 (API 23) on.
	/// </summary>
	private const int RUNTIME_PERMISSION_API_LEVEL = 23;

	private bool isLoaderRequested = false;

	void Start()
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			OpenLoader();
			return;
		}

		PermissionGranter.checkOS();
		if (osVersion < RUNTIME_PERMISSION_API_LEVEL)
		{
			OpenLoader();
			return;
		}

		selectedPermission = (int)OPTIONS.WRITE_EXTERNAL_STORAGE;
		PermissionGranter.PermissionRequestCallback = OnPermissionResult;
		PermissionGranter.GrantPermission((int)PermissionGranter.AndroidPermission.WRITE_EXTERNAL_STORAGE);
	}

	/// <summary>
	/// The game goes on either way; the answer is recorded for the "don't ask again" state, and
	/// the game then keeps its data in the app's own folder.
	/// </summary>
	private void OnPermissionResult(bool isGranted)
	{
		PermissionGranter.checkDontAskAgain((int)PermissionGranter.AndroidPermission.WRITE_EXTERNAL_STORAGE);
		PermissionGranter.PermissionRequestCallback = null;
		selectedPermission = (int)OPTIONS.NONE;
		OpenLoader();
	}

	private void OpenLoader()
	{
		if (isLoaderRequested)
		{
			return;
		}
		isLoaderRequested = true;
		SceneManager.LoadScene(Const.SCENE.Loader.ToString());
	}
}
