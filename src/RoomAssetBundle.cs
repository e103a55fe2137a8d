/*
 * Loads the "roomasset" bundle, reusing the download manager's copy or downloading it, and fills
 * ResourceDatabase with ship tile-set sprites and room animation prefabs. The full path loads tile
 * sets 0 and 1, then the animation prefabs after a delay, and finally sets allRoomAssetLoaded. The
 * store path loads only tile set 0 and then invokes the caller's callback. roomBundle is kept
 * between calls, so later loads skip the bundle step while it is held.
 */
using UnityEngine;
using System.Collections;
using Debug = UnityEngine.Debug;
using System.Collections.Generic;
using UnityEngine.Networking;
using System;

public class RoomAssetBundle : DownloadManager {

	AssetBundle roomBundle;

	/// <summary>
	/// Reset to false at the start of LoadRoomAssets and set to true once the animation step ends,
	/// even if no bundle was loaded.
	/// </summary>
	[HideInInspector]
	public bool allRoomAssetLoaded;

	UnityWebRequest roomWebRequest;

   public override void LoadAssetBundle(Dictionary<int, object> paramDict, Action callback = null)
   {
      base.LoadAssetBundle(paramDict, null);
      bool isForStore = false;
      // An empty paramDict selects the full, non-store load.
      if (paramDict.Count > 0)
      {
         isForStore = bool.Parse(paramDict[0].ToString());
      }
      if (isForStore)
      {
         // Only the store path receives the callback.
         StartCoroutine(LoadRoomStoreAssets(callback));
      }
      else
      {
         StartCoroutine(LoadRoomAssets());
      }


   }

   public override void UnloadAssetBundle()
   {
      base.UnloadAssetBundle();
      UnloadBundleAndResetWebRequest(roomBundle, roomWebRequest);
      // The full unload also clears ShipView's room images, which UnloadRoomStoreAssetBundle does
      // not do.
      ShipView.Instance().ClearRoomImageDictionary();
   }

   public void UnloadRoomStoreAssetBundle()
   {
      UnloadBundleAndResetWebRequest(roomBundle, roomWebRequest);
   }
   
   IEnumerator LoadRoomAssets()
	{
      while (!Caching.ready)
      {
         yield return null;
      }
      allRoomAssetLoaded = false;
      if (roomBundle == null)
		{
         var sb = MainDriver.Instance()._downloadManager.GetBundleLink("roomasset");

         AssetBundle bundle = MainDriver.Instance()._downloadManager.GetBundle(sb.bundleName);

         if (bundle == null)
         {
            roomWebRequest = UnityWebRequestAssetBundle.GetAssetBundle(sb.filePath, sb.ts, 0);
            
            yield return roomWebRequest.SendWebRequest();

            // On this path a failed download is logged and nothing is registered with the download
            // manager, while the store path registers whatever it got, including null.
            if (string.IsNullOrEmpty(roomWebRequest.error))
            {
               roomBundle = DownloadHandlerAssetBundle.GetContent(roomWebRequest);
            }
            else
            {
               Debug.LogError("Room bundle download failed: " + roomWebRequest.error);
            }

            if (roomBundle != null)
            {
               MainDriver.Instance()._downloadManager.UpdateBundleDict(sb, roomBundle);
            }

            roomWebRequest.Dispose();
            roomWebRequest = null;
         }
         else
         {
            roomBundle = bundle;
         }

         if (roomBundle != null) {
            ResourceDatabase.Instance().UpdateSpriteArrayDatabase("dynamicTileSetForShip", roomBundle.LoadAssetWithSubAssets<Sprite>("dynamic_tileset_0"));
            ResourceDatabase.Instance().UpdateSpriteArrayDatabase("dynamicTileSetForShipPlacedRoom", roomBundle.LoadAssetWithSubAssets<Sprite>("dynamic_tileset_1"));
         }
      }
      // The animation step starts even when roomBundle was already held and the bundle step was
      // skipped.
      StartCoroutine(LoadRoomAnimationAssets());
   }

   IEnumerator LoadRoomStoreAssets(Action callback = null)
   {
      if (roomBundle == null)
      {
         var sb = MainDriver.Instance()._downloadManager.GetBundleLink("roomasset");

         AssetBundle bundle = MainDriver.Instance()._downloadManager.GetBundle(sb.bundleName);

         if (bundle == null)
         {
            roomWebRequest = UnityWebRequestAssetBundle.GetAssetBundle(sb.filePath, sb.ts, 0);

            yield return roomWebRequest.SendWebRequest();

            roomBundle = string.IsNullOrEmpty(roomWebRequest.error) ? DownloadHandlerAssetBundle.GetContent(roomWebRequest) : null;

            MainDriver.Instance()._downloadManager.UpdateBundleDict(sb, roomBundle);

            roomWebRequest.Dispose();
            roomWebRequest = null;
         }
         else
         {
            roomBundle = bundle;
         }

         if (roomBundle != null)
         {
            ResourceDatabase.Instance().UpdateSpriteArrayDatabase("dynamicTileSetForShip", roomBundle.LoadAssetWithSubAssets<Sprite>("dynamic_tileset_0"));
         }
      }
      // The callback runs whether or not a bundle was obtained.
      if (callback != null)
      {
         callback();
      }
   }

	IEnumerator LoadRoomAnimationAssets()
	{
      // Waits 0.5 s, then loads every GameObject in the bundle as room animation prefabs when a
      // bundle is held.
      yield return new WaitForSeconds(0.5f);

      if (roomBundle != null) {
		   ResourceDatabase.Instance ().UpdatePrefabDatabase ("RoomAnimationPrefab", roomBundle.LoadAllAssets<GameObject> ());
	   }

		allRoomAssetLoaded = true;
	}
	
}
