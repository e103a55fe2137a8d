/*
 * Makes sure the planet animation bundle is loaded, registers its GameObject prefabs and its
 * "Rift" animator controller with ResourceDatabase, then loads the System scene and runs the
 * caller's callback. The bundle comes from the shared download manager when it has one, otherwise
 * it is downloaded and recorded there; the field keeps it for UnloadAssetBundle and lets later
 * loads skip the fetch.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;

public class SystemAssetBundle : DownloadManager {
	AssetBundle planetAnimBundle;
	UnityWebRequest planetAnimWebRequest;

	public override void LoadAssetBundle(System.Collections.Generic.Dictionary<int, object> paramDict, System.Action callback = null)
	{
		base.LoadAssetBundle (paramDict, null);
		StartCoroutine (LoadSYSTEMAssetBundle(callback));
	}

	public override void UnloadAssetBundle()
	{
		base.UnloadAssetBundle ();
		UnloadBundleAndResetWebRequest (planetAnimBundle, planetAnimWebRequest);
	}
			
	IEnumerator LoadSYSTEMAssetBundle(System.Action callback = null)
	{
		if (planetAnimBundle == null)
		{
			StructBundle sb = MainDriver.Instance()._downloadManager.GetBundleLink ("PlanetAnimAsset");
			{
				AssetBundle responseBundle = MainDriver.Instance()._downloadManager.GetBundle (sb.bundleName);
				if (responseBundle == null) 
				{
					planetAnimWebRequest = UnityWebRequestAssetBundle.GetAssetBundle (sb.filePath, sb.ts, 0);
					yield return planetAnimWebRequest.SendWebRequest();
					// A failed download leaves the bundle null, registration is skipped, and the
					// scene load and callback still run.
					planetAnimBundle = string.IsNullOrEmpty (planetAnimWebRequest.error) ? DownloadHandlerAssetBundle.GetContent (planetAnimWebRequest) : null;
					MainDriver.Instance()._downloadManager.UpdateBundleDict (sb, planetAnimBundle);
					planetAnimWebRequest.Dispose ();
					planetAnimWebRequest = null;            
				}
				else
				{
					planetAnimBundle = responseBundle;
				}
			}
            if (planetAnimBundle != null)
            {
                ResourceDatabase.Instance().UpdatePrefabDatabase("PlanetAnimPrefab", planetAnimBundle.LoadAllAssets<GameObject>());
				// LoadAsset yields null when no controller named "Rift" exists, so the array would
				// then hold a null.
				ResourceDatabase.Instance().UpdateAnimatorControllerDatabase(new RuntimeAnimatorController[]{planetAnimBundle.LoadAsset<RuntimeAnimatorController>("Rift")});
            }
            yield return new WaitForSeconds(0.2f);
		}

		MainDriver.Instance ().LoadSceneByName( Const.SCENE.System.ToString() );
		if (callback != null)
		{
			callback();
		}
	}

	IEnumerator DownloadBundle()
	{
		// Relies on SetBundleLinkDetails filling the base-class uri and version used for the
		// request.
		SetBundleLinkDetails ("PlanetAnimAsset");
		planetAnimWebRequest = UnityWebRequestAssetBundle.GetAssetBundle( uri, version, 0);
		yield return planetAnimWebRequest.SendWebRequest();
		planetAnimBundle = DownloadHandlerAssetBundle.GetContent(planetAnimWebRequest);
	}

	/// <summary>
	/// Performs the same registration as the coroutine for an already loaded bundle, without
	/// loading the scene, then runs the callback.
	/// </summary>
	void LoadData(System.Action callback = null)
	{
        if (planetAnimBundle != null)
        {
            ResourceDatabase.Instance().UpdatePrefabDatabase("PlanetAnimPrefab", planetAnimBundle.LoadAllAssets<GameObject>());
			ResourceDatabase.Instance().UpdateAnimatorControllerDatabase(new RuntimeAnimatorController[]{planetAnimBundle.LoadAsset<RuntimeAnimatorController>("Rift")});
        }

		if (callback != null)
		{
			callback();
		}
	}
}
