/*
 * Loads the localization bundle from this instance, the main manager's cache or a download, feeds
 * its text assets to ResourceDatabase, then has LocalizationManager pick the system language and
 * marks MainDriver's bAssetBundleLoaded. Those last steps, the flag and the callback run even when
 * no bundle could be loaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class LocalizationAssetBundle : DownloadManager
{
    AssetBundle localizationBundle;
    UnityEngine.Networking.UnityWebRequest localizationWebRequest;
    [HideInInspector]
    public bool _bBundleLoaded = false;
    
    public override void LoadAssetBundle(Dictionary<int, object> paramDict, Action callback = null)
    {
        // The callback is withheld from the base call and passed only to the coroutine.
        base.LoadAssetBundle(paramDict, null);
        StartCoroutine(LoadLocalizationAsset(callback));
    }

    IEnumerator LoadLocalizationAsset(Action callback)
    {
        while (!Caching.ready)
        {
            yield return null;
        }

        _bBundleLoaded = false;

        if (localizationBundle != null)
        {
            ResourceDatabase.Instance().UpdateTextAssetDatabase(localizationBundle.LoadAllAssets<TextAsset>());
            yield return null;
        }
        else
        {
            StructBundle sb = MainDriver.Instance()._downloadManager.GetBundleLink("localization");
            var tempBundle = MainDriver.Instance()._downloadManager.GetBundle(sb.bundleName);
            if (tempBundle == null)
            {
                localizationWebRequest = UnityEngine.Networking.UnityWebRequestAssetBundle.GetAssetBundle(sb.filePath, sb.ts, 0);
                yield return localizationWebRequest.SendWebRequest();
                // On an error the bundle is null and that null is still recorded in the main
                // manager's cache.
                localizationBundle = string.IsNullOrEmpty(localizationWebRequest.error) ? UnityEngine.Networking.DownloadHandlerAssetBundle.GetContent(localizationWebRequest) : null;
                MainDriver.Instance()._downloadManager.UpdateBundleDict(sb, localizationBundle);
                localizationWebRequest.Dispose();
                localizationWebRequest = null;
            }
            else
            {
                localizationBundle = tempBundle;
            }

            if (localizationBundle != null)
            {
                ResourceDatabase.Instance().UpdateTextAssetDatabase(localizationBundle.LoadAllAssets<TextAsset>());
            }

        }

        // Runs whether or not text assets were registered above.
        LocalizationManager.Instance.LoadUsingSystemLanguage();
        MainDriver.Instance().bAssetBundleLoaded = true;
        _bBundleLoaded = true;
        if (callback != null)
            callback();
    }

    /// <summary>
    /// Downloads element 0 of the ordered names, "localization", using the path and version from
    /// the main manager; there is no error check before GetContent, and nothing is registered until
    /// LoadBundle runs.
    /// </summary>
    IEnumerator DownloadBundle()
    {
        SetBundleLinkDetails("localization");

        string[] bundleNames = GetBundleName(true);
        string filePath = MainDriver.Instance()._downloadManager.GetBundleFilePath(bundleNames[0]);
        uint versionTS = MainDriver.Instance()._downloadManager.GetBundleVersionTS(bundleNames[0]);
        localizationWebRequest = UnityEngine.Networking.UnityWebRequestAssetBundle.GetAssetBundle(filePath, versionTS, 0);
        yield return localizationWebRequest.SendWebRequest();
        localizationBundle = UnityEngine.Networking.DownloadHandlerAssetBundle.GetContent(localizationWebRequest);
    }

    /// <summary>
    /// Repeats the registration tail of LoadLocalizationAsset without touching _bBundleLoaded or
    /// running a callback.
    /// </summary>
    void LoadBundle()
    {
        if (localizationBundle != null)
        {
            ResourceDatabase.Instance().UpdateTextAssetDatabase(localizationBundle.LoadAllAssets<TextAsset>());
        }

        LocalizationManager.Instance.LoadUsingSystemLanguage();
        MainDriver.Instance().bAssetBundleLoaded = true;
    }
}
