/*
 * Turns a left mouse press and release into a swipe and, for a mostly rightward swipe, closes the
 * open store panel. Swipe has to be called once per frame, because it relies on the per-frame
 * button down and up checks; the press position stored on one frame is read back when the button
 * is released on a later frame. CheckIfStoreIsOpen then filters by scene, by store visibility, by
 * tutorial progress and by the store animation state before hiding the store.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class ScreenGesture : MonoBehaviour
{
    /// <summary>
    /// Kept between calls so that the release frame can measure the drag against the position
    /// recorded on the press frame.
    /// </summary>
    private Vector2 firstPressPos;
    private Vector2 secondPressPos;
    private Vector2 currentSwipe;
    public void Swipe()
    {
        //This check Mouse 0 button down condition  
           if (Input.GetMouseButtonDown(0))

        {

            //get the first touch position  
            firstPressPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

        }

        //This check if the user releases the mouse button  
        if (Input.GetMouseButtonUp(0))
        {
            //get the second touch position  
            secondPressPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

            //From the variable get the current swipe  
            currentSwipe = new Vector2(secondPressPos.x - firstPressPos.x, secondPressPos.y - firstPressPos.y);

            // After normalizing, the test below depends only on direction, not on distance. A drag
            // from (100,100) to (300,200) gives (200,100), which normalizes to about (0.89,0.45)
            // and passes. A press with no movement normalizes to (0,0) and fails.
            currentSwipe.Normalize();

            //only in case of print and fleet setup scene close store if it is open
            if (currentSwipe.x > 0.5f && currentSwipe.y > -1f && currentSwipe.y < 1f)
            {
                // Because y always lies within [-1,1] after normalizing, the gate is effectively x
                // > 0.5, which means any rightward drag within about 60 degrees of horizontal.
                CheckIfStoreIsOpen();
            }
        }


    }
  private  void CheckIfStoreIsOpen()
    {

        // The store is only closed by a swipe in the PRINT and FleetSetup scenes; in every other
        // scene the gesture does nothing.
        if (SceneManager.GetActiveScene().buildIndex == (int)ScenesManager.SCENES.PRINT || SceneManager.GetActiveScene().buildIndex == (int)ScenesManager.SCENES.FleetSetup)
        {

            if (STGameManager.Instance().Utility_IsUIObject(Hud.Instance().gameObject, "StorePanel", "UI"))
            {
                // While the ship view, fleet setup or system tutorial is unfinished and the player
                // is in that mode, the swipe is ignored, so it cannot close the store partway
                // through a tutorial.
                if ((!MainDriver.Instance().IsShipViewTutorialCompleted() && MainDriver.Instance().IsInShipView()) || (!MainDriver.Instance().IsFleetSetupTutorialCompleted() && MainDriver.Instance().IsInFleetSetUp()) ||( !MainDriver.Instance().IsSystemTutorialCompleted() && MainDriver.Instance().IsInSystem()) )
                {
                    return;
                }

                else if (Hud.Instance().storepanelAnim.GetInteger("storeAnimState") == (int)Hud.STORE_ANIM_STATE.ENABLED)
                {
                    // The store is only disabled when its animator reports the ENABLED state, so a
                    // swipe made while the store is closed or still animating leaves it alone.
                    Hud.Instance().DisableStore();

                    if (MainDriver.Instance().IsInFleetSetUp())
                    {
                        // In fleet setup, the fleet station is reset as well whenever the store
                        // closes.
                        SpaceStation.Instance().ResetFleetStation();
                    }

                }
            }

        }


    }
}
