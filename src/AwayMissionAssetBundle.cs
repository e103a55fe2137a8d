/*
 * Loads every asset bundle an away mission needs, one after another inside a single coroutine,
 * then builds the map and starts the mission. LoadAssetBundle takes the shared download manager
 * and starts LoadAMAssetBundle. For each bundle that coroutine first asks the manager for a copy
 * it already holds and downloads only when there is none, handing the result back to the manager.
 * The order is: common gameplay (skipped if this object already holds it), officer assets (waited
 * on through officerAssetDownloader's flag), game elements, game common, planet common, and
 * finally the planet map. UnloadAssetBundle passes four of the five bundle and request pairs on
 * for unloading; the common gameplay pair is not among them.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Pairs a loaded bundle with the link record it came from; the constructor sets bundleDownloaded
/// to true while assetBundle is still unset.
/// </summary>
public class AssetBundleRef
{
	public AssetBundle assetBundle;
	public bool bundleDownloaded;
	public StructBundle sb;

	public AssetBundleRef(StructBundle _sb)
	{
		sb = _sb;
		bundleDownloaded = true;
	}
}

public class AwayMissionAssetBundle : DownloadManager
{
	private AssetBundle mapCommonBundle;
	private AssetBundle mapBundle;

	private AssetBundle gameCommonBundle;
	private AssetBundle gameElementsBundle;

	private AssetBundle commonGameplayBundle;

	private UnityWebRequest mapCommonWebRequest;
	private UnityWebRequest mapWebRequest;

	private UnityWebRequest gameCommonWebRequest;
	private UnityWebRequest gameElementsWebRequest;

	private UnityWebRequest commonGameplayWebRequest;

	private DownloadManager dmInstance;

	/// <summary>
	/// paramDict must hold key 0 (planet code) and key 1 (map name), or the lookup throws
	/// KeyNotFoundException before the coroutine starts. The callback is kept from the base call
	/// and goes to the coroutine, which runs it once the map is instantiated and before
	/// startAMGame.
	/// </summary>
	public override void LoadAssetBundle(Dictionary<int, object> paramDict, Action callback = null)
	{
		base.LoadAssetBundle(paramDict, null);

		// dmInstance has to be set before StartCoroutine, because the coroutine's first step
		// already uses it.
		dmInstance = MainDriver.Instance()._downloadManager;

		StartCoroutine(LoadAMAssetBundle(paramDict[0].ToString(), paramDict[1].ToString(), callback));
	}

	public override void UnloadAssetBundle()
	{
		base.UnloadAssetBundle();

		UnloadBundleAndResetWebRequest(gameElementsBundle, gameElementsWebRequest);
		UnloadBundleAndResetWebRequest(gameCommonBundle, gameCommonWebRequest);

		UnloadBundleAndResetWebRequest(mapCommonBundle, mapCommonWebRequest);
		UnloadBundleAndResetWebRequest(mapBundle, mapWebRequest);
	}

	/// <summary>
	/// The default arguments never take effect through LoadAssetBundle, which always passes both
	/// strings.
	/// </summary>
	private IEnumerator LoadAMAssetBundle(string planetCode = "o79", string mapName = "IrshiV_Map_CreatureCrisisV2", Action callback = null)
	{
		// Once a load has set this field, later loads on the same object skip this whole block,
		// since UnloadAssetBundle does not pass this bundle on.
		if (commonGameplayBundle == null)
		{
			StructBundle sb1 = dmInstance.GetBundleLink("CommonGameplayAsset");
			AssetBundle ab = dmInstance.GetBundle(sb1.bundleName);

			
			if(ab == null){
				commonGameplayWebRequest = UnityWebRequestAssetBundle.GetAssetBundle(sb1.filePath, sb1.ts);
				yield return commonGameplayWebRequest.SendWebRequest();
				// On any request error the bundle becomes null, and that null is still handed to
				// UpdateBundleDict. The null check below then skips prefab registration, and
				// loading moves on to the next bundle.
				commonGameplayBundle = string.IsNullOrEmpty(commonGameplayWebRequest.error) ? DownloadHandlerAssetBundle.GetContent(commonGameplayWebRequest) : null;
				dmInstance.UpdateBundleDict(sb1, commonGameplayBundle);
				commonGameplayWebRequest.Dispose ();
				commonGameplayWebRequest = null;
			} else {
				commonGameplayBundle = ab;
			}
			

			if (commonGameplayBundle != null) 
			{
				ResourceDatabase.Instance().UpdatePrefabDatabase("CommonGameplayElementsPrefab", commonGameplayBundle.LoadAllAssets<GameObject>());
			} 

			yield return new WaitForSeconds(0.2f);
		}

		System.Collections.ArrayList officersAssignedArrayList = SessionCommon.Instance().GetOfficersAssignedToAM ();
		List<string> officerCodeList = new List<string>();

		if(officersAssignedArrayList != null)
		{
			for(int i =0;i<officersAssignedArrayList.Count;i++)
			{
				officerCodeList.Add(officersAssignedArrayList[i].ToString());
			}
		}

		Dictionary< int, object > param = new Dictionary<int, object>();
		param.Add( 0,officerCodeList );
		param.Add( 1, true );
		// The flag is cleared before the call so the loop below cannot pass on a true left over
		// from an earlier download. The loop checks it once per frame and has no timeout.
		MainDriver.Instance().officerAssetDownloader.bundleDownloaded = false;
		MainDriver.Instance().officerAssetDownloader.LoadAssetBundle(param,null);
		while( MainDriver.Instance().officerAssetDownloader.bundleDownloaded == false ) 
		{
			yield return null;
		}

		// Donwload game element AB
		StructBundle sb = dmInstance.GetBundleLink("AMGameAsset");
		AssetBundle bundle = dmInstance.GetBundle (sb.bundleName);
		if (bundle == null) {
			gameElementsWebRequest = UnityWebRequestAssetBundle.GetAssetBundle (sb.filePath, sb.ts);
			yield return gameElementsWebRequest.SendWebRequest ();
			gameElementsBundle = string.IsNullOrEmpty(gameElementsWebRequest.error) ? DownloadHandlerAssetBundle.GetContent (gameElementsWebRequest) : null;
			dmInstance.UpdateBundleDict (sb, gameElementsBundle);
			gameElementsWebRequest.Dispose ();
			gameElementsWebRequest = null;
		} else {
			gameElementsBundle = bundle;
		}

		if (gameElementsBundle != null) 
		{
			ResourceDatabase.Instance().UpdatePrefabDatabase("AwayMissionElementsPrefab", gameElementsBundle.LoadAllAssets<GameObject>());
			// The same GameObjects that were registered as prefabs are also added to the
			// away-mission object database.
			GameObject[] obj = gameElementsBundle.LoadAllAssets<GameObject>();
			ResourceDatabase.Instance().AddAwayMissionObjectsToDatabase(obj);
		} 

		yield return new WaitForSeconds(0.2f);

		// Donwload AM common AB
		sb = dmInstance.GetBundleLink("GameCommon");
		bundle = dmInstance.GetBundle(sb.bundleName);
		if(bundle == null){
			gameCommonWebRequest = UnityWebRequestAssetBundle.GetAssetBundle(sb.filePath, sb.ts);
			yield return gameCommonWebRequest.SendWebRequest();
			gameCommonBundle = string.IsNullOrEmpty(gameCommonWebRequest.error) ? DownloadHandlerAssetBundle.GetContent(gameCommonWebRequest) : null;
			dmInstance.UpdateBundleDict(sb, gameCommonBundle);
			gameCommonWebRequest.Dispose ();
			gameCommonWebRequest = null;
		} else {
			gameCommonBundle = bundle;
		}

		if (gameCommonBundle != null) 
		{
			ExtractAllBundleFiles(gameCommonBundle);
		} 

		yield return new WaitForSeconds(0.2f);

		// Donwload Map Common AB
		sb = dmInstance.GetBundleLink(planetCode+" Common");
		bundle = null;
		// The streaming-assets check is keyed by planet code, and it is used for both the planet
		// common bundle and the map bundle. If LoadFromFile returns null, bundle stays null and
		// the code falls through to a download.
		if(dmInstance.IsFromStreamingAssets(planetCode))
		{
			bundle = AssetBundle.LoadFromFile(Application.streamingAssetsPath + "/Bundles/" + sb.bundleName + ".unity3d");
		}
		else
		{
			bundle = dmInstance.GetBundle(sb.bundleName);
		}
		if(bundle == null){
			mapCommonWebRequest = UnityWebRequestAssetBundle.GetAssetBundle(sb.filePath, sb.ts);
			yield return mapCommonWebRequest.SendWebRequest();
			mapCommonBundle = string.IsNullOrEmpty(mapCommonWebRequest.error) ? DownloadHandlerAssetBundle.GetContent(mapCommonWebRequest) : null;
			dmInstance.UpdateBundleDict(sb, mapCommonBundle);
			mapCommonWebRequest.Dispose ();
			mapCommonWebRequest = null;
		} else {
			mapCommonBundle = bundle;
		}

		if (mapCommonBundle != null) 
		{
			ExtractAllBundleFiles(mapCommonBundle);
		} 
			
		yield return new WaitForSeconds(0.2f);

		// Donwload Map AB
		sb = dmInstance.GetBundleLink(planetCode);
		bundle = null;
		if(dmInstance.IsFromStreamingAssets(planetCode))
		{
			bundle = AssetBundle.LoadFromFile(Application.streamingAssetsPath + "/Bundles/" + sb.bundleName + ".unity3d");
		}
		else
		{
			bundle = dmInstance.GetBundle(sb.bundleName);
		}
		if(bundle == null){
			mapWebRequest = UnityWebRequestAssetBundle.GetAssetBundle(sb.filePath, sb.ts);
			yield return mapWebRequest.SendWebRequest();
			mapBundle = string.IsNullOrEmpty(mapWebRequest.error) ? DownloadHandlerAssetBundle.GetContent(mapWebRequest) : null;
			dmInstance.UpdateBundleDict(sb, mapBundle);
			mapWebRequest.Dispose ();
			mapWebRequest = null;
		} else {
			mapBundle = bundle;
		}

		if (mapBundle != null) 
		{
			// The map prefab is found by mapName inside the planet bundle, and its instance
			// becomes AMManager's current map object, which startAMGame runs after.
			UnityEngine.Object temp = mapBundle.LoadAsset(mapName);
			GameObject tempMapObj = GameObject.Instantiate(temp) as GameObject;
			AMManager.Instance().currentAMMapObject = tempMapObj;
		} 

		// The callback and startAMGame still run when some bundles failed and are null.
		if (callback != null)
		{
			callback();
		}

		AMManager.Instance().startAMGame();
	}
}
