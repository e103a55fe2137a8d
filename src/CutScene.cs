using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a message in the cutscene instruction panel.
/// </summary>
public class CutScene : MonoBehaviour {
    //***      VARIABLE DECLARATION      ***/
    public GameObject instructionPanel;
    public Text       instruction;
    public Button     continueButton;

    /**
     * Changes the instruction text in the additional panel area we have
     *
     * (string) msg parameter will be displayed to the user
     * (bool) withNextButton parameter will determine if there will be a continue button in the message panel
     */
    public void ShowInstruction(string msg, bool withNextButton = true) {
        instructionPanel.SetActive(true);
        instruction.text = msg;
        // The continue button is hidden when withNextButton is false, so the panel then needs
        // another way to close.
        continueButton.gameObject.SetActive(withNextButton);
    }
}
