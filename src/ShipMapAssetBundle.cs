/*
 * Loads ship asset bundles in one of two modes picked by LoadAssetBundle's parameters. The
 * purchase cut-scene mode fetches only the ship's bundle and shows its foreground texture as a
 * sprite in the HUD. The normal mode waits for the cache, room assets and, after the first visit,
 * officer assets, then fetches the common gameplay, game common, ship common and ship bundles in
 * that order and instantiates the ship prefab. Each bundle is reused from the shared download
 * manager when it already holds one, otherwise downloaded and recorded there, and the fields keep
 * the bundles for UnloadAssetBundle.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;

public class ShipMapAssetBundle : DownloadManager
{
	AssetBundle shipCommonBundle, shipBundle;
	AssetBundle gameCommonBundle, commonGameplayBundle;
	UnityWebRequest shipCommonWebRequest, shipWebRequest;
	UnityWebRequest gameCommonWebRequest, commonGameplayWebRequest;
	public override void LoadAssetBundle(Dictionary<int, object> paramDict, System.Action callback = null)
	{
		base.LoadAssetBundle (paramDict, null);
        // Parameters are keyed 0, 1, 2: a ShipSessionData, a string, and in the normal mode a
        // bool. A two-entry dictionary whose second value is not "ShipPurchaseCutScene" still
        // takes the normal path and fails reading key 2 with KeyNotFoundException.
        if (paramDict.Count == 2 && paramDict[1].ToString().Equals("ShipPurchaseCutScene"))
        {
            StartCoroutine(LoadSHIPAssetBundle(paramDict[0] as ShipSessionData));
        }
        else
        {
			StartCoroutine (LoadROOMAssetBundleFirst (paramDict[0] as ShipSessionData, paramDict[1].ToString(), (bool)paramDict[2]));
        }
	}

	public override void UnloadAssetBundle()
	{
		base.UnloadAssetBundle ();
		UnloadBundleAndResetWebRequest (gameCommonBundle, gameCommonWebRequest);
		UnloadBundleAndResetWebRequest (shipCommonBundle, shipCommonWebRequest);
		UnloadBundleAndResetWebRequest (shipBundle, shipWebRequest);
	}
	/// <summary>
	/// shipData is dereferenced at once, so the null default cannot be used. The ship named by
	/// shipToCreate gets isFlagShip set and joins fleetShipsSelected, which the Contains check
	/// keeps free of duplicates.
	/// </summary>
	void TaskBeforeDownloading (ShipSessionData shipData = null, string shipToCreate = "o116", bool isFirstTime = false)
	{
		ShipView.Instance ().temp_Ship_load = shipData.code;

		mainDriver.shipToLoad = ShipView.Instance().temp_Ship_load ; 

		ShipSessionData sessionData = SessionShipSavedData.Instance().getShipData(shipToCreate);
		sessionData.isFlagShip = true;
		SessionShipSavedData.Instance().UpdateShipData(sessionData.code, sessionData, true);

		if(!SessionShipSavedData.Instance().fleetShipsSelected.Contains(shipToCreate))
		{
			SessionShipSavedData.Instance().fleetShipsSelected.Add(shipToCreate);
		}
	}

	IEnumerator LoadROOMAssetBundleFirst(ShipSessionData shipData = null, string shipToCreate = "o116", bool isFirstTime = false)
	{
		// Versioned bundle requests go through Unity's cache, so nothing starts until
		// Caching.ready; each wait loop here polls once per frame.
		while (!Caching.ready)
		{
			yield return null;
		}


		mainDriver.roomAssetDownloader.LoadAssetBundle (new Dictionary<int, object>());

		while (!mainDriver.roomAssetDownloader.allRoomAssetLoaded) 
		{
			yield return null;
		}
		ShipView.Instance().InitializeRoomImageDictionary();
		yield return new WaitForSeconds (0.5f);

		// The first ship-view load only increments the counter; later ones clear bundleDownloaded
		// before reloading officers so the loop below waits for the new load instead of seeing the
		// earlier true.
		if (mainDriver.numberOfTimesShipViewLoaded == 0) 
		{
			mainDriver.numberOfTimesShipViewLoaded ++;
		}
		else
		{
			mainDriver.officerAssetDownloader.bundleDownloaded  = false;
			mainDriver.officerAssetDownloader.LoadAssetBundle (new Dictionary<int, object>());

			while (!mainDriver.officerAssetDownloader.bundleDownloaded) 
			{
				yield return null;
			}
		}
		// Runs as its own coroutine; this one ends without waiting for it.
		StartCoroutine(LoadSHIPAssetBundle(shipData, shipToCreate, isFirstTime));
	}


	IEnumerator LoadSHIPAssetBundle(ShipSessionData shipData = null, string shipToCreate = "o116", bool isFirstTime = false)
	{
		TaskBeforeDownloading (shipData, shipToCreate, isFirstTime);

        // The common gameplay bundle is fetched only while the field is null, so later loads on
        // this instance skip it and its 0.2 second pause.
        if (commonGameplayBundle == null)
        {
			StructBundle sb1 = mainDriver._downloadManager.GetBundleLink ("CommonGameplayAsset");
			{
				// Same pattern for every bundle below: reuse the download manager's copy,
				// otherwise download with sb.ts as the cache version, turn an error into a null
				// bundle, record the result with UpdateBundleDict even when null, then dispose the
				// request and clear the field.
				AssetBundle responseBundle = mainDriver._downloadManager.GetBundle (sb1.bundleName);
				if (responseBundle == null)
				{
					commonGameplayWebRequest = UnityWebRequestAssetBundle.GetAssetBundle( sb1.filePath, sb1.ts, 0);
					yield return commonGameplayWebRequest.SendWebRequest();
					commonGameplayBundle = string.IsNullOrEmpty(commonGameplayWebRequest.error) ? DownloadHandlerAssetBundle.GetContent(commonGameplayWebRequest) : null;
					mainDriver._downloadManager.UpdateBundleDict(sb1, commonGameplayBundle);
					commonGameplayWebRequest.Dispose();
					commonGameplayWebRequest = null;
				}
				else
				{
					commonGameplayBundle = responseBundle;
				}
			}
            if (commonGameplayBundle != null)
            {
                ResourceDatabase.Instance().UpdatePrefabDatabase("CommonGameplayElementsPrefab", commonGameplayBundle.LoadAllAssets<GameObject>());
            }
            yield return new WaitForSeconds(0.2f);
        }

		StructBundle sb = mainDriver._downloadManager.GetBundleLink ("GameCommon");
		{
			AssetBundle responseBundle = mainDriver._downloadManager.GetBundle (sb.bundleName);
			if (responseBundle == null) 
			{
				gameCommonWebRequest = UnityWebRequestAssetBundle.GetAssetBundle( sb.filePath, sb.ts, 0);
				yield return gameCommonWebRequest.SendWebRequest();
				gameCommonBundle = string.IsNullOrEmpty(gameCommonWebRequest.error) ? DownloadHandlerAssetBundle.GetContent(gameCommonWebRequest) : null;
				mainDriver._downloadManager.UpdateBundleDict (sb, gameCommonBundle);
				gameCommonWebRequest.Dispose ();
				gameCommonWebRequest = null;
			}
			else
			{
				gameCommonBundle = responseBundle;
			}
		}
		if(gameCommonBundle != null)
		{
			// names and objects are base-class members, refilled from this bundle.
			names = gameCommonBundle.GetAllAssetNames();
			objects = gameCommonBundle.LoadAllAssets();
		}
		yield return new WaitForSeconds(0.2f);

		sb = mainDriver._downloadManager.GetBundleLink ("ShipCommon");
		{
			AssetBundle responseBundle = mainDriver._downloadManager.GetBundle (sb.bundleName);
			if (responseBundle == null) 
			{
				shipCommonWebRequest = UnityWebRequestAssetBundle.GetAssetBundle( sb.filePath, sb.ts, 0);
				yield return shipCommonWebRequest.SendWebRequest();
				shipCommonBundle = string.IsNullOrEmpty(shipCommonWebRequest.error) ? DownloadHandlerAssetBundle.GetContent(shipCommonWebRequest) : null;
				mainDriver._downloadManager.UpdateBundleDict (sb, shipCommonBundle);
				shipCommonWebRequest.Dispose ();
				shipCommonWebRequest = null;
			}
			else
			{
				shipCommonBundle = responseBundle;
			}
		}
		if (shipCommonBundle != null) 
		{
			ExtractAllBundleFiles (shipCommonBundle);
		}
		yield return new WaitForSeconds(0.2f);

		sb = mainDriver._downloadManager.GetBundleLink (shipData.code);
		{
			AssetBundle responseBundle = null;
			// Tutorial ships read from StreamingAssets, e.g. bundle name b gives
			// streamingAssetsPath + "/Bundles/Android/b.unity3d"; if that returns null they fall
			// back to the download below.
			if (mainDriver.IsTutorialShip (shipToCreate)) {
				string tempPath = Application.streamingAssetsPath + "/Bundles/Android/" + sb.bundleName + ".unity3d";
				responseBundle = AssetBundle.LoadFromFile (tempPath);
			} 
			else
			{
				responseBundle = mainDriver._downloadManager.GetBundle (sb.bundleName);
			}
			if (responseBundle == null)
			{
				shipWebRequest = UnityWebRequestAssetBundle.GetAssetBundle (sb.filePath, sb.ts, 0);
				yield return shipWebRequest.SendWebRequest();
				shipBundle = string.IsNullOrEmpty(shipWebRequest.error) ? DownloadHandlerAssetBundle.GetContent (shipWebRequest) : null;
				mainDriver._downloadManager.UpdateBundleDict (sb, shipBundle);
				shipWebRequest.Dispose ();
				shipWebRequest = null;
			}
			else
			{
				shipBundle = responseBundle;
			}
		}

		if (shipBundle != null)
		{
			ExtractAllBundleFiles (shipBundle);
			// The prefab asset is named by shipData.code while the instance is named shipToCreate;
			// the one-second wait comes before Ship is attached and loaded and the loading
			// indicator is turned off. With no ship bundle nothing is instantiated.
			GameObject shipPrefab = shipBundle.LoadAsset (shipData.code) as GameObject;
			GameObject shipObj = Instantiate (shipPrefab) as GameObject;
			shipObj.name = shipToCreate;
			yield return new WaitForSeconds (1);
			shipObj.AddComponent<Ship> ().LoadShip (shipToCreate, isFirstTime);
			mainDriver.EnableDownloadLoading (false);
		}
	}

    /// <summary>
    /// Cut-scene path: the session data's code serves as both bundle link and ship name, and no
    /// common bundles or session updates are touched.
    /// </summary>
    IEnumerator LoadSHIPAssetBundle(ShipSessionData shipData)
    {
		StructBundle sb = mainDriver._downloadManager.GetBundleLink (shipData.code);

		string shipToCreate = shipData.code;

		AssetBundle responseBundle = null;
		if (mainDriver.IsTutorialShip (shipToCreate)) {
			string tempPath = Application.streamingAssetsPath + "/Bundles/Android/" + sb.bundleName + ".unity3d";
			responseBundle = AssetBundle.LoadFromFile (tempPath);
		} 
		else
		{
			responseBundle = mainDriver._downloadManager.GetBundle (sb.bundleName);
		}
		if (responseBundle == null)
		{
			shipWebRequest = UnityWebRequestAssetBundle.GetAssetBundle (sb.filePath, sb.ts, 0);
			yield return shipWebRequest.SendWebRequest();
			shipBundle = string.IsNullOrEmpty(shipWebRequest.error) ? DownloadHandlerAssetBundle.GetContent (shipWebRequest) : null;
			mainDriver._downloadManager.UpdateBundleDict (sb, shipBundle);
			shipWebRequest.Dispose ();
			shipWebRequest = null;
		}
		else
		{
			shipBundle = responseBundle;
		}

		if (shipBundle != null)
		{
			ExtractAllBundleFiles (shipBundle);

			// The bundle must hold a texture named code plus "FG", e.g. "o116FG"; the sprite spans
			// the whole texture with a centred pivot.
			Texture2D shipTexture = shipBundle.LoadAsset (shipToCreate+"FG") as Texture2D; 
			Sprite createdSprite = Sprite.Create (shipTexture, new Rect (0, 0, shipTexture.width, shipTexture.height), new Vector2 (0.5f, 0.5f));

			Hud.Instance ().ShowPurchasedShipCutScene (createdSprite, shipData);
		}
	}
}
