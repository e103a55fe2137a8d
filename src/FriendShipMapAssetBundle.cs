/*
 * Prepares and spawns a friend's ship: waits for room assets, reloads officer assets on every
 * visit after the first, marks the requested ship as flagship and fleet member, then loads the
 * common gameplay, game common, ship common and ship bundles in that order. Each bundle is taken
 * from the main manager's cache when present, otherwise downloaded and recorded there, with a null
 * bundle on failure, in which case that bundle's follow-up step is skipped. Finally the ship
 * prefab is instantiated and given a FriendShip component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class FriendShipMapAssetBundle : DownloadManager
{
    AssetBundle shipCommonBundle;
    AssetBundle shipBundle;
    AssetBundle gameCommonBundle;
    AssetBundle commonGameplayBundle;
    UnityEngine.Networking.UnityWebRequest shipCommonWebRequest;
    UnityEngine.Networking.UnityWebRequest shipWebRequest;
    UnityEngine.Networking.UnityWebRequest gameCommonWebRequest;
    UnityEngine.Networking.UnityWebRequest commonGameplayWebRequest;
    
    /// <summary>
    /// paramDict must hold key 0 as ShipSessionData, key 1 as the ship name and key 2 as a bool, or
    /// the lookup or cast throws; the callback is not passed on.
    /// </summary>
    public override void LoadAssetBundle(Dictionary<int, object> paramDict, Action callback = null)
    {
        base.LoadAssetBundle(paramDict, null);
        StartCoroutine(LoadROOMAssetBundleFirst(paramDict[0] as ShipSessionData,
            paramDict[1].ToString(), (bool)paramDict[2]));
    }


    /// <summary>
    /// These bundles can be the same objects held in the main manager's cache, so unloading them
    /// here also destroys their assets for every other user of that cache.
    /// </summary>
    public override void UnloadAssetBundle()
    {
        base.UnloadAssetBundle();

        UnloadBundleAndResetWebRequest(gameCommonBundle, gameCommonWebRequest);
        UnloadBundleAndResetWebRequest(shipCommonBundle, shipCommonWebRequest);
        UnloadBundleAndResetWebRequest(shipBundle, shipWebRequest);
        UnloadBundleAndResetWebRequest(commonGameplayBundle, commonGameplayWebRequest);
    }

    /// <summary>
    /// Polls each frame until the room downloader reports all room assets loaded, pauses half a
    /// second, then on the first visit only raises numberOfTimesShipViewLoaded from 0 to 1; later
    /// visits reset the officer flag and wait for a fresh officer load before the friend ship stage
    /// starts.
    /// </summary>
    IEnumerator LoadROOMAssetBundleFirst(ShipSessionData shipData = null, 
                                string shipToCreate = "o116", bool isFirstTime = false)
    {
        MainDriver.Instance().roomAssetDownloader.LoadAssetBundle(new Dictionary<int, object>());
        while (MainDriver.Instance().roomAssetDownloader.allRoomAssetLoaded != true)
            yield return null;
        ShipView.Instance().InitializeRoomImageDictionary();
        
        yield return new WaitForSeconds(0.5f);
        if (MainDriver.Instance().numberOfTimesShipViewLoaded == 0)
            MainDriver.Instance().numberOfTimesShipViewLoaded++;
        else
        {
            MainDriver.Instance().officerAssetDownloader.bundleDownloaded = false;
            MainDriver.Instance().officerAssetDownloader.LoadAssetBundle(new Dictionary<int, object>());
            while (MainDriver.Instance().officerAssetDownloader.bundleDownloaded == false)
                yield return null;
        }

        StartCoroutine(LoadFRIENDSHIPAssetBundle(shipData, shipToCreate, isFirstTime));
    }

    /// <summary>
    /// shipData.code is read without a null check, so the null default throws here; the ship named
    /// shipToCreate must already exist in the saved session data.
    /// </summary>
    void TaskBeforeDownloading(ShipSessionData shipData = null,
                    string shipToCreate = "o116", bool isFirstTime = false)
    {
        FriendShipView.Instance().temp_Ship_load = shipData.code;

        MainDriver.Instance().shipToLoad = FriendShipView.Instance().temp_Ship_load;
       
        ShipSessionData s = SessionShipSavedData.Instance().getShipData(shipToCreate);
        s.isFlagShip = true;
        SessionShipSavedData.Instance().UpdateShipData(s.code, s, true);
        if (!SessionShipSavedData.Instance().fleetShipsSelected.Contains(shipToCreate))
            SessionShipSavedData.Instance().fleetShipsSelected.Add(shipToCreate);
    }

    IEnumerator LoadFRIENDSHIPAssetBundle(ShipSessionData shipData = null, 
                string shipToCreate = "o116", bool isFirstTime = false)
    {
        TaskBeforeDownloading(shipData, shipToCreate, isFirstTime);

        // The field persists on this instance, so the common gameplay bundle is set up once per
        // instance while the later bundles are checked on every run.
        if (commonGameplayBundle == null)
        {
            #region COMMON GAMEPLAY ASSETS
            StructBundle sbcommonGameplay = MainDriver.Instance()._downloadManager.GetBundleLink("CommonGameplayAsset");
            var tempBundle2 = MainDriver.Instance()._downloadManager.GetBundle(sbcommonGameplay.bundleName);
            if (tempBundle2 == null)
            {
                // Passing the link's ts as version lets Unity reuse its cached copy for that
                // version; a crc of 0 skips the checksum check.
                commonGameplayWebRequest = UnityEngine.Networking.UnityWebRequestAssetBundle.GetAssetBundle(sbcommonGameplay.filePath, sbcommonGameplay.ts, 0);
                yield return commonGameplayWebRequest.SendWebRequest();

                // A failed request still records an entry, with a null bundle, in the main
                // manager's cache.
                commonGameplayBundle = string.IsNullOrEmpty(commonGameplayWebRequest.error) ? UnityEngine.Networking.DownloadHandlerAssetBundle.GetContent(commonGameplayWebRequest) : null;
                MainDriver.Instance()._downloadManager.UpdateBundleDict(sbcommonGameplay, commonGameplayBundle);
                commonGameplayWebRequest.Dispose();
                commonGameplayWebRequest = null;
            }
            else
            {
                commonGameplayBundle = tempBundle2;
            }
            if (commonGameplayBundle != null)
            {
                ResourceDatabase.Instance().UpdatePrefabDatabase("CommonGameplayElementsPrefab",commonGameplayBundle.LoadAllAssets<GameObject>());
            }
            yield return new WaitForSeconds(0.2f);
            #endregion
        }

        #region GAME COMMON ASSETS
        StructBundle sb = MainDriver.Instance()._downloadManager.GetBundleLink("GameCommon");
        var tempBundle3 = MainDriver.Instance()._downloadManager.GetBundle(sb.bundleName);
        if (tempBundle3 == null)
        {
            gameCommonWebRequest = UnityEngine.Networking.UnityWebRequestAssetBundle.GetAssetBundle(sb.filePath, sb.ts, 0);
            yield return gameCommonWebRequest.SendWebRequest();
        
            gameCommonBundle = string.IsNullOrEmpty(gameCommonWebRequest.error) ? UnityEngine.Networking.DownloadHandlerAssetBundle.GetContent(gameCommonWebRequest) : null;
            MainDriver.Instance()._downloadManager.UpdateBundleDict(sb, gameCommonBundle);
            gameCommonWebRequest.Dispose();
            gameCommonWebRequest = null;
        }
        else
        {
            gameCommonBundle = tempBundle3;
        }

        if (gameCommonBundle != null)
        {
            // Fills the inherited names and objects fields without key matching, unlike the ship
            // bundles below.
            names = gameCommonBundle.GetAllAssetNames();
            objects = gameCommonBundle.LoadAllAssets();
        }
        yield return new WaitForSeconds(0.2f);
        #endregion GAME COMMON ASSETS

        #region SHIP COMMON ASSETS
        sb = MainDriver.Instance()._downloadManager.GetBundleLink("ShipCommon");
        var tempBundle4 = MainDriver.Instance()._downloadManager.GetBundle(sb.bundleName);
        if (tempBundle4 == null)
        {
            shipCommonWebRequest = UnityEngine.Networking.UnityWebRequestAssetBundle.GetAssetBundle(sb.filePath, sb.ts, 0);
            yield return shipCommonWebRequest.SendWebRequest();

            shipCommonBundle = string.IsNullOrEmpty(shipCommonWebRequest.error) ? UnityEngine.Networking.DownloadHandlerAssetBundle.GetContent(shipCommonWebRequest) : null;
            MainDriver.Instance()._downloadManager.UpdateBundleDict(sb, shipCommonBundle);
            shipCommonWebRequest.Dispose();
            shipCommonWebRequest = null;
        }
        else
        {
            shipCommonBundle = tempBundle4;
        }

        if (shipCommonBundle != null)
        {
            // Stores matched assets in the shared dictionary, which needs
            // InitAllAssetBundleInsideFileNames to have run on the main manager.
            ExtractAllBundleFiles(shipCommonBundle);
        }
        yield return new WaitForSeconds(0.2f);
        #endregion SHIP COMMON ASSETS

        #region SHIP ASSETS
        // The bundle is chosen by shipData.code, while shipToCreate only names the spawned object.
        sb = MainDriver.Instance()._downloadManager.GetBundleLink(shipData.code);
        var tempBundle5 = MainDriver.Instance()._downloadManager.GetBundle(sb.bundleName);
        if (tempBundle5 == null)
        {
            shipWebRequest = UnityEngine.Networking.UnityWebRequestAssetBundle.GetAssetBundle(sb.filePath, sb.ts, 0);
            yield return shipWebRequest.SendWebRequest();

            shipBundle = string.IsNullOrEmpty(shipWebRequest.error) ? UnityEngine.Networking.DownloadHandlerAssetBundle.GetContent(shipWebRequest) : null;
            MainDriver.Instance()._downloadManager.UpdateBundleDict(sb, shipBundle);
            shipWebRequest.Dispose();
            shipWebRequest = null;
        }
        else
        {
            shipBundle = tempBundle5;
        }

        if (shipBundle != null)
        {
            ExtractAllBundleFiles(shipBundle);

            // The prefab asset must carry the ship's code as its name; the one-second wait comes
            // before FriendShip.LoadShip runs on the new object.
            GameObject shipPrefab = shipBundle.LoadAsset(shipData.code) as GameObject;
            GameObject shipObj = GameObject.Instantiate(shipPrefab) as GameObject;
            shipObj.name = shipToCreate;
            yield return new WaitForSeconds(1f);

            shipObj.AddComponent<FriendShip>().LoadShip(shipToCreate, isFirstTime);
        }
        #endregion SHIP ASSET
    }
}
