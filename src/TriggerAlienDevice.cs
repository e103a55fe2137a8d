/*
 * Watches 2D trigger contact between players and an alien device's range collider, keeping the
 * device's bulb and the player's in-range list in step. Enter and Stay act only for an active
 * player whose tile is within one tile of the device's tile. For such a player they add the device
 * to psm.inRangeInteractables once, notify PlayerManager and let UpdateDevicePopup decide on the
 * bulb. Stay also hides the bulb once the player is out of that range, and Exit removes the device
 * from the list and hides the bulb.
 */
using System.Collections.Generic;
using UnityEngine;


public class TriggerAlienDevice : MonoBehaviour
{
    //  To access parent instance variables
    public AlienDeviceStateMachine _ism;


	// Use this for initialization
	void Start () {

        // The component must sit on a child of the device, because the state machine is taken from
        // the parent.
        _ism = transform.parent.GetComponent<AlienDeviceStateMachine>(); 
    }
	
   

    void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }

        GameObject p = other.gameObject;
        PlayerStateMachine psm = p.GetComponent<PlayerStateMachine>();
        // Recorded before the active check, so an inactive player touching the range still becomes
        // playerInterected.
        _ism.playerInterected = psm;

        if (!psm.IsPlayerActive())
        {
            // if player is not active. nothing is to be done.
            return;
        }

        PathNode pn = psm.playerCurrentTile.GetComponent<PathNode>();        
        PathNode thisPn = _ism.currentTile.GetComponent<PathNode>();

        // Range is judged by path nodes, not by collider overlap, so a touching player farther
        // than one tile is ignored.
        if (!STGameManager.Instance().IsOneTileRange(pn, thisPn))
        {
            return;
        }
       
        if (_ism != null)
        {
            // The Contains check prevents duplicates and limits the PlayerManager notification to
            // the first entry.
            if (!psm.inRangeInteractables.Contains(_ism.gameObject))
            {
                psm.inRangeInteractables.Add(_ism.gameObject);
                PlayerManager.Instance().playerInteractibleInRange(psm);
            }
        }

        UpdateDevicePopup(psm);
    }

    void OnTriggerStay2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }

        GameObject p = other.gameObject;
        PlayerStateMachine psm = p.GetComponent<PlayerStateMachine>();

        if (!psm.IsPlayerActive())
        {
            // if player is not active. nothing is to be done.
            return;
        }

        PathNode pn = psm.playerCurrentTile.GetComponent<PathNode>();
        PathNode thisPn = _ism.currentTile.GetComponent<PathNode>();


        // Out of range during Stay, the bulb is hidden but the device stays in the player's
        // in-range list until Exit.
        if(!STGameManager.Instance().IsOneTileRange(pn, thisPn) )
        {
            if (_ism.isPopupEnabled())
            {
                _ism.EnableAlienDevicePopUp(false);
            }

            return ;
        }

        if (!psm.inRangeInteractables.Contains(_ism.gameObject))
        {
            psm.inRangeInteractables.Add(_ism.gameObject);
            PlayerManager.Instance().playerInteractibleInRange(psm);
        }

        UpdateDevicePopup(psm);

    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }

        GameObject p = other.gameObject;
        PlayerStateMachine psm = p.GetComponent<PlayerStateMachine>();

        if (psm.inRangeInteractables.Contains(_ism.gameObject))
        {
            psm.inRangeInteractables.Remove(_ism.gameObject);
        }

        // The bulb is hidden whenever any player leaves, even an inactive one.
        _ism.EnableAlienDevicePopUp(false);
    }


    private void UpdateDevicePopup(PlayerStateMachine psm)
    {
        // While CanShowBulb is false, the bulb is forced off.
        if (!AMManager.Instance().CanShowBulb())
        {
            if (_ism.getPopupActionObject().activeInHierarchy)
            {
                _ism.EnableAlienDevicePopUp(false);
            }

            return;
        }


        if (psm.bIsActive)
        {
            // active player can be one only among in PlayerManager, so checked for bIsActive of individual player itself.
            if (_ism.isEngineeringDone && _ism.isScienceDone)
            {
                _ism.EnableAlienDevicePopUp(false);
            }
            else if( _ism.IsCurrentState<AlienDeviceStateIdle>() )
            {
                _ism.EnableAlienDevicePopUp(true);
            }
        }
    }
}
