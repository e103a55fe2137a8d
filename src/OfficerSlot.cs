/*
 * Holds the state of one officer slot: whether it is occupied, the officer's code and the face
 * shown. Occupy shows the officer's sprite scaled to 1.2, and Vacate restores the default empty
 * sprite at scale 1. Awake finds the child images and Start loads the default sprite. Taps either
 * unassign the officer through the matching stats item or toggle a shared details panel.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Attach this to Officer Slot so a player can change the assigned officer to Away Mission
/// Or the assigned officer which is to be assigned to Away Mission
/// </summary>
public class OfficerSlot : MonoBehaviour
{
    private Sprite defaultOfficerSprite;

    [SerializeField]
    public Image slotGlowImage;

    [SerializeField]
	private Image officerFace;
    /// <summary>
    /// ShowOfficerDetails keeps this true on at most one slot in the HUD's slot list.
    /// </summary>
    private bool isShowingInfo = false;

    private bool isEmpty = true;
    public string occupiedOfficerCode = string.Empty;

    void Start()
    {
        defaultOfficerSprite = ResourceDatabase.Instance().GetSprite("emptyOfficer");
    }

    void Awake()
    {
        officerFace = transform.Find("Image").GetComponent<Image>();
        slotGlowImage = transform.Find("SlotGlowImage").GetComponent<Image>();
        slotGlowImage.enabled = false;
    }
	
	public bool IsEmpty()
	{
		return isEmpty;
	}
	
	/// <summary>
	/// Does not check the current occupant, so callers test IsEmpty first.
	/// </summary>
	public void Occupy(Sprite officerSprite, string code)
	{
		isEmpty = false;
		officerFace.sprite = officerSprite;
        officerFace.transform.localScale = new Vector3(1.2f, 1.2f, 1);
		occupiedOfficerCode = code;
	}

	public void Vacate()
	{
		isEmpty = true;
		officerFace.sprite = defaultOfficerSprite;
        officerFace.transform.localScale = new Vector3(1, 1, 1);
		occupiedOfficerCode = string.Empty;
	}

    /// <summary>
    /// Delegates to the matching stats item's UnAssignButtonAction. In ship view, the officer
    /// matching selectedOfficerCode is skipped, so a tap leaves that officer in place.
    /// </summary>
    public void UnAssignOfficer()
    {
        if (MainDriver.Instance().IsInShipView())
        {
            if (!isEmpty)
            {
                for (int j = 0; j < RoomStore.Instance.officerStatsList.Count; j++)
                {
                    if (occupiedOfficerCode != string.Empty && RoomStore.Instance.officerStatsList[j].currentOfficerData.code == occupiedOfficerCode && occupiedOfficerCode != SV_OfficerStorymanager.Instance().selectedOfficerCode)
                    {
                        RoomStore.Instance.officerStatsList[j].UnAssignButtonAction();
                        break;
                    }
                }
            }
        }
        else
        {
            if (!isEmpty)
            {
                for (int j = 0; j < RoomStore.Instance.officerStatsList.Count; j++)
                {
                    if (occupiedOfficerCode != string.Empty && RoomStore.Instance.officerStatsList[j].currentOfficerData.code == occupiedOfficerCode)
                    {
                        RoomStore.Instance.officerStatsList[j].UnAssignButtonAction();
                        break;
                    }
                }
            }
        }
    }

    public void Glow(bool shouldGlow)
    {
        slotGlowImage.enabled = shouldGlow;
    }

    /// <summary>
    /// Toggles this slot's flag and clears it on every other slot. The details panel is shown and
    /// filled only while this slot's flag is true. An empty slot only plays the sound.
    /// </summary>
    public void ShowOfficerDetails()
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC, false, false, 1.0f, false);
        if (!string.IsNullOrEmpty(occupiedOfficerCode))
        {
            for (int i = 0; i < Hud.Instance().shipOption.officerSlots.Count; i++)
            {
                if (Hud.Instance().shipOption.officerSlots[i].Equals(this))
                {
                    this.isShowingInfo = !this.isShowingInfo;
                }
                else
                {
                    Hud.Instance().shipOption.officerSlots[i].isShowingInfo = false;
                }
            }

            OfficerDetails officerDetails = Hud.Instance().shipOption.officerDetails;
            officerDetails.gameObject.SetActive(this.isShowingInfo);

            if (officerDetails.gameObject.activeInHierarchy)
            {
                officerDetails.setOfficerStats(occupiedOfficerCode);
            }
        }
    }
}
