/*
 * Loads the sprite sheet bundle, reusing this instance's bundle, then the main manager's cache,
 * and downloading only when both are empty, and registers its sprite arrays in ResourceDatabase.
 * _bBundleLoaded is false while loading and true afterwards even when the download failed, and the
 * callback then runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GameSpriteSheetAssetBundle : DownloadManager
{
    AssetBundle gameSpriteSheetBundle;
    UnityEngine.Networking.UnityWebRequest gameSpriteSheetWebRequest;
    public bool _bBundleLoaded = false;

    public override void LoadAssetBundle(Dictionary<int, object> paramDict, Action callback = null)
    {
        base.LoadAssetBundle(paramDict, callback);
        StartCoroutine(LoadGameSpriteSheetAssets(callback));
    }

    IEnumerator LoadGameSpriteSheetAssets(Action callback)
    {
        // Waits until Unity's asset bundle cache is ready, since the versioned download depends on
        // it.
        while (!Caching.ready)
        {
            yield return null;
        }

         _bBundleLoaded = false;

        // On a repeat call with the bundle already held, only the idle head sprites are registered
        // again.
        if (gameSpriteSheetBundle != null)
        {
            ResourceDatabase.Instance().UpdateSpriteArrayDatabase("OfficerIdleHeadSpriteArray", gameSpriteSheetBundle.LoadAssetWithSubAssets<Sprite>("Heads_Idle"));

            yield return null;
        }
        else
        {
            StructBundle sb = MainDriver.Instance()._downloadManager.GetBundleLink("GameSpriteSheets");
            var tempBundle = MainDriver.Instance()._downloadManager.GetBundle(sb.bundleName);
            if (tempBundle == null)
            {
                gameSpriteSheetWebRequest = UnityEngine.Networking.UnityWebRequestAssetBundle.GetAssetBundle(sb.filePath, sb.ts, 0);
                yield return gameSpriteSheetWebRequest.SendWebRequest();
                // On an error nothing is recorded in the cache and the bundle stays null, so no
                // sprite arrays are registered.
                if (string.IsNullOrEmpty(gameSpriteSheetWebRequest.error))
                {
                    gameSpriteSheetBundle = UnityEngine.Networking.DownloadHandlerAssetBundle.GetContent(gameSpriteSheetWebRequest);
                    MainDriver.Instance()._downloadManager.UpdateBundleDict(sb, gameSpriteSheetBundle);
                }
                gameSpriteSheetWebRequest.Dispose();
                gameSpriteSheetWebRequest = null;
            }
            else
            {
                gameSpriteSheetBundle = tempBundle;
            }

            if (gameSpriteSheetBundle != null)
            {
                // Each sheet is loaded with its sub-assets, so every sliced sprite in it lands in
                // the array under the given database key.
                ResourceDatabase.Instance().UpdateSpriteArrayDatabase("OfficerIdleHeadSpriteArray", gameSpriteSheetBundle.LoadAssetWithSubAssets<Sprite>("Heads_Idle"));
                ResourceDatabase.Instance().UpdateSpriteArrayDatabase("OfficerPortraitsSpriteArray", gameSpriteSheetBundle.LoadAssetWithSubAssets<Sprite>("OfficerPortraits"));
                ResourceDatabase.Instance().UpdateSpriteArrayDatabase("OfficerSkinColoredSpriteArray", gameSpriteSheetBundle.LoadAssetWithSubAssets<Sprite>("OfficerSkin_Colored"));
                ResourceDatabase.Instance().UpdateSpriteArrayDatabase("ShipUpgradeSpriteArray", gameSpriteSheetBundle.LoadAssetWithSubAssets<Sprite>("Components"));
                ResourceDatabase.Instance().UpdateSpriteArrayDatabase("PvPShipSpriteArray", gameSpriteSheetBundle.LoadAssetWithSubAssets<Sprite>("PvPShips"));
                ResourceDatabase.Instance().UpdateSpriteArrayDatabase("ResourcePackSpriteArray",gameSpriteSheetBundle.LoadAssetWithSubAssets<Sprite>("ResourcePacks"));
            }
        }

        _bBundleLoaded = true;
        if (callback != null)
            callback();
    }

    public override void UnloadAssetBundle()
    {
        base.UnloadAssetBundle();
    }
}
