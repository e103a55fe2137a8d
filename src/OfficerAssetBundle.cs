/*
 * Loads officer and crew art from asset bundles as a chain of coroutines, where each step finishes
 * by starting the next with StartCoroutine, so the steps run strictly in order. LoadAssetBundle
 * picks the officer codes and starts the head step. Officer heads lead to crew heads (only when
 * LoadAssetBundle got no parameters), then officer skins, then crew skins, and the crew-skin step
 * sets bundleDownloaded. Every step first asks the shared download manager for an already loaded
 * bundle and downloads only when none is held. It then pushes sprites and animator controllers
 * into ResourceDatabase. Bundles downloaded here are tracked in officerBundleList so
 * UnloadAssetBundle can release them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;
using System.Linq;
using System;


public class OfficerAssetBundle : DownloadManager {

   /// <summary>
   /// Holds only bundles this loader downloaded itself; bundles reused from the download manager
   /// are never added. The Contains check keeps each entry once.
   /// </summary>
   private List<AssetBundle> officerBundleList;
   /// <summary>
   /// UnloadAssetBundle sets this to null, and LoadAssetBundle recreates it when it is null.
   /// </summary>
   private List<UnityWebRequest> officerWebRequestList;
	/// <summary>
	/// Set to true only at the very end of LoadCrewSkinAsset, after every step of the chain has
	/// run.
	/// </summary>
	public bool bundleDownloaded;
   /// <summary>
   /// Built only on the no-parameter path of LoadAssetBundle: purchased officers plus the officers
   /// picked in the tutorial, without duplicates.
   /// </summary>
   private List<string> officerCodeList;
   /// <summary>
   /// Officer data keyed by code, used to find each officer's bundle name. It is refreshed on every
   /// LoadAssetBundle call, before any coroutine reads it.
   /// </summary>
   private Dictionary<string, OfficerDataStruct> allOfficers;

   /// <summary>
   /// An empty paramDict loads the player's own officers. Otherwise paramDict[0] must be a list of
   /// codes and paramDict[1] a value that parses as a bool. The callback is neither passed on nor
   /// invoked.
   /// </summary>
   public override void LoadAssetBundle(Dictionary<int, object> paramDict, Action callback = null)
   {
      base.LoadAssetBundle(paramDict, null);

      // The lists are created only when null, so a repeated load keeps the bundles tracked by
      // earlier loads.
      if(officerBundleList == null)
         officerBundleList = new List<AssetBundle>();
      if(officerWebRequestList == null)
         officerWebRequestList = new List<UnityWebRequest>();

      allOfficers = GameInfoController.Instance().GetOfficerDataDict();
      if (paramDict.Count == 0)
      {
         officerCodeList = new List<string>();
         foreach (string code in SessionOfficerSavedData.Instance().GetAllOfficersHashtable().Keys)
         {
            if (SessionOfficerSavedData.Instance().IsPurchased(code) && !officerCodeList.Contains(code))
            {
               officerCodeList.Add(code);
            }
         }
         // Tutorial info holds ':'-separated entries, each made of comma-separated fields with the
         // officer code at index 1. For example, "x,A1,y:z,B2" adds A1 and B2. Each entry must
         // have at least two fields, or aDetail[1] throws.
         string tutorialInfo = MVController.Instance().getTutorialInfo();
         char splitter = ':';
         string[] tutInfoDetail = tutorialInfo.Split(splitter);
         for (int i = 0; i < tutInfoDetail.Length; i++)
         {
            string[] aDetail = tutInfoDetail[i].Split(',');
            string officerPickedInTutorial = aDetail[1];
            if (!officerCodeList.Contains(officerPickedInTutorial))
            {
               officerCodeList.Add(officerPickedInTutorial);
            }

         }
         // Passing true adds the crew-head step between officer heads and officer skins.
         StartCoroutine(LoadOfficerHeadAssets(officerCodeList, true));
      }
      else
      {
         // Any IList works here, but a non-string item makes Cast throw InvalidCastException.
         List<string> tempList  = ((IList)paramDict[0]).Cast<string>().ToList();
         // Parsing the ToString text accepts either a real bool or the strings "True"/"false".
         bool forAmenityManagement = bool.Parse(paramDict[1].ToString());
         if (forAmenityManagement)
         {
            StartCoroutine(LoadOfficerHeadAssetsForAM(tempList));
         }
         else
         {
            StartCoroutine(LoadOfficerHeadAssets(tempList, false));
         }
      }
   }

   public override void UnloadAssetBundle()
   {
      base.UnloadAssetBundle();
      Utility.DebugLogError("UnloadAssetBundle Officer");
      // Each tracked bundle is released through the base helper, with no request attached.
      for (int i = 0; i < officerBundleList.Count; i++)
      {
         UnloadBundleAndResetWebRequest(officerBundleList[i], null);
      }
      if (officerWebRequestList != null)
      {
         for (int i = 0; i < officerWebRequestList.Count; i++)
         {
            UnloadBundleAndResetWebRequest(null, officerWebRequestList[i]);
         }
         officerWebRequestList.Clear();
         officerWebRequestList = null;
      }
   }
   
   /// <summary>
   /// Waits for Caching.ready because the request passes sb.ts as the cache version. A CRC of 0
   /// skips the CRC check. A code that is missing from allOfficers throws KeyNotFoundException and
   /// ends the coroutine, so later steps never start.
   /// </summary>
   IEnumerator LoadOfficerHeadAssets(List<string> officerCodeList, bool shouldDownloadCrewAsset = false)
   {
      while (!Caching.ready)
      {
         yield return null;
      }

      for (int i = 0; i < officerCodeList.Count; i++)
      {
         string bundleName = allOfficers[officerCodeList[i]]
            .assetbundlename;

         var sb = MainDriver.Instance()._downloadManager.GetBundleLink(bundleName);

         AssetBundle bundle = null;
         bundle = MainDriver.Instance()._downloadManager.GetBundle(sb.bundleName);

         if (bundle == null)
         {
            UnityWebRequest req = UnityWebRequestAssetBundle.GetAssetBundle(sb.filePath, sb.ts, 0);

            yield return req.SendWebRequest();

            // A failed download gives a null bundle, which the null check below skips.
            bundle = string.IsNullOrEmpty(req.error) ? DownloadHandlerAssetBundle.GetContent(req) : null;

            // The download result is registered even when it is null.
            MainDriver.Instance()._downloadManager.UpdateBundleDict(sb, bundle);

            if (!officerBundleList.Contains(bundle))
            {
               officerBundleList.Add(bundle);
            }

            req.Dispose();
            req = null;
         }

         if (bundle != null)
         {
            // Sprites are stored under "officerhead" plus the code and read from the asset named
            // by the code. For example, code "k7" is stored under "officerheadk7".
            ResourceDatabase.Instance().UpdateSpriteArrayDatabase("officerhead" + officerCodeList[i],
               bundle.LoadAssetWithSubAssets<Sprite>(officerCodeList[i]));
            ResourceDatabase.Instance().UpdateAnimatorControllerDatabase(bundle.LoadAllAssets<RuntimeAnimatorController>());
         }
         // A 0.1 s pause after each officer spreads the loading over several frames.
         yield return new WaitForSeconds(0.1f);

      }

      if (shouldDownloadCrewAsset)
      {
         StartCoroutine(LoadCrewHeadAssets(officerCodeList));
      }
      else
      {
         StartCoroutine(LoadOfficerSkinAsset(officerCodeList));
      }

   }

   /// <summary>
   /// This amenity-management variant has no Caching.ready wait and no pause between officers. It
   /// stores every sprite of the bundle under the bundle name and skips the crew-head step.
   /// </summary>
   IEnumerator LoadOfficerHeadAssetsForAM(List<string> officerCodeList)
   {
      for (int i = 0; i < officerCodeList.Count; i++)
      {
            string bundleName = allOfficers[officerCodeList[i]]
            .assetbundlename;

         var sb = MainDriver.Instance()._downloadManager.GetBundleLink(bundleName);

         AssetBundle bundle = null;
         bundle = MainDriver.Instance()._downloadManager.GetBundle(sb.bundleName);

         if (bundle == null)
         {
            UnityWebRequest req = UnityWebRequestAssetBundle.GetAssetBundle(sb.filePath, sb.ts, 0);

            yield return req.SendWebRequest();

            bundle = string.IsNullOrEmpty(req.error) ? DownloadHandlerAssetBundle.GetContent(req) : null;
            
            MainDriver.Instance()._downloadManager.UpdateBundleDict(sb, bundle);

            if (!officerBundleList.Contains(bundle))
            {
               officerBundleList.Add(bundle);
            }

            req.Dispose();
            req = null;
         }

         if (bundle != null)
         {
            ResourceDatabase.Instance().UpdateSpriteArrayDatabase(bundleName, bundle.LoadAllAssets<Sprite>());
            ResourceDatabase.Instance().UpdateAnimatorControllerDatabase(bundle.LoadAllAssets<RuntimeAnimatorController>());
         }

      }
      StartCoroutine(LoadOfficerSkinAsset(officerCodeList));
   }

   IEnumerator LoadCrewHeadAssets(List<string> officerCodeList)
   {
      // Polls each frame until the crew data dictionary exists.
      while (GameInfoController.Instance().GetCrewDataDict() == null) {
         yield return null; 
      }
      // A snapshot list is used so that crew entries can be removed from the dictionary inside the
      // loop without breaking the iteration.
      List<CrewDataStruct> crewData = GameInfoController.Instance().GetCrewDataDict().Values.ToList();
      for (int i = 0; i < crewData.Count; i++)
      {
         string bundleName = STGameManager.Instance().GetOfficerHeadAssetBundleName(crewData[i].code);

         var sb = MainDriver.Instance()._downloadManager.GetBundleLink(bundleName);

         // A crew member with no bundle link is removed from the shared crew dictionary and
         // skipped, so other code no longer sees it.
         if (string.IsNullOrEmpty(sb.bundleName))
         {
            GameInfoController.Instance().GetCrewDataDict().Remove(crewData[i].code);
            continue;
         }

         AssetBundle bundle = null;
         bundle = MainDriver.Instance()._downloadManager.GetBundle(sb.bundleName);

         if (bundle == null)
         {
            UnityWebRequest req = UnityWebRequestAssetBundle.GetAssetBundle(sb.filePath, sb.ts, 0);

            yield return req.SendWebRequest();

            bundle = string.IsNullOrEmpty(req.error) ? DownloadHandlerAssetBundle.GetContent(req) : null;

            MainDriver.Instance()._downloadManager.UpdateBundleDict(sb, bundle);

            if (!officerBundleList.Contains(bundle))
            {
               officerBundleList.Add(bundle);
            }

            req.Dispose();
            req = null;
         }

         if (bundle != null)
         {
            ResourceDatabase.Instance().UpdateSpriteArrayDatabase("officerhead" + crewData[i].code,
               bundle.LoadAssetWithSubAssets<Sprite>(crewData[i].code));
            ResourceDatabase.Instance().UpdateAnimatorControllerDatabase(bundle.LoadAllAssets<RuntimeAnimatorController>());
         }

      }
      crewData.Clear();
      crewData = null;
      StartCoroutine(LoadOfficerSkinAsset(officerCodeList));
   }

   /// <summary>
   /// Officers are deduplicated by their data entry. The bundle name is the lowercased generation.
   /// For example, generation "TNG" with gender "Male" loads bundle "tng", reads asset
   /// "tng_maleofficer_skin_blue" and stores the sprites under "tng_skin_male".
   /// </summary>
   IEnumerator LoadOfficerSkinAsset(List<string> officerCodeList)
   {
      yield return new WaitForSeconds(0.1f);
      List<OfficerDataStruct> officerList = new List<OfficerDataStruct>();
      for (int i = 0; i < officerCodeList.Count; i++)
      {
         OfficerDataStruct od = GameInfoController.Instance().GetOfficerDataDict()[officerCodeList[i]];
         if (!officerList.Contains(od))
         {
            officerList.Add(od);
         }
      }

      for (int i = 0; i < officerList.Count; i++)
      {
         string bundleName = officerList[i].generation.ToLower();

         var sb = MainDriver.Instance()._downloadManager.GetBundleLink(bundleName);

         AssetBundle bundle = null;
         bundle = MainDriver.Instance()._downloadManager.GetBundle(sb.bundleName);

         if (bundle == null)
         {
            UnityWebRequest req = UnityWebRequestAssetBundle.GetAssetBundle(sb.filePath, sb.ts, 0);

            yield return req.SendWebRequest();

            bundle = string.IsNullOrEmpty(req.error) ? DownloadHandlerAssetBundle.GetContent(req) : null;

            MainDriver.Instance()._downloadManager.UpdateBundleDict(sb, bundle);

            if (!officerBundleList.Contains(bundle))
            {
               officerBundleList.Add(bundle);
            }

            req.Dispose();
            req = null;
         }

         
         if (bundle != null)
         {
            Utility.DebugLog(bundleName + " Bundle Loaded");
            ResourceDatabase.Instance().UpdateSpriteArrayDatabase(bundleName + "_skin_" + officerList[i].gender.ToLower(),
               bundle.LoadAssetWithSubAssets<Sprite>(bundleName + "_" + officerList[i].gender.ToLower() + "officer_skin_blue"));
            ResourceDatabase.Instance().UpdateAnimatorControllerDatabase(bundle.LoadAllAssets<RuntimeAnimatorController>());
         }
      }
      officerList.Clear();
      officerList = null;
      StartCoroutine(LoadCrewSkinAsset());
   }

   /// <summary>
   /// Loads the "voy" bundle for each of the two genders. Male stores asset
   /// "voy_maleofficer_skin_blue" under "voy_skin_male". The bundle is looked up again for each
   /// gender, so the second pass can reuse the one the first pass loaded.
   /// </summary>
   IEnumerator LoadCrewSkinAsset()
   {
      yield return new WaitForSeconds(0.1f);
      string[] genderArray = new[] {"male", "female"};
      string bundleName = "voy";
      for (int i = 0; i < genderArray.Length; i++)
      {
         var sb = MainDriver.Instance()._downloadManager.GetBundleLink(bundleName);

         AssetBundle bundle = null;
         bundle = MainDriver.Instance()._downloadManager.GetBundle(sb.bundleName);

         if (bundle == null)
         {
            UnityWebRequest req = UnityWebRequestAssetBundle.GetAssetBundle(sb.filePath, sb.ts, 0);

            yield return req.SendWebRequest();

            bundle = string.IsNullOrEmpty(req.error) ? DownloadHandlerAssetBundle.GetContent(req) : null;

            MainDriver.Instance()._downloadManager.UpdateBundleDict(sb, bundle);

            if (!officerBundleList.Contains(bundle))
            {
               officerBundleList.Add(bundle);
            }

            req.Dispose();
            req = null;
         }

         if (bundle != null)
         {
            ResourceDatabase.Instance().UpdateSpriteArrayDatabase(bundleName + "_skin_" + genderArray[i].ToLower(),
               bundle.LoadAssetWithSubAssets<Sprite>(bundleName + "_" + genderArray[i] + "officer_skin_blue"));
            ResourceDatabase.Instance().UpdateAnimatorControllerDatabase(bundle.LoadAllAssets<RuntimeAnimatorController>());
         }

      }
      bundleDownloaded = true;
      
   }

}
