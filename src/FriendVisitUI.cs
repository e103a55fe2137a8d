/*
 * Builds the friend visit list, one status row per id from a prefab under the scroll content. It
 * removes every row when the panel is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
public class FriendVisitUI : MonoBehaviour {

    #region "Variable Defination"
    [SerializeField]
    private Transform scrollBarContent;
    [SerializeField]
    private GameObject friendActionStatusPrefab;
    private List<FriendActionStatus> allFriendList;

    #endregion

    #region "Methods"

    public void InitializeFriendList(List<string> friendList)
    {
        // Starts a new list on each call, so the list holds only the rows made by this call.
        allFriendList = new List<FriendActionStatus>();
        for (int i = 0; i < friendList.Count; i++)
        {
        
            GameObject item = Instantiate(friendActionStatusPrefab) as GameObject;
            item.name = friendList[i];
            // The parent is set without a false flag, so the world transform is kept and the scale
            // is reset to one on the next line.
            item.transform.SetParent(scrollBarContent);
            item.transform.localScale = Vector2.one;

            allFriendList.Add(item.GetComponent<FriendActionStatus>());
        
            item.GetComponent<FriendActionStatus>().FetchFriendsInfoAndDisplay(friendList[i]);
        
        }

    }
    #endregion
    private void OnDisable()
    {

        // Rows are destroyed immediately rather than at the end of the frame, so the content is
        // already empty before the panel is shown again.
        for (int i = allFriendList.Count - 1; i >= 0; i--)
        {
            DestroyImmediate(allFriendList[i].gameObject);
        }
        allFriendList.Clear();
        allFriendList = null;
    }
}
