/*
 * Shows a ship's info on the HUD once a press has been held long enough. The base class holds the
 * timer settings, counter and ship data. The lobby variant starts a per-frame coroutine on pointer
 * down and stops it on pointer up. The battle variant's coroutine also ends once the primary mouse
 * button is no longer held.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

public class PVPShip : MonoBehaviour
{
    public float maxTapAndHoldTimer = 2f;
    public bool startCheckingForHoldTimer = false;
    public float shipTapAndHoldCounter = 0f;
    public FBShipInfo shipInfo;

    public void ShowShipInfo ()
    {
        Hud.Instance().ShowPVPShipInfo(shipInfo);
    }
}

public class PVPShipInLobby : PVPShip, IPointerDownHandler, IPointerUpHandler
{  

    public void OnPointerDown(PointerEventData eventData)
    {
        startCheckingForHoldTimer = true;
        // Each press starts a fresh coroutine; release stops all of them.
        StartCoroutine(CheckForHoldTimer());
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        startCheckingForHoldTimer = false;
        // The counter is not reset here, so partial holds add up across presses.
        StopAllCoroutines();
    }

    private IEnumerator CheckForHoldTimer()
    {
        while (startCheckingForHoldTimer)
        {
            // The counter runs five times faster than real time, so with the default limit of 2
            // the info appears after about 0.4 seconds.
            shipTapAndHoldCounter += Time.deltaTime * 5;

            if (shipTapAndHoldCounter > maxTapAndHoldTimer)
            {
                // Resetting lets the next hold start from zero, and clearing the flag ends the
                // loop after this frame.
                shipTapAndHoldCounter = 0f;
                startCheckingForHoldTimer = false;
                ShowShipInfo();
            }
            yield return null;
        }
    }
}

public class PVPShipInBattle : PVPShip
{
    private void OnMouseDown()
    {      
    }

    private IEnumerator CheckForHoldTimer()
    {
        while (startCheckingForHoldTimer && Input.GetMouseButton(0))
        {
            shipTapAndHoldCounter += Time.deltaTime * 5;

            if (shipTapAndHoldCounter > maxTapAndHoldTimer)
            {
                shipTapAndHoldCounter = 0f;
                startCheckingForHoldTimer = false;
                ShowShipInfo();
            }
            yield return null;
        }
    }
}
