/*
 * Loads the bundles for a PVP battle one after another: common gameplay (only when this instance
 * doesn't already hold it), PVP game elements, game common and the map. Each bundle is reused from
 * the download manager or downloaded and then registered there. Prefabs go into ResourceDatabase,
 * the game-common asset names and objects go into the inherited names and objects fields, and the
 * map bundle is extracted and the chosen map is instantiated and handed to FBMapManager. Each
 * bundle and its request sit in paired fields so UnloadAssetBundle can release each pair.
 */
using UnityEngine;
using System.Collections;
using Debug = UnityEngine.Debug;
using System.Collections.Generic;
using UnityEngine.Networking;
using System;

public class PVPAssetBundle : DownloadManager {

   /// <summary>
   /// Each bundle is set either from a download or from the download manager's copy, and is null
   /// after a failed download.
   /// </summary>
   AssetBundle pvpMapBundle;
   AssetBundle gameCommonBundle;
   AssetBundle pvpGameElementBundle;
   AssetBundle commonGameplayBundle;

   UnityWebRequest pvpWebRequest;
   UnityWebRequest gameCommonWebRequest;
   UnityWebRequest pvpGameElementWebRequest;
   UnityWebRequest commonGameplayWebRequest;

   public override void LoadAssetBundle(Dictionary<int, object> paramDict, Action callback = null)
   {
      base.LoadAssetBundle(paramDict, null);
      // paramDict[0] must exist and supplies the map name, so the coroutine's default map name is
      // never used on this path.
      StartCoroutine(LoadPVPAssetBundle(paramDict[0].ToString()));
   }

   public override void UnloadAssetBundle()
   {
      base.UnloadAssetBundle();
      UnloadBundleAndResetWebRequest(pvpGameElementBundle, pvpGameElementWebRequest);
      UnloadBundleAndResetWebRequest(gameCommonBundle, gameCommonWebRequest);
      UnloadBundleAndResetWebRequest(pvpMapBundle, pvpWebRequest);
      UnloadBundleAndResetWebRequest(commonGameplayBundle, commonGameplayWebRequest);
   }

   IEnumerator LoadPVPAssetBundle(string mapName = "FleetBattlesWarBase")
   {
      // The common gameplay bundle is loaded only once per instance, and later calls skip it while
      // it is held.
      if (commonGameplayBundle == null)
      {
         var sb1 = MainDriver.Instance()._downloadManager.GetBundleLink("CommonGameplayAsset");

         AssetBundle bundle1 = MainDriver.Instance()._downloadManager.GetBundle(sb1.bundleName);

         if (bundle1 == null)
         {
            commonGameplayWebRequest = UnityWebRequestAssetBundle.GetAssetBundle(sb1.filePath, sb1.ts, 0);

            yield return commonGameplayWebRequest.SendWebRequest();

            commonGameplayBundle = string.IsNullOrEmpty(commonGameplayWebRequest.error) ? DownloadHandlerAssetBundle.GetContent(commonGameplayWebRequest) : null;

            MainDriver.Instance()._downloadManager.UpdateBundleDict(sb1, commonGameplayBundle);

            commonGameplayWebRequest.Dispose();
            commonGameplayWebRequest = null;
         }
         else
         {
            commonGameplayBundle = bundle1;
         }
         if (commonGameplayBundle != null)
         {
            ResourceDatabase.Instance()
               .UpdatePrefabDatabase("CommonGameplayElementsPrefab", commonGameplayBundle.LoadAllAssets<GameObject>());
         }
         // A 0.2 s pause separates each bundle load from the next.
         yield return new WaitForSeconds(0.2f);
      }

      var sb = MainDriver.Instance()._downloadManager.GetBundleLink("PVPGameAsset");

      AssetBundle bundle = MainDriver.Instance()._downloadManager.GetBundle(sb.bundleName);

      if (bundle == null)
      {
         pvpGameElementWebRequest = UnityWebRequestAssetBundle.GetAssetBundle(sb.filePath, sb.ts, 0);

         yield return pvpGameElementWebRequest.SendWebRequest();

         pvpGameElementBundle = string.IsNullOrEmpty(pvpGameElementWebRequest.error) ? DownloadHandlerAssetBundle.GetContent(pvpGameElementWebRequest) : null;

         MainDriver.Instance()._downloadManager.UpdateBundleDict(sb, pvpGameElementBundle);

         pvpGameElementWebRequest.Dispose();
         pvpGameElementWebRequest = null;
      }
      else
      {
         pvpGameElementBundle = bundle;
      }

      if (pvpGameElementBundle != null)
      {
         ResourceDatabase.Instance()
            .UpdatePrefabDatabase("PVPGameElementsPrefab", pvpGameElementBundle.LoadAllAssets<GameObject>());
      }

      yield return new WaitForSeconds(0.2f);

      sb = MainDriver.Instance()._downloadManager.GetBundleLink("GameCommon");

      bundle = MainDriver.Instance()._downloadManager.GetBundle(sb.bundleName);

      if (bundle == null)
      {
         gameCommonWebRequest = UnityWebRequestAssetBundle.GetAssetBundle(sb.filePath, sb.ts, 0);

         yield return gameCommonWebRequest.SendWebRequest();

         gameCommonBundle = string.IsNullOrEmpty(gameCommonWebRequest.error) ? DownloadHandlerAssetBundle.GetContent(gameCommonWebRequest) : null;

         MainDriver.Instance()._downloadManager.UpdateBundleDict(sb, gameCommonBundle);

         gameCommonWebRequest.Dispose();
         gameCommonWebRequest = null;
      }
      else
      {
         gameCommonBundle = bundle;
      }
      if (gameCommonBundle != null)
      {
         // The inherited names and objects fields are overwritten on every load.
         names = gameCommonBundle.GetAllAssetNames();
         objects = gameCommonBundle.LoadAllAssets();
      }
      yield return new WaitForSeconds(0.2f);

      sb = MainDriver.Instance()._downloadManager.GetBundleLink("pvpMap");

      bundle = MainDriver.Instance()._downloadManager.GetBundle(sb.bundleName);

      if (bundle == null)
      {
         pvpWebRequest = UnityWebRequestAssetBundle.GetAssetBundle(sb.filePath, sb.ts, 0);

         yield return pvpWebRequest.SendWebRequest();

         pvpMapBundle = string.IsNullOrEmpty(pvpWebRequest.error) ? DownloadHandlerAssetBundle.GetContent(pvpWebRequest) : null;

         MainDriver.Instance()._downloadManager.UpdateBundleDict(sb, pvpMapBundle);

         pvpWebRequest.Dispose();
         pvpWebRequest = null;
      }
      else
      {
         pvpMapBundle = bundle;
      }

      if (pvpMapBundle != null)
      {
         // The bundle's files are extracted before the map asset is loaded. The map name is
         // lowercased first, so "FleetBattlesWarBase" looks up "fleetbattleswarbase".
         ExtractAllBundleFiles(pvpMapBundle);
         UnityEngine.Object obj = pvpMapBundle.LoadAsset(mapName.ToLower());
         GameObject map = Instantiate(obj) as GameObject;
         // The map object is stored before OnMapCreationComplete runs, so the handler can read it.
         FBMapManager.Instance()._fbMapObject = map;
         FBMapManager.Instance().OnMapCreationComplete();
      }

   }
}
