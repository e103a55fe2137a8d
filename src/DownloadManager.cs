/*
 * Keeps three shared stores for downloaded content: the list of bundle links fetched as JSON from
 * the game info server, a cache of loaded AssetBundles keyed by bundle name, and a dictionary of
 * single assets pulled out of bundles and keyed by a matched inside-file name.
 * UpdateAssetbundleLinks runs a coroutine that requests the platform's list, parses each entry
 * into the link list, then runs the callback and starts MainDriver's progress bar coroutine; on an
 * error or empty reply it shows a retry alert instead. Subclasses override LoadAssetBundle and
 * UnloadAssetBundle and build on GetBundleLink, GetBundle, UpdateBundleDict and
 * ExtractAllBundleFiles. Several lookups read the lists of MainDriver.Instance()._downloadManager
 * rather than their own instance, so subclass instances share that manager's state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class DownloadManager : MonoBehaviour
{
    /// <summary>
    /// Values 0 to 13 sit at the same positions as the fourteen names in
    /// _strArrayAssetBundleFileNamesInOrder, so MAX_COUNT equals that array's length, 14.
    /// </summary>
    public enum BUNDLE_ID
    {
        LOCALIZATION = 0,
        GAME_SPRITESHEETS,
        ROOM_ANIMATIONS,
        SHIP_COMMON,
        PLANET_ANIM,
        AM_COMMON_GAME_PLAY,
        AM_GAME_ASSET,
        AM_GAME_COMMON,
        O74_COMMON,
        O74,
        PVP_GAME_ASSET,
        PVP_MAP,
        O116,
        O395,
        MAX_COUNT,
        NONE = -1
    }
    /// <summary>
    /// Each value is the index of its name in TestBundleNames; NONE is 0, which maps to "None".
    /// </summary>
    public enum TEST_BUNDLE_ID
    {
        NONE = 0,
        O72,
        O73,
        O74,
        O75,
        O120
    }

    [HideInInspector]
    public bool _bBundlesDownloadCompleted = false;

    /// <summary>
    /// Returned by GetBundleName(true); element 0, "localization", is the bundle
    /// GetDownloadableLinks and the localization loader fetch first.
    /// </summary>
    private string[] _strArrayAssetBundleFileNamesInOrder = new string[]
    {
        "localization","GameSpriteSheets", "roomasset","ShipCommon","PlanetAnimAsset","CommonGameplayAsset","AMGameAsset","GameCommon","o74 Common","o74","PVPGameAsset","pvpMap","o116","o395"
    };
    private string[] TestBundleNames = new string[]
    {
        "None","o72", "o73","o74","o75","o120"
    };
    /// <summary>
    /// Returned by GetBundleName(false).
    /// </summary>
    private string[] _strArrayOtherAssetBundleFileNames = new string[]
    {
        "o72", "o73", "o74","o75","o120"
    };

    [HideInInspector]
    public int _bCurrentBundleIndex = 0;
    [HideInInspector]
    public int _bLastBundleLoadedIndex = 0;

    /// <summary>
    /// The fields below are scratch state: SetBundleLinkDetails writes sbundle, uri and version,
    /// and ExtractAllBundleFiles overwrites names, objects and key on every call.
    /// </summary>
    [HideInInspector]
    public UnityEngine.AssetBundle assetBundle;
    public UnityWebRequest webRequest;
    [HideInInspector]
    public StructBundle sbundle;
    [HideInInspector]
    public string uri;
    [HideInInspector]
    public string key;
    [HideInInspector]
    public uint version;
    [HideInInspector]
    public string[] names;
    public object[] objects;
    /// <summary>
    /// Raw JSON text of the last successful link list reply, which UpdateUnityAssetLinks parses.
    /// </summary>
    [HideInInspector]
    public string unityAssetLinks;

    /// <summary>
    /// Parsed link entries; entries are only appended, never removed.
    /// </summary>
    private List<StructBundle> bundleLinksList;
    /// <summary>
    /// Single assets from bundles, keyed by the lowercased inside-file name that
    /// MatchAssetBundleFileNameWithKeys returns.
    /// </summary>
    private Dictionary<string, object> downloadedFileDict;
    /// <summary>
    /// Substrings used to match asset paths to keys; it stays null until
    /// InitAllAssetBundleInsideFileNames runs.
    /// </summary>
    private List<string> allAssetBundleInsideFileNames;
    /// <summary>
    /// Loaded bundles keyed by StructBundle.bundleName; an entry may hold a null bundle when a
    /// subclass recorded a failed download.
    /// </summary>
    private Dictionary<string, AssetBundleRef> assetbundleDict;
    public MainDriver mainDriver = null;

    public int BundleLinkListCount
    {
        get { return bundleLinksList.Count; }
    }

    public virtual void LoadAssetBundle(Dictionary<int, object> paramDict, Action callback = null)
    {

    }

    public virtual void UnloadAssetBundle()
    {

    }

    /// <summary>
    /// Creates the containers; any method here that reads them before Start has run throws a
    /// NullReferenceException.
    /// </summary>
    void Start()
    {
        bundleLinksList = new List<StructBundle>();
        downloadedFileDict = new Dictionary<string, object>();
        assetbundleDict = new Dictionary<string, AssetBundleRef>();
        mainDriver = MainDriver.Instance();
    }

    /// <summary>
    /// Builds the match list in a fixed order, because matching takes the first hit: four fixed
    /// names, then each comma-separated entry of the master value (untrimmed and not checked for
    /// duplicates), then for each ship code its background names and its foreground name. For
    /// example, code "o74" with shipbgcount 2 adds "o74bg0", "o74bg1" and "o74fg", each only if not
    /// already present.
    /// </summary>
    public void InitAllAssetBundleInsideFileNames()
    {
        allAssetBundleInsideFileNames = new List<string>();
        allAssetBundleInsideFileNames.Add("Static_Tileset");
        allAssetBundleInsideFileNames.Add("PVPBG");
        allAssetBundleInsideFileNames.Add("PVPMapTileset");
        allAssetBundleInsideFileNames.Add("PVPEntities");

        string tempAssetFileNames = MVController.Instance().getStringMasterValueBasedOnKey("AssetBundleInternalFileNames");
        string[] assetNames = tempAssetFileNames.Split(new char[] { ',' });
        for (int i = 0; i < assetNames.Length; i++)
            allAssetBundleInsideFileNames.Add(assetNames[i]);
        
        Dictionary<string, ShipDataStruct> tempShipDict = GameInfoController.Instance().GetShipsDataDict();
        foreach (var key in tempShipDict.Keys)
        {
            var temp = tempShipDict[key];
            for (int i = 0; i < temp.shipbgcount; i++)
            {
                string tempBg = temp.code + "bg" + i;
                if (!allAssetBundleInsideFileNames.Contains(tempBg))
                {
                    allAssetBundleInsideFileNames.Add(tempBg);
                }
            }
            string tempShipKey = temp.code + "fg";
            if (!allAssetBundleInsideFileNames.Contains(tempShipKey))
            {
                allAssetBundleInsideFileNames.Add(tempShipKey);
            }
        }
    }

    /// <summary>
    /// Lowercases both sides and returns the first list entry that occurs anywhere in nameToCheck,
    /// or string.Empty when none does. For example, "assets/ships/o74fg.prefab" returns "o74fg".
    /// The list is read from the main manager, so InitAllAssetBundleInsideFileNames must have run
    /// on that instance first.
    /// </summary>
    public string MatchAssetBundleFileNameWithKeys(string nameToCheck)
    {
        string tempKey = string.Empty;
        List<string> assetBundleFileNames = MainDriver.Instance()._downloadManager.allAssetBundleInsideFileNames;
        for (int i = 0; i < assetBundleFileNames.Count; i++)
        {
            string tempName = assetBundleFileNames[i].ToLower();
            if (nameToCheck.ToLower().Contains(tempName.ToLower()))
            {
                tempKey = tempName;
                break;
            }
        }
        return tempKey;
    }

    /// <summary>
    /// Pairs each asset name with the loaded object at the same index and stores only those whose
    /// name matches a key; unmatched assets are loaded but not stored.
    /// </summary>
    public void ExtractAllBundleFiles(AssetBundle cachedBundle)
    {
        names = cachedBundle.GetAllAssetNames();
        objects = cachedBundle.LoadAllAssets();

        for (int i = 0; i < names.Length; ++i)
        {
            key = MatchAssetBundleFileNameWithKeys(names[i]);
            if (key != string.Empty)
                UpdateDownloadedDict(key, objects[i]);
        }
    }

    /// <summary>
    /// When no link matches, GetBundleLink returns new StructBundle(), so uri and version take its
    /// default values.
    /// </summary>
    public void SetBundleLinkDetails(string bundleName)
    {
        sbundle = GetBundleLink(bundleName);
        uri = sbundle.filePath;
        version = sbundle.ts;
    }

    public void UpdateAssetbundleLinks(Action callback = null)
    {
        StartCoroutine(UpdateDownloadableLinks(callback));
    }

    public List<StructBundle> GetBundleLinksList()
    {
        return bundleLinksList;
    }

    /// <summary>
    /// Matches case-insensitively against the trimmed stored name in the main manager's list and
    /// returns the first hit; with no hit it returns a new StructBundle instead of null.
    /// </summary>
    public StructBundle GetBundleLink(string bundleName)
    {
        List<StructBundle> tempList = MainDriver.Instance()._downloadManager.bundleLinksList;
        for (int i = 0; i < tempList.Count; i++)
        {
            if (bundleName.ToLower() == tempList[i].bundleName.Trim().ToLower())
            {
                return tempList[i];
            }
        }
        return new StructBundle();
    }

    /// <summary>
    /// An existing key is removed and re-added, so the newest object always replaces the older one.
    /// </summary>
    public void UpdateDownloadedDict(string key, object obj)
    {
        if (!MainDriver.Instance()._downloadManager.downloadedFileDict.ContainsKey(key))
            MainDriver.Instance()._downloadManager.downloadedFileDict.Add(key, obj);
        else
        {
            MainDriver.Instance()._downloadManager.downloadedFileDict.Remove(key);
            MainDriver.Instance()._downloadManager.downloadedFileDict.Add(key, obj);
        }
    }

    /// <summary>
    /// A missing key yields a fresh plain object, not null, so callers cannot use a null check to
    /// detect a miss.
    /// </summary>
    public object FetchFromDownloadedDict(string key)
    {
        object tempObj = new object();
        if (MainDriver.Instance()._downloadManager.downloadedFileDict.ContainsKey(key))
            tempObj = MainDriver.Instance()._downloadManager.downloadedFileDict[key];
        return tempObj;
    }

    public void UnloadBundleAndResetWebRequest(AssetBundle bundle, UnityWebRequest webRequest)
    {
        if (bundle != null)
        {
            // Unload(true) also destroys every object already loaded from the bundle.
            bundle.Unload(true);
            bundle = null;
        }

        if (webRequest != null)
        {
            webRequest.Dispose();
            webRequest = null;
        }
    }

    /// <summary>
    /// true gives the ordered main bundle names, false gives the other ship bundle names.
    /// </summary>
    public string[] GetBundleName(bool orderWise)
    {
        if (orderWise)
            return this._strArrayAssetBundleFileNamesInOrder;
        return this._strArrayOtherAssetBundleFileNames;
    }

    /// <summary>
    /// Index-based; an index outside bundleLinksList throws ArgumentOutOfRangeException.
    /// </summary>
    public string GetBundleFilePath(int bundleIndex)
    {
        return bundleLinksList[bundleIndex].filePath;
    }

    /// <summary>
    /// Compares the stored name, untrimmed, to the lowercased argument on this instance's list; the
    /// last match wins and null is returned when none matches.
    /// </summary>
    public string GetBundleFilePath(string bundleName)
    {
        string filePath = null;
        for (int i = 0; i < bundleLinksList.Count; i++)
        {
            if (bundleLinksList[i].bundleName == bundleName.ToLower())
                filePath = bundleLinksList[i].filePath;
        }
        return filePath;
    }

    public uint GetBundleVersionTS(int bundleIndex)
    {
        return bundleLinksList[bundleIndex].ts;
    }

    /// <summary>
    /// Exact, case-sensitive comparison; the last match wins and 0 is returned when none matches.
    /// </summary>
    public uint GetBundleVersionTS(string bundleName)
    {
        uint ts = 0;
        for (int i = 0; i < bundleLinksList.Count; i++)
        {
            if (bundleLinksList[i].bundleName == bundleName)
                ts = bundleLinksList[i].ts;
        }
        return ts;
    }

    /// <summary>
    /// Reads the "list" array of the parsed JSON and appends one StructBundle per entry; calling it
    /// twice adds every link again, and GetBundleLink then returns the first copy.
    /// </summary>
    public void UpdateUnityAssetLinks()
    {
        Hashtable tempAssetList = new Hashtable();
        PListManager.ParseJSONText(unityAssetLinks, ref tempAssetList);
        ArrayList tempList = tempAssetList["list"] as ArrayList;
        for (int i = 0; i < tempList.Count; i++)
        {
            Hashtable tempHashTable = tempList[i] as Hashtable;
            StructBundle sb = new StructBundle(tempHashTable);
            bundleLinksList.Add(sb);
        }
        Utility.LoagLoadingFlow("Loading ======== UpdateUnityAssetLinks");
    }

    /// <summary>
    /// Platform id 1 is used on iOS and 2 everywhere else, including the editor.
    /// </summary>
    IEnumerator UpdateDownloadableLinks(Action callback = null)
    {
        Utility.LoagLoadingFlow("Loading ======== UpdateDownloadableLinks: " + callback);
        const int IOS_PLATFORM_ID = 1;
        const int ANDROID_PLATFORM_ID = 2;
        int bundlePlatformID = ANDROID_PLATFORM_ID;
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            bundlePlatformID = IOS_PLATFORM_ID;
        if (Application.platform == RuntimePlatform.Android)
            bundlePlatformID = ANDROID_PLATFORM_ID;

        WWW www = new WWW(MainDriver.Instance().GetGameInfoURL() + "unityAssets/unityAssetsList.json?unity_asset_type=" + bundlePlatformID);
        yield return www;

        if (www.error != null)
        {
            string alertTitle = InGameLocalizationData.LOCALIZATION_KEY.ALERT_TITLE.ToString();
            string alertBody = "Error downloading data";
            mainDriver.StartCoroutine(mainDriver.ShowNoNetworkAlert(alertTitle, alertBody, MainDriver.RETRY.FromUnityAssetLinks));
        }
        else
        {
            unityAssetLinks = www.text;

            Utility.LoagLoadingFlow("unityAssetLinks: " + unityAssetLinks);

            if (!string.IsNullOrEmpty(unityAssetLinks))
            {
                // Caches the raw list in PlayerPrefs under "UnityAssetLinks" before parsing.
                PlayerPrefs.SetString("UnityAssetLinks", unityAssetLinks);
                UpdateUnityAssetLinks();
                // The callback runs before the download flag and index are reset and before the
                // progress bar coroutine starts.
                if (callback != null)
                    callback();
                _bBundlesDownloadCompleted = false;
                MainDriver.Instance().StartCoroutine(
                    MainDriver.Instance().UpdateDownloadProgressBarStatus());
                _bCurrentBundleIndex = 0;
            }
            else
            {
                string alertTitle = InGameLocalizationData.LOCALIZATION_KEY.ALERT_TITLE.ToString();
                string alertBody = "Error downloading data";
                mainDriver.StartCoroutine(mainDriver.ShowNoNetworkAlert(alertTitle, alertBody, MainDriver.RETRY.FromUnityAssetLinks));
            }           
        }
        www.Dispose();
        www = null;
    }

    /// <summary>
    /// Same request as UpdateDownloadableLinks but with no error or empty-text check; after parsing
    /// it records the start time and starts the coroutine named "DownloadBundles" by string,
    /// passing the path and version of element 0 of the ordered names.
    /// </summary>
    IEnumerator GetDownloadableLinks()
    {
        const int IOS_PLATFORM_ID = 1;
        const int ANDROID_PLATFORM_ID = 2;
        int bundlePlatformID = ANDROID_PLATFORM_ID;
        if(Application.platform == RuntimePlatform.IPhonePlayer)
            bundlePlatformID = IOS_PLATFORM_ID;

        WWW www = new WWW(MainDriver.Instance().GetGameInfoURL() + "unityAssets/unityAssetsList.json?unity_asset_type=" + bundlePlatformID);
        yield return www;

        Hashtable unityAssets = new Hashtable();
        PListManager.ParseJSONText(www.text.ToString(), ref unityAssets);
        ArrayList assets = unityAssets["list"] as ArrayList;
        for (int i = 0; i < assets.Count; i++)
        {
            Hashtable tempHashTable = assets[i] as Hashtable;
            StructBundle sb = new StructBundle(tempHashTable);
            bundleLinksList.Add(sb);
        }

        _bBundlesDownloadCompleted = false;
        MainDriver.Instance().StartCoroutine(
            MainDriver.Instance().UpdateDownloadProgressBarStatus());
        _bCurrentBundleIndex = 0;
        MainDriver.Instance()._iAssetStartTime = (int)Time.time;
        StartCoroutine("DownloadBundles", new object[]
        {
            GetBundleFilePath(_strArrayAssetBundleFileNamesInOrder[0]),
            GetBundleVersionTS(_strArrayAssetBundleFileNamesInOrder[0])
        });
    }
    
    /// <summary>
    /// Returns null for an empty key, an unknown key, or an entry that stores a null bundle.
    /// </summary>
    public AssetBundle GetBundle(string key)
    {
        AssetBundle bundle = null;
        if (!string.IsNullOrEmpty(key) && assetbundleDict.ContainsKey(key))
        {
            AssetBundleRef abRef = assetbundleDict[key];
            bundle = abRef.assetBundle;
        }
        return bundle;
    }

    /// <summary>
    /// True whenever an entry exists, even when it recorded a failed download with a null bundle.
    /// </summary>
    public bool IsBundleDownloaded(string bundleName)
    {
        if (assetbundleDict.ContainsKey(bundleName))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Replacing an entry first unloads its previous bundle with Unload(true), which destroys
    /// objects loaded from it, so the old bundle must not be in use.
    /// </summary>
    public void UpdateBundleDict(StructBundle sb, AssetBundle _bundle)
    {
        string key = sb.bundleName;
        if (assetbundleDict.ContainsKey(key))
        {
            if (assetbundleDict[key].assetBundle != null)
            {
                assetbundleDict[key].assetBundle.Unload(true);
                assetbundleDict[key].assetBundle = null;
            }
            assetbundleDict.Remove(key);
        }
        AssetBundleRef abRef = new AssetBundleRef(sb);
        abRef.assetBundle = _bundle;
        assetbundleDict.Add(key, abRef);
    }

    public Dictionary<string, AssetBundleRef> GetBundleDictionary()
    {
        return assetbundleDict;
    }

    /// <summary>
    /// Compares with TestBundleNames[0], so only the exact string "None" returns true.
    /// </summary>
    public bool IsFromStreamingAssets(string bundleName)
    {
        TEST_BUNDLE_ID b = TEST_BUNDLE_ID.NONE;
        if (bundleName == TestBundleNames[(int)b])
            return true;
        return false;
    }
}
