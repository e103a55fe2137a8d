/*
 * Stores the id given to a friend status row.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendActionStatus : MonoBehaviour {

    private string skUserName;
    
    public void FetchFriendsInfoAndDisplay(string id)
    {
        skUserName = id;       
	}
}
