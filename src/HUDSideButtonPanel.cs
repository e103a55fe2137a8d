/*
 * Drives the HUD side buttons (settings, officer, build, abort, ship store), which Start finds by
 * child name. EnableButtons deactivates all five and records which ones to reveal, in argument
 * order. StartPlayingAnimation then activates the first two and turns on their Animators. Each
 * OnButtonAnimationCompleted call reveals the next recorded button. One second after the list runs
 * out, allButtonOpeningAnimationPlayed becomes true again. Separately, show/hide and interactivity
 * are switched without deactivating objects, by setting image and text colours to opaque white or
 * fully transparent and toggling Button.interactable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class HUDSideButtonPanel : MonoBehaviour
{
    [HideInInspector]
    public GameObject settingButtonObject;
    [HideInInspector]
    public GameObject officerButtonObject;
    [HideInInspector]
    public GameObject buildButtonObject;
    [HideInInspector]
    public GameObject abortButtonObject;
    [HideInInspector]
    public GameObject shipStoreButtonObject;

    /// <summary>
    /// Ordered, duplicate-free list of buttons to reveal, filled by EnableButtons.
    /// </summary>
    private List<GameObject> activeButtonList;
    /// <summary>
    /// Index of the last button started; EnableButtons resets it to -1 so the next increment points
    /// at index 0.
    /// </summary>
    private int buttonCounterForAnimation;
    /// <summary>
    /// False while a reveal sequence is running, and true once it has settled.
    /// </summary>
    public bool allButtonOpeningAnimationPlayed;

    void Start()
    {
        activeButtonList = new List<GameObject>();
        // The settings child is looked up with a trailing space in its name, so the scene object
        // must be named exactly that way.
        settingButtonObject = transform.Find("Settings Button ").gameObject;
        officerButtonObject = transform.Find("Officer Button").gameObject;
        buildButtonObject = transform.Find("Build Button").gameObject;
        abortButtonObject = transform.Find("Abort Button").gameObject;
        shipStoreButtonObject = transform.Find("Ship Button").gameObject;
        allButtonOpeningAnimationPlayed = true;
    }

    /// <summary>
    /// Only deactivates buttons and builds the list; nothing becomes visible until
    /// StartPlayingAnimation runs.
    /// </summary>
    public void EnableButtons(params GameObject[] buttonArray)
    {
        DisableAllButtons();
        buttonCounterForAnimation = -1;

        if (activeButtonList != null)
        {
            activeButtonList.Clear();
        }
        else
        {
            activeButtonList = new List<GameObject>();
        }

        for (int i = 0; i < buttonArray.Length; i++)
        {
            // Arguments that are none of the five known buttons are skipped, and repeats are
            // dropped, so (build, settings, build) yields [build, settings].
            if (buttonArray[i].Equals(settingButtonObject) && !activeButtonList.Contains(settingButtonObject))
            {
                activeButtonList.Add(settingButtonObject);
            }

            if (buttonArray[i].Equals(officerButtonObject) && !activeButtonList.Contains(officerButtonObject))
            {
                activeButtonList.Add(officerButtonObject);
            }

            if (buttonArray[i].Equals(buildButtonObject) && !activeButtonList.Contains(buildButtonObject))
            {
                activeButtonList.Add(buildButtonObject);
            }

            if (buttonArray[i].Equals(abortButtonObject) && !activeButtonList.Contains(abortButtonObject))
            {
                activeButtonList.Add(abortButtonObject);
            }

            if (buttonArray[i].Equals(shipStoreButtonObject) && !activeButtonList.Contains(shipStoreButtonObject))
            {
                activeButtonList.Add(shipStoreButtonObject);
            }
        }
    }

    public void EnableOrDisableSideButtonPanel(bool shouldEnable)
    {
        if (shouldEnable)
        {
            // Visibility here is colour-only; the settings and abort buttons keep their colours
            // either way.
            ShowButton();
        }
        else
        {
            HideButton();
        }
        settingButtonObject.GetComponent<Button>().interactable = shouldEnable;
        officerButtonObject.GetComponent<Button>().interactable = shouldEnable;
        buildButtonObject.GetComponent<Button>().interactable = shouldEnable;
        // The abort button's interactivity is not changed here; SetSideButtonsInteractivity covers
        // it.
        shipStoreButtonObject.GetComponent<Button>().interactable = shouldEnable;
    }

    public void EnableOnlySettingButton()
    {
        HideButton();
        EnableOrDisableSideButtonPanel(false);

        // Must come after the panel call, which has just made the settings button non-interactable
        // along with the others.
        settingButtonObject.GetComponent<Button>().interactable = true;
    }

    void HideButton()
    {
        // Zero alpha hides the officer, build and ship store graphics while the objects stay
        // active, so ShowButton can restore them by colour alone.
        officerButtonObject.GetComponent<Image>().color = new Color(0, 0, 0, 0);
        officerButtonObject.transform.Find("Frame").GetComponent<Image>().color = new Color(0, 0, 0, 0);
        buildButtonObject.GetComponent<Image>().color = new Color(0, 0, 0, 0);
        buildButtonObject.transform.Find("Frame").GetComponent<Image>().color = new Color(0, 0, 0, 0);
        buildButtonObject.transform.Find("CounterBg").GetComponent<Image>().color = new Color(0, 0, 0, 0);
        buildButtonObject.transform.Find("CounterBg/ShipViewCounter").GetComponent<Text>().color = new Color(0, 0, 0, 0);
        shipStoreButtonObject.GetComponent<Image>().color = new Color(0, 0, 0, 0);
        shipStoreButtonObject.transform.Find("Frame").GetComponent<Image>().color = new Color(0, 0, 0, 0);
    }

    void ShowButton()
    {
        officerButtonObject.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        officerButtonObject.transform.Find("Frame").GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        buildButtonObject.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        buildButtonObject.transform.Find("Frame").GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        buildButtonObject.transform.Find("CounterBg").GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        buildButtonObject.transform.Find("CounterBg/ShipViewCounter").GetComponent<Text>().color = new Color(1f, 1f, 1f, 1f);
        shipStoreButtonObject.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        shipStoreButtonObject.transform.Find("Frame").GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
    }

    public void StartPlayingAnimation()
    {
        // With four recorded buttons, indices 0 and 1 start here, leaving the counter at 1; the
        // next two completions start 2 and 3, and the one after that reaches 4 and starts the
        // one-second wait.
        allButtonOpeningAnimationPlayed = false;
        if (activeButtonList.Count > 0)
        {
            activeButtonList[0].SetActive(true);
            activeButtonList[0].GetComponent<Animator>().enabled = true;
            buttonCounterForAnimation++;
        }
        if (activeButtonList.Count > 1)
        {
            buttonCounterForAnimation++;
            activeButtonList[1].SetActive(true);
            activeButtonList[1].GetComponent<Animator>().enabled = true;
        }
    }

    /// <summary>
    /// Expected to be called once per finished button animation; every completion past the end of
    /// the list starts another wait coroutine.
    /// </summary>
    public void OnButtonAnimationCompleted()
    {
        buttonCounterForAnimation++;
        if (activeButtonList != null)
        {
            if (buttonCounterForAnimation < activeButtonList.Count)
            {
                allButtonOpeningAnimationPlayed = false;
                activeButtonList[buttonCounterForAnimation].SetActive(true);
                activeButtonList[buttonCounterForAnimation].GetComponent<Animator>().enabled = true;
            }
            else
            {
                StartCoroutine(WaitAndSetButtonAnimationCompleteStats());
            }
        }
    }

    IEnumerator WaitAndSetButtonAnimationCompleteStats()
    {
        // Holds the flag false for one more second after the last button has been started.
        yield return new WaitForSeconds(1);
        allButtonOpeningAnimationPlayed = true;
    }
    public void DisableAllButtons()
    {
        // Animators are switched off before deactivation so a later reveal re-enables them and
        // replays from a fresh state.
        settingButtonObject.GetComponent<Animator>().enabled = false;
        officerButtonObject.GetComponent<Animator>().enabled = false;
        buildButtonObject.GetComponent<Animator>().enabled = false;
        abortButtonObject.GetComponent<Animator>().enabled = false;
        shipStoreButtonObject.GetComponent<Animator>().enabled = false;
        settingButtonObject.SetActive(false);
        officerButtonObject.SetActive(false);
        buildButtonObject.SetActive(false);
        abortButtonObject.SetActive(false);
        shipStoreButtonObject.SetActive(false);
    }

    public void SetSideButtonsInteractivity(bool active)
    {
        // Covers only the settings and abort buttons.
        settingButtonObject.GetComponent<Button>().interactable = active;
        abortButtonObject.GetComponent<Button>().interactable = active;
    }
}
