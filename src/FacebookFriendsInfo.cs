/*
 * Fills one friend row with a picture and a name, and wires its visit and challenge buttons. A
 * visit needs a connection. It stores the friend on the Hud and the current scene name, then asks
 * the server for the friend's game id. Only when a non-empty id comes back does it free ship-view
 * asset bundles, seed the friend's visit record if none exists, hand the ids to the friend
 * session, and start loading.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;

public class FacebookFriendsInfo : MonoBehaviour
{
    private string id;
    public Button challengeButton;
    public Button visitButton;
    
    public ProfileInfo _profileInfo;

    public void InitFriendsInfoContent(ProfileInfo profile)
    {
        _profileInfo = profile;

        // Both child paths must exist under this row, or Find returns null and GetComponent
        // throws.
        transform.Find("ProfileImage/AvtarImage").GetComponent<Image>().sprite = profile.profilePicture;
        transform.Find("PlayerName").GetComponent<Text>().text = profile.name;

        visitButton.onClick.AddListener(() =>
        {
            OnclickVisit();
        });
        visitButton.gameObject.SetActive(true);
        // The lambda reads the id field when the button is clicked, not now, so assigning id after
        // this line still reaches the challenge call.
        challengeButton.onClick.AddListener(() => FacebookManager.Instance.ChallengeFriend(id, Facebook.Unity.OGActionType.SEND));

        id = profile.id;
    }
    public void OnclickVisit()
    {
        // With no connection it shows an alert, closes the social window and stops before any
        // state is changed.
        if (!Utility.IsInternetAvailable())
        {
            Hud.Instance().ShowPopUpMsg("Sorry no internet connection", 5f, Const.COLOR_ALERT);
            Hud.Instance().SocialWindowCloseButtonAction();
            return;
        }
        Hud instance = Hud.Instance();
        instance.SetFacebookFriendInfo(_profileInfo);
        // Stored so the visit can return to the scene it was opened from.
        instance.preveousScene = SceneManager.GetActiveScene().name;

        // The coroutine runs on this row, so Unity stops it if the row is disabled or destroyed
        // before the server answers, and the callback never fires.
        StartCoroutine(SKApiHandler.Instance.GetSKID(_profileInfo.id, (skid) => {
            // A null or empty id ends the visit silently, with no scene change and no message.
            if (!string.IsNullOrEmpty(skid))
            {

                if(SceneManager.GetActiveScene().name == Const.SCENE.ShipView.ToString())
                {
                    MainDriver.Instance().shipMapAssetDownloader.UnloadAssetBundle();
                    MainDriver.Instance().officerAssetDownloader.UnloadAssetBundle();
                }

                // A record is created only on the first visit to this friend, so counters already
                // saved for a revisit are kept.
                if(FriendShipVisitSessionSavedData.Instance().GetFriendShipVisitData(_profileInfo.id) == null && FriendShipVisitSessionSavedData.Instance().GetFriendShipVisitData(_profileInfo.id) == null)
                {
                    // The temporary timer exists only to supply the starting remaining time and is
                    // destroyed right after it is read.
                    Timer timer = new Timer(86400, 1, 0, 0);
                    Hashtable hashtable = new Hashtable();
                    hashtable.Add("TotalActionTaken", 0);
                    hashtable.Add("RemainingTimer", timer.getRemainingTime());
                    timer.Destroy();

                    FriendShipVisitSessionSavedData.Instance().SaveFriendShipVisitData(_profileInfo.id, hashtable);
                }

                
                FriendSessionManager.Instance().SetUserDetails(skid, _profileInfo.id);
                instance.SocialWindowCloseButtonAction();
                MainDriver.Instance().setLoadingHint(2);
                MainDriver.Instance().enableLoading(true, true, false);
            }
        }));   
    }
}
