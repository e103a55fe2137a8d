/*
 * Fills a probe purchase pop-up with localized text, hides the third panel and wires closing to
 * both the close button and the ExitTheGame action list. The caller gets the countdown text back
 * so it can drive the timer. Later calls set the dilithium prices and probe counts for the first
 * two panels, or dim both panels when probes are full. Closing removes the exit action, plays a
 * sound and destroys the pop-up.
 */
using UnityEngine;
using UnityEngine.UI;
public class ProbePurchaseScript : MonoBehaviour {
    public Text titleText;
    public Text panel1DescriptionText;
    public Text panel2DescriptionText;
    public Text panel3DescriptionText;
    public Text panel1ProbeQuantityText;
    public Text panel2ProbeQuantityText;
    public Text panel3ProbeQuantityText;
    public Text panel1PurchaseAmountText;
    public Text panel2PurchaeAmountText;
    public Text panel3PurchaseAmountText;
    public Image panel1ProbeSprite;
    public Image panel2ProbeSprite;
    public Image panel3ProbeSprite;
    public Image panel1CostSprite;
    public Image panel2CostSprite;
    public Image panel3CostSprite;
    public Button panel1PurchaseButton;
    public Button panel2PurchaseButton;
    public Button panel3PurchaseButton;
    public RectTransform[] probePanels;
    public Text finishText;
    public Text countDownTimerText;
    public Text timerText;
    public Button closeButton;

    public Text UpdateUIPanelData()
    {
        // Registers the close action with ExitTheGame so that path can also close this pop-up;
        // ProbeCloseButtonAction removes it again, so each opening pairs with one close.
        ExitTheGame.Instance().AddActionToList(ProbeCloseButtonAction);
        titleText.text = LocalizationManager.Instance.GetText("GET_PROBE_HEADER");
        panel1DescriptionText.text = LocalizationManager.Instance.GetText("GET_SINGLE_PROBE");
        panel2DescriptionText.text = LocalizationManager.Instance.GetText("GET_ALL_PROBES");
        string splText = LocalizationManager.Instance.GetText("GET_UNLIMITED_PROBES");
        string splTextPartTwo = LocalizationManager.Instance.GetText("UNLIMITED_PROBE_DURATION");

        // Hud.Instance() can return null here; then splText keeps only the localized base text
        // without the duration.
        if (Hud.Instance() != null)
        {
            splText += Hud.Instance().probeIAPTotalTime + " " + splTextPartTwo;
        }

        closeButton.onClick.AddListener(delegate { ProbeCloseButtonAction(); });

        PopUp.Instance().negativeActionButton = closeButton;

        // Only panels 1 and 2 stay visible, and the rest of this class only fills or dims those
        // two.
        probePanels[2].gameObject.SetActive(false);

        return countDownTimerText;
    }

    private void ProbeCloseButtonAction()
    {
        // Removes the same delegate registered in UpdateUIPanelData before the object is
        // destroyed.
        ExitTheGame.Instance().RemoveActionFromList(ProbeCloseButtonAction);
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE);
        Destroy(gameObject);
    }

    /// <summary>
    /// Dims panels by setting alpha 100 of 255, about 39 percent opacity; the i &lt; 2 test skips
    /// the hidden third panel even when probePanels is longer.
    /// </summary>
    public void UpdateUIIfProbeAreFull()
    {
        if (probePanels != null && probePanels.Length > 0)
        {
            for (var i = 0; i < probePanels.Length; i++)
            {
                if (i < 2)
                {
                    probePanels[i].GetComponent<Image>().color = new Color32(255, 255, 255, 100);
                }
            }
        }
        countDownTimerText.enabled = false;
        timerText.enabled = false;

        // finishText is passed with panel 1 so it is dimmed along with that panel's texts.
        DisableUIForNonactivepanel(panel1ProbeSprite, panel1CostSprite, panel1PurchaseButton, panel1DescriptionText, panel1ProbeQuantityText, panel1PurchaseAmountText, finishText);
        DisableUIForNonactivepanel(panel2ProbeSprite, panel2CostSprite, panel2PurchaseButton, panel2DescriptionText, panel2ProbeQuantityText, panel2PurchaeAmountText);
    }

    /// <summary>
    /// params lets each call pass any number of texts; every image, text and the button are dimmed
    /// to the same alpha.
    /// </summary>
    private void DisableUIForNonactivepanel(Image probeImage, Image dilithiumPurchase, Button buyButton, params Text[] alltext)
    {

        probeImage.color = new Color32(255, 255, 255, 100);
        dilithiumPurchase.color = new Color32(255, 255, 255, 100);
        buyButton.interactable = false;
        // The button's Animator is turned off along with interactability, so a disabled button
        // stops animating.
        buyButton.GetComponent<Animator>().enabled = false;
        for (int i = 0; i < alltext.Length; i++)
        {
            alltext[i].color = new Color32(255, 255, 255, 100);
        }
    }
    public Text UpdateDilithiumValues(int panel1Amount, int panel2Amount, string iapCostForInfinitePack)
    {
        panel1PurchaseAmountText.text = panel1Amount.ToString();
        panel2PurchaeAmountText.text = panel2Amount.ToString();
        // Returns the panel 1 amount text to the caller; iapCostForInfinitePack is not read here.
        return panel1PurchaseAmountText;
    }
    public void UpdateProbeCountValue(int panel1Count, int panel2Count)
    {
        panel1ProbeQuantityText.text = panel1Count.ToString();
        panel2ProbeQuantityText.text = panel2Count.ToString();
    }
}
