/*
 * Shows one resource's amount from Hud in a child text, with the resource chosen by the parent
 * object's name, and tints the text and fill bar in that resource's colour. InitVariables must run
 * before UpdatePanel, because it caches the parent name and the children "Fill" and "Command#".
 */
using UnityEngine;
using UnityEngine.UI;

public class ResourceDetails : MonoBehaviour {

    private string nameOfParent;
    private Image _commandBar;
    private Text CommandCountText;

    void Start () {
	
	}

    public void InitVariables()
    {
        nameOfParent = transform.parent.name;
        _commandBar = gameObject.transform.Find("Fill").GetComponent<Image>();
        CommandCountText = gameObject.transform.Find("Command#").GetComponent<Text>();
    }

	public void UpdatePanel () {

        // A parent name that matches no case leaves the text and bar unchanged.
        switch(nameOfParent)
        {
            case "CommandBtn" :
                // Values are cast to ulong for formatting and shown as "collected/total".
                CommandCountText.text = Utility.convertValuetoMillionOrBillion((ulong)Hud.Instance()._CollectibleCommand) + "/" +  Utility.convertValuetoMillionOrBillion((ulong)Hud.Instance()._commandTotal);
                CommandCountText.color = new Color32(255, 240, 141, 255);
                // The bar gets the same colour with alpha 0, so the fill is fully transparent
                // while the text stays opaque.
                _commandBar.color = new Color32(255, 240, 141, 0);
                break;
            case "ResearchBtn":
                CommandCountText.text = Utility.convertValuetoMillionOrBillion((ulong)Hud.Instance()._CollectibleResearch) + "/" +  Utility.convertValuetoMillionOrBillion((ulong)Hud.Instance()._researchTotal);
                CommandCountText.color = new Color32(150, 206, 255, 255);
                _commandBar.color = new Color32(150, 206, 255, 0);
                break;
            case "PowerBtn":
                CommandCountText.text = Utility.convertValuetoMillionOrBillion((ulong)Hud.Instance()._CollectiblePower) + "/" +  Utility.convertValuetoMillionOrBillion((ulong)Hud.Instance()._powerTotal);
                CommandCountText.color = new Color32(255, 148, 148, 255);
                _commandBar.color = new Color32(255, 148, 148, 0);
                break;
            case "DilithiumBtn":
                // Dilithium shows only the collected amount, with no total.
                CommandCountText.text = Utility.convertValuetoMillionOrBillion((ulong)Hud.Instance()._CollectibleDilithium);
                CommandCountText.color = new Color32(0, 0, 0, 255);
                _commandBar.color = new Color32(0, 0, 0, 0);
                break;
         }
	}
}
