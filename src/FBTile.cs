/*
 * Keeps a tile in one of two states and shows the swarm state as a child object: entering
 * NaniteSwarm spawns a prefab under the tile and names it "NANITE", and returning to Normal finds
 * that child by name and destroys it.
 */
using UnityEngine;

public class FBTile : MonoBehaviour {

    public FBTileState currentState;
    [HideInInspector]public int shieldDamage = 0;

    public enum FBTileState
    {
        Normal,
        NaniteSwarm
    }

    //Call once to init paramters
    public void InitTileState()
    {
        // Only sets the field; unlike ChangeTileState(Normal), it leaves any existing child in
        // place.
        currentState = FBTileState.Normal;
    }

    public void ChangeTileState(FBTileState state)
    {
        switch (state)
        {
            case FBTileState.Normal:
                NormalState();
                break;
            case FBTileState.NaniteSwarm:
                NaniteSwarmState();
                break;
            default:
                break;
        }
    }

    private void NormalState()
    {
        currentState = FBTileState.Normal;

        if (this.transform.childCount > 0)
        {
            GameObject go = this.transform.Find("NANITE").gameObject;
            Destroy(go);
        }
    }

    private void NaniteSwarmState()
    {
        currentState = FBTileState.NaniteSwarm;

        // Each call adds a new child, so entering NaniteSwarm twice leaves two of them.
        GameObject go = Instantiate(ResourceDatabase.Instance().GetPrefab("NaniteSwarm")) as GameObject;
        go.transform.SetParent(this.transform);
        go.transform.localPosition = Vector3.zero + Const.FB_SHIP_OFFSET;
        go.transform.localScale = Vector3.one;
        // NormalState looks the child up by this exact name.
        go.name = "NANITE";
    }
}
