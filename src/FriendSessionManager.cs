/*
 * Downloads a friend's saved session and opens it in the friend ship view. SetUserDetails stores
 * the friend's user name and id, then checkUser queries the server. Only when the reply says the
 * user exists and has a session does downloadSession fetch the zip, write it to the downloaded
 * folder and unzip it into ExtractedDownload. WaitUntilFilesExtracted then polls each frame until
 * all four expected files exist, deletes the zip and loads the FriendShipView scene.
 * LoadFriendSessionFile has the session data singletons reload from those files. A separate upload
 * path zips the same four files, posts them, and deletes the local zip once the server reports
 * success.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class FriendSessionManager : MonoBehaviour
{
    /// <summary>
    /// Cached instance. Instance fills it on first use from the GameObject named MainDriver.
    /// </summary>
    public static FriendSessionManager sessionManager;


    #region Private Variables

    /// <summary>
    /// The files expected after extraction. Their count sets how many files WaitUntilFilesExtracted
    /// waits for, and their order sets the order of sessionFilesPath.
    /// </summary>
    private string[] sessionFileNames = new string[] { "officerHashSavedData.json", "sessionCommonData.json", "shipHashSavedData.json", "shipViewData.json" };
    private Hashtable sessionData = new Hashtable();
    private Hashtable characterData = new Hashtable();
    private Hashtable commonData = new Hashtable();

    private string DataPath;
    private string zipSessionFile;
    private string exportSessionLocation;
    private string zipDownloadedSessionFilePath;
    private string zipToUploadSessionFilePath;
    private string[] sessionFilesPath;

    private Hashtable m_SessionDetails;

    [SerializeField]
    private string m_uniqueUserID = string.Empty;
    private string m_user = string.Empty;
    private string m_friend = string.Empty;
    private bool m_isUserExists;
    private bool m_sessionExists;
    private bool m_isUserOnline;
    private int m_sessionNumber;

    #endregion Private Variables

    #region Public Variables
    [HideInInspector]
    public string exportDownloadedSessionFilesLocation;

    #endregion Public Variables

    #region Singleton

    /// <summary>
    /// Finds the component on MainDriver only while no instance is cached; later calls return the
    /// cached reference.
    /// </summary>
    public static FriendSessionManager Instance()
    {
        if (sessionManager == null)
        {
            sessionManager = GameObject.Find("MainDriver").GetComponent<FriendSessionManager>();
        }

        return sessionManager;
    }

    #endregion  Singleton

    #region UnityEngine Methods

    /// <summary>
    /// Builds every path from Utility.getDataPath, creates the three folders if needed, and
    /// precomputes each session file's extracted path. It must run before any download or upload,
    /// because those rely on these paths.
    /// </summary>
    private void Start()
    {
        // The session number is the stored value plus one. It goes into the upload query and is
        // saved back when files are zipped.
        m_sessionNumber = Utility.getPersistentIntData(PERSISTENT_KEY.sessionNumberInt);
        m_sessionNumber++;

        DataPath = Utility.getDataPath();
        zipDownloadedSessionFilePath = DataPath + "/FriendSession/downloaded/session.zip";
        zipToUploadSessionFilePath = DataPath + "/FriendSession/upload/session.zip";
        exportDownloadedSessionFilesLocation = DataPath + "/FriendSession/ExtractedDownload";

        Utility.checkDirectory(DataPath + "/FriendSession/downloaded/");
        Utility.checkDirectory(DataPath + "/FriendSession/upload/");
        Utility.checkDirectory(DataPath + "/FriendSession/ExtractedDownload/");

        sessionFilesPath = new string[sessionFileNames.Length];

        for (int i = 0; i < sessionFilesPath.Length; i++)
        {
            sessionFilesPath[i] = this.DataPath + "/FriendSession/ExtractedDownload/" + sessionFileNames[i];
        }
    }

    #endregion UnityEngine Methods

    #region Public Methods

    /// <summary>
    /// Starts the friend-list request with an empty callback and does not wait for it. The name and
    /// id are stored before checkUser runs, so getUser returns the friend's user name from then on.
    /// </summary>
    public void SetUserDetails(string friendUserName, string friendfbID)
    {
        StartCoroutine(SKApiHandler.Instance.SetFBFriendList(SessionManager.Instance().getUser(), friendUserName, (result) =>
        {
        }));
        setUser(friendUserName);
        setFriend(friendfbID);
        StartCoroutine(checkUser());
    }

    #endregion Public Methods

    #region Private Methods

    private IEnumerator checkUser()
    {
        string url = MainDriver.Instance().getSKURL() + "game-info/latest-version.json?username=" + WWW.EscapeURL(getUser());
        WWW www = new WWW(url);

        yield return www;

        // The fields update only when the status is "success". Otherwise the flags keep their
        // earlier values, and those still decide whether a download starts.
        if (string.IsNullOrEmpty(www.error))
        {
            JSONNode queryResult = JSONResult.Parse(www.text);

            if (queryResult["status"].Value.Equals("success"))
            {
                m_uniqueUserID = queryResult["skUDID"].Value;
                m_isUserExists = queryResult["isLogin"].AsBool;
                m_sessionExists = queryResult["isUserSessionExists"].AsBool;
                m_isUserOnline = queryResult["onLine"].AsBool;
            }
            if (m_isUserExists && m_sessionExists)
            {
                downloadUserSession();
            }
        }
        www.Dispose();
    }

    private void downloadUserSession()
    {
        StartCoroutine(downloadSession(getUser()));
    }

    /// <summary>
    /// Overwrites the downloaded zip path with the response bytes, then unzips. The 3-second wait
    /// delays only the Dispose.
    /// </summary>
    private IEnumerator downloadSession(string userName, bool downloadIfUserNotExists = true)
    {
        string url = MainDriver.Instance().getSKURL() + "users/get-static-session.json?username=" + WWW.EscapeURL(userName);
        WWW www = new WWW(url);
        yield return www;
        if (www.error == null)
        {
            File.WriteAllBytes(getDownloadedSessionZipFilePath(), www.bytes);
            unZipFiles();
            yield return new WaitForSeconds(3);
        }
        www.Dispose();
    }

    #region Upload Session To Backend Services

    private void uploadUserSession()
    {
        if (File.Exists(this.zipToUploadSessionFilePath))
        {
            StartCoroutine(uploadSession(this.zipToUploadSessionFilePath));
        }
    }

    /// <summary>
    /// Reads the whole zip into a form field named staticFile with the file name session.zip. If
    /// the file is missing, the form is posted with no file.
    /// </summary>
    private IEnumerator uploadSession(string filePath)
    {
        WWWForm form = new WWWForm();
        if (File.Exists(filePath))
        {
            FileStream file = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            BinaryReader binReader = new BinaryReader(file);
            form.AddBinaryData("staticFile", binReader.ReadBytes((int)binReader.BaseStream.Length), "session.zip");
            file.Close();
        }
        yield return form;
        StartCoroutine(addSessionFile(form));
    }

    /// <summary>
    /// Posts the form with user, device, session-number and friend-id query fields. The local
    /// upload zip is deleted only when there is no error and Utility.isSuccess accepts the reply.
    /// </summary>
    private IEnumerator addSessionFile(WWWForm form)
    {
        string url = MainDriver.Instance().getSKURL() + "users/add-static-session.json?username=" + WWW.EscapeURL(getUser())
            + "&name=" + WWW.EscapeURL(SystemInfo.deviceModel.ToString())
            + "&displayName=" + WWW.EscapeURL("norvador")
            + "&score=1&level=1&value=1&command=1&badges=1&crew=1&xp=1&power=1&research=1&fleetBadges=1&shipname="
            + WWW.EscapeURL("norvaDor2")
            + "&udid=" + WWW.EscapeURL(SystemInfo.deviceUniqueIdentifier.ToString())
            + "&idfa=" + WWW.EscapeURL("123")
            + "&sessionnumber=" + m_sessionNumber
            + "&updatecount=" + m_sessionNumber
            + "&appVersion=" + WWW.EscapeURL("1.0")
            + "&deviceDisplayName=" + WWW.EscapeURL(SystemInfo.deviceName.ToString())
            + "&facebookId=" + WWW.EscapeURL(getFriendID());

        WWW www = new WWW(url, form);

        yield return www;
        if (www.error == null && Utility.isSuccess(www.text))
        {
            deletSessionZipUploadedFile();
        }
        www.Dispose();
    }

    private void deletSessionZipUploadedFile()
    {
        File.Delete(this.zipToUploadSessionFilePath);
    }

    /// <summary>
    /// Saves the session number before zipping, so the next Start counts up from it.
    /// </summary>
    private void zipAndUploadFiles()
    {
        this.SaveSessionNumber(m_sessionNumber);
        ZipUtil.Zip(this.zipToUploadSessionFilePath, this.sessionFilesPath);
        uploadUserSession();
    }

    #endregion

    #region Extracting Class


    /// <summary>
    /// Extraction is followed by a polling coroutine, so the scene loads only after the files are
    /// found on disk.
    /// </summary>
    private void unZipFiles()
    {
        ZipUtil.Unzip(zipDownloadedSessionFilePath, exportDownloadedSessionFilesLocation);
        StartCoroutine(WaitUntilFilesExtracted());
    }

    /// <summary>
    /// Waits one frame per check. If any of the four files never appears, the loop keeps waiting
    /// and the scene is not loaded.
    /// </summary>
    private IEnumerator WaitUntilFilesExtracted()
    {
        int filesCount = CountExtractedSessionFiles();
        while (filesCount < sessionFilesPath.Length)
        {
            yield return null;
            filesCount = CountExtractedSessionFiles();
        }
        if (File.Exists(zipDownloadedSessionFilePath))
        {
            File.Delete(zipDownloadedSessionFilePath);
        }
        MainDriver.Instance().LoadSceneByName(Const.SCENE.FriendShipView.ToString());
    }

    /// <summary>
    /// Counts how many of the expected extracted files exist on disk right now.
    /// </summary>
    private int CountExtractedSessionFiles()
    {
        int filesCount = 0;
        for (int i = 0; i < sessionFilesPath.Length; i++)
        {
            if (File.Exists(sessionFilesPath[i]))
                filesCount++;
        }
        return filesCount;
    }

    #endregion

    #region SetAndGet Methods

    private string getDownloadedSessionZipFilePath()
    {
        return this.zipDownloadedSessionFilePath;
    }

    private string getDownloadedSessionExtractedFilesPath()
    {
        return this.exportDownloadedSessionFilesLocation;
    }

    private string getsessionFilePathToUpload()
    {
        return this.zipToUploadSessionFilePath;
    }

    private string getSessionUploadFilePath()
    {
        return this.zipToUploadSessionFilePath;
    }

    private string getUser()
    {
        return this.m_user;
    }

    private void setUser(string user)
    {
        this.m_user = user;
    }

    private void setFriend(string friendID)
    {
        m_friend = friendID;
    }

    private string getFriendID()
    {
        return this.m_friend;
    }

    private void SaveSessionNumber(int num)
    {
        Utility.savePersistentData(PERSISTENT_KEY.sessionNumberInt, num);
    }

    #endregion SetAndGet Methods

    /// <summary>
    /// Reloads achievements with the argument false, then quests, rooms, ship and officers. Common
    /// session data is cleared and reloaded into its hashtable last.
    /// </summary>
    public void LoadFriendSessionFile()
    {
        AchievementSessionSavedData.Instance().LoadAchievements(false);
        QuestSessionSavedData.Instance().loadData();
        SessionRoomSavedData.Instance().loadData();
        SessionShipSavedData.Instance().loadData();
        SessionOfficerSavedData.Instance().loadData();
        SessionCommon.Instance().ClearSavedData();
        SessionCommon.Instance().LoadDataToHashtable(false);
    }

    public void SaveFriendSessionOnFriendShipViewQuit()
    {
    }
    #endregion Private Methods
}
