/*
 * Builds the Facebook friends panel for friends who also play the game. It subscribes to the
 * manager's login, profile, friend-list and logout events while enabled. A loaded profile triggers
 * a fetch of playing friends, and each fetch rebuilds the list from scratch. Friend ids go to the
 * server in small comma-joined batches, and every id the server returns is collected. Once the
 * local copy of the friends is used up, up to ten rows are shown. The search box and the name sort
 * then work on the rows kept in allFriendList.
 */
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using System.Collections.Generic;
using System.Collections;
using System;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using NorvaDor2;

public class FacebookUI : SocialNetworkUI
{
    public Transform friendListContent;
    public List<FacebookFriendsInfo> allFriendList;
    public List<string> allSessionFilteredFriendIDList;
    public InputField searchName;

    public GameObject connectTick;

    /// <summary>
    /// Each subscription here is removed in OnDisable, so a disabled panel gets no manager events
    /// and handlers do not pile up across enables.
    /// </summary>
    void OnEnable()
    {
        FacebookManager.Instance.onLoginSuccess += OnLoginSuccess;
        FacebookManager.Instance.onProfileInfoLoaded += OnProfileInfoLoaded;
        FacebookManager.Instance.onPlayingFriendsFetched += OnPlayingFriendListInitialized;
        FacebookManager.Instance.LogoutCallBack += OnLogoutSuccess;

        // When already logged in no login event will come, so the login handling is run directly
        // and the player is fetched again to drive the profile and friends chain.
        if (FB.IsLoggedIn)
        {
            OnLoginSuccess(FB.IsLoggedIn);
            FacebookManager.Instance.FetchPlayer();
            if (connectTick)
                connectTick.SetActive(true);
        }
        else
        {
            if (connectTick)
                connectTick.SetActive(false);
        }
    }

    void OnDisable()
    {
        FacebookManager.Instance.onLoginSuccess -= OnLoginSuccess;
        FacebookManager.Instance.onProfileInfoLoaded -= OnProfileInfoLoaded;
        FacebookManager.Instance.onPlayingFriendsFetched -= OnPlayingFriendListInitialized;
        FacebookManager.Instance.LogoutCallBack -= OnLogoutSuccess;
    }

    /// <summary>
    /// When not logged in it starts a login. Otherwise it only refetches player details, and the
    /// friend list follows from the profile event.
    /// </summary>
    public override void LoginButtonAction()
    {
        if (!FB.IsLoggedIn)
        {
            FacebookManager.Instance.LoginToFacebook();
            STGameManager.Instance().TriggerSocialActionsEvent("Facebook","Log In", null);
        }
        else
        {
            FacebookManager.Instance.FetchPlayer();
            STGameManager.Instance().TriggerSocialActionsEvent("Facebook","Fetch Player","Getting player details.");
        }
    }
    public void OnLoginSuccess(bool loginSuccess)
    {
        // A failed login only shows an alert built from localization keys, and the window state is
        // left unchanged.
        if (loginSuccess)
        {
            UpdateSocialWindowOnLoginSuccess();

            StartCoroutine(UploadUserSessionOnFBlogIn());
        }
        else
        {

            PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "ALERT_LOGIN_REQUEST", "OK");
        }
    }

    /// <summary>
    /// Waits five seconds before uploading the session. It runs on this object, so disabling the
    /// panel before then skips the upload.
    /// </summary>
    IEnumerator UploadUserSessionOnFBlogIn()
    {
        yield return new WaitForSeconds(5f);
        SessionManager.Instance().zipAndUploadFiles(SessionManager.UPLOAD_SESSION.FbLogIn);
    }

    public void OnLogoutSuccess(bool loginStatus)
    {
        UpdateSocialWindowOnLogoutSuccess();
    }

    void OnProfileInfoLoaded(ProfileInfo profileInfo)
    {
        ViewFriendsList();
    }

    /// <summary>
    /// Each fetch resets both id lists and removes every row, so rows from an earlier fetch are
    /// never mixed with the new ones.
    /// </summary>
    void OnPlayingFriendListInitialized(int n)
    {
        if (allFriendList == null)
        {
            allFriendList = new List<FacebookFriendsInfo>();
        }

        allFriendList.Clear();
        allSessionFilteredFriendIDList.Clear();

        // Destroy is deferred to the end of the frame, so childCount and GetChild(i) stay stable
        // while this loop runs.
        for (int i = 0; i < friendListContent.childCount; i++)
        {
            Destroy(friendListContent.transform.GetChild(i).gameObject);
        }

        InitFilteringFBFriends();
    }

    void InitFilteringFBFriends()
    {
        if (FacebookManager.Instance != null&& FacebookManager.Instance.playingFriendsInfoDictionary != null && FacebookManager.Instance.playingFriendsInfoDictionary.Count > 0)
        {
            // The copy lets the batching remove ids as they are sent without altering the
            // manager's dictionary, which ShowNextTenFriends still reads profiles from.
            Dictionary<string, ProfileInfo> playingFriendsLocalDict = new Dictionary<string, ProfileInfo>(FacebookManager.Instance.playingFriendsInfoDictionary);

            UpdateFilteredFriendList(playingFriendsLocalDict);
        }
    }

    /// <summary>
    /// Sends one batch of ids to the server and recurses from the callback until the dictionary is
    /// empty. The counter starts at 1 and stops at 10, so each batch holds at most nine ids. For 20
    /// friends that gives batches of 9, 9 and 2, then rows are shown. An empty dictionary sends
    /// nothing, and then no rows appear.
    /// </summary>
    void UpdateFilteredFriendList(Dictionary<string, ProfileInfo> friendsListDict)
    {
        int maxItemToPass = 1;
        string stringID = string.Empty;
        List<string> updateMasterFriendsList = new List<string>();

        if (friendsListDict != null && friendsListDict.Count > 0)
        {
            foreach (string fbID in friendsListDict.Keys)
            {
                if (maxItemToPass >= 10)
                {
                    break;
                }

                if (string.IsNullOrEmpty(stringID))
                {
                    stringID = fbID;                    
                }
                else
                {
                    stringID = stringID + "," + fbID;
                }

                updateMasterFriendsList.Add(fbID);

                maxItemToPass++;
            }
        }

        // Sent ids are removed so the next recursive call starts after them. The dictionary
        // shrinks each round, which ends the recursion.
        for (int i = 0; i < updateMasterFriendsList.Count; i++)
        {
            if (friendsListDict.ContainsKey(updateMasterFriendsList[i]))
            {
                friendsListDict.Remove(updateMasterFriendsList[i]);
            }
        }

        if (!string.IsNullOrEmpty(stringID))
        {
            StartCoroutine(SKApiHandler.Instance.GetFBFriendFilteredList(SessionManager.Instance().getUser(), stringID, (List<string> fbFriendsFilteredList) =>
            {
                // A null or empty answer is handled like a batch with no matches, and batching
                // continues.
                if (fbFriendsFilteredList != null)
                {

                    if (fbFriendsFilteredList.Count > 0)
                    {
                        FilterfriendsListCallBack(fbFriendsFilteredList, friendsListDict);
                    }
                    else
                    {
                        if(friendsListDict!=null && friendsListDict.Count>0)
                        {
                            UpdateFilteredFriendList(friendsListDict);
                        }
                        else
                        {
                            ShowNextTenFriends();
                        }
                    }
                }
                else
                {
                    if (friendsListDict != null && friendsListDict.Count > 0)
                    {
                        UpdateFilteredFriendList(friendsListDict);
                    }
                    else
                    {
                        ShowNextTenFriends();
                    }
                }

            }));
        }
    }

    /// <summary>
    /// Appends the ids the server returned for one batch to the session list, then moves on to the
    /// next batch or to display.
    /// </summary>
    void FilterfriendsListCallBack(List<string> listToUpdate, Dictionary<string, ProfileInfo> friendsListDict)
    {
         if (listToUpdate != null && listToUpdate.Count > 0)
         {
            if (allSessionFilteredFriendIDList == null)
            {
                allSessionFilteredFriendIDList = new List<string>();
            }

            for (int i = 0; i < listToUpdate.Count; i++)
            {
                allSessionFilteredFriendIDList.Add(listToUpdate[i]);
            }
        }

        if(friendsListDict!=null && friendsListDict.Count>0)
        {
            UpdateFilteredFriendList(friendsListDict);
        }
        else
        {
            ShowNextTenFriends();
        }
    }

    /// <summary>
    /// This hides the connect panel. The profiles come from the manager's dictionary, so each
    /// returned id must still be a key there.
    /// </summary>
    void ShowNextTenFriends()
    {
        connectedPanel.SetActive(false);
        // A row for each of the next ten friends that play, after the rows already shown.
        foreach (string fbID in allSessionFilteredFriendIDList.Skip(allFriendList.Count).Take(10).ToList())
        {
            GameObject friendInfo = Instantiate<GameObject>(ResourceDatabase.Instance().GetPrefab("FriendsContent"));
            friendInfo.transform.SetParent(friendListContent, false);
            friendInfo.transform.localScale = Vector3.one;
            friendInfo.GetComponent<FacebookFriendsInfo>().InitFriendsInfoContent(FacebookManager.Instance.playingFriendsInfoDictionary[fbID]);
            // The lowercase row name is what the search box matches against.
            friendInfo.name = FacebookManager.Instance.playingFriendsInfoDictionary[fbID].name.ToLower();
            friendInfo.SetActive(true);
            allFriendList.Add(friendInfo.GetComponent<FacebookFriendsInfo>());
        }
    }

    void ViewFriendsList()
    {
        FacebookManager.Instance.FetchPlayingFriendsInformation();
    }

    public void AppInvite()
    {
    }
    #region Sorting
    /// <summary>
    /// Matching is a substring test on the lowercase row name against the lowercased query, so it
    /// ignores case. For example, "ann" matches a row named "joanne". An empty query shows every
    /// row.
    /// </summary>
    public void OnValueChange()
    {
        if (searchName.text != string.Empty)
        {
            for (int i = 0; i < allFriendList.Count; i++)
            {
                if (allFriendList[i].name.Contains(searchName.text.ToString().ToLower()))
                {
                    allFriendList[i].transform.gameObject.SetActive(true);
                }
                else
                {
                    allFriendList[i].transform.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            for (int i = 0; i < allFriendList.Count; i++)
            {
                allFriendList[i].transform.gameObject.SetActive(true);
            }
        }
    }

    public void SortByRank()
    {
    }

    public void SortByLevel()
    {
    }

    public void ShowOnlineFriend()
    {
    }

    public void SortByName()
    {
        // Compares y to x, so rows end up in reverse name order, Z before A.
        allFriendList.Sort(delegate (FacebookFriendsInfo x, FacebookFriendsInfo y)
        {
            return y.name.CompareTo(x.name);
        });

        // The loop starts at index 1, so the first child of the content is left in place.
        for (int i = 1; i < friendListContent.childCount; i++)
        {
            Destroy(friendListContent.GetChild(i).gameObject);
        }
        // Each row is rebuilt from its stored profile in sorted order, and the list entry is
        // replaced with the new component so the list points at live rows.
        for (int i = 0; i < allFriendList.Count; i++)
        {
            GameObject friendInfo = Instantiate<GameObject>(ResourceDatabase.Instance().GetPrefab("FriendsContent"));
            friendInfo.transform.SetParent(friendListContent, false);
            friendInfo.transform.localScale = Vector3.one;
            friendInfo.GetComponent<FacebookFriendsInfo>().InitFriendsInfoContent(allFriendList[i]._profileInfo);
            friendInfo.name = allFriendList[i]._profileInfo.name.ToLower();
            friendInfo.SetActive(true);
            allFriendList[i] = friendInfo.GetComponent<FacebookFriendsInfo>();
        }
    }

    #endregion
    #region Test Buttons

    public void BuyProduct()
    {
        NorvaDor2.Purchaser.Instance.BuyProductID("com.fenrerio.trexels.series");
    }

    #endregion
}
