using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using System.Collections;

public class ShopController : MonoBehaviour
{

    private enum RESOURCE_TYPE
    {
        COMMAND,
        RESEARCH,
        POWER,
        DILITHIUM
    }


    private const int SOFT_CURRENCY_COUNT = 3;


    //Prefabs
    public GameObject officerItem;
    public GameObject dilithiumItem;
    public GameObject researchItem;
    public GameObject powerItem;
    public GameObject commandItem;
    public GameObject comboPackItem;
    public GameObject multiplierPackItem;
    public GameObject freeOfficerItem;
    public GameObject dilithiumTab;
    public GameObject officerTab;
    public GameObject commandTab;
    public GameObject reserachTab;
    public GameObject powerTab;
    public GameObject offertab;
    public Transform officerContent;
    public Transform dilithiumcontent;
    public Transform researchContent;
    public Transform powerContent;
    public Transform commandContent;
    public Transform offerContent;
    public Sprite commandSprite;
    public Sprite dilithiumSprite;
    public Sprite researchSprite;
    public Sprite powerSprite;
    private Hud hudInstance;

    //Header texts
    public Text resourcesHeader;
    public Text OfficerHeader;

    //Pack text
    public Text officerPackText;
    public Text dilithiumPackText;
    public Text commandPackText;
    public Text researchPackText;
    public Text powerPackText;
    public Text headerText;

    public List<PackData> allOfficerPack = new List<PackData>();

    //Shop item list
    private List<StructShopDetail> _shopList;
    public List<ComboPackDataClass> _comboPackList;
    private List<MultiplierPackDataClass> _multiplierPackList;

    //contents
    private List<StructShopDetail> officerPackList;
    private List<StructShopDetail> commandPackList;
    private List<StructShopDetail> researchPackList;
    private List<StructShopDetail> powerPackList;
    private List<StructShopDetail> dilithiumPackList;

    private List<ShopItem> commandItems;
    private List<ShopItem> researchItems;
    private List<ShopItem> powerItems;
    private List<ShopItem> freeOfficerItemList;
    private List<ShopItem> officerItemsList;



    public List<StructShopDetail> dilithiumAndOfficerPackList;
    public Image headerImage;
    public Image panelImage;
    public static string[] shopDataString;

    public string[] officerPackCodes;

    public string[] freeOfficerDetailsString;

    private int commonOfficerCount;
    private int mediumOfficerCount;
    private int rareOfficerCount;
    private int superrareOfficerCount;
    private float dollarDilithiumRatio;
    private float bonusDilithiumPercent;

    private Button closeShopButton;

    public Button transparentClosebutton;

    [HideInInspector]
    public bool shopInitialized = false;

    private int tabIndex;

    private GameObject[] multiplierPackGoList;

    public Animator anim;

    private void Awake()
    {
        if (TutorialSessionSavedData.Instance().GetTutorialData(TutorialSaveData.TutorialDefinitionTypes.FIRSTTIMESHOPVISIT.ToString()) == null)
        {
            Hud.Instance().isShopVisitFirstTime = false;
        }
        else
        {
            Hud.Instance().isShopVisitFirstTime = (bool)TutorialSessionSavedData.Instance().GetTutorialData(TutorialSaveData.TutorialDefinitionTypes.FIRSTTIMESHOPVISIT.ToString());
		}
        if (Hud.Instance().isShopVisitFirstTime)
        {
            StartCoroutine(IntroductionTextAndVO());
        }

    }



    public void Init()
    {
        if (shopInitialized)
        {
            return;
        }
        shopInitialized = true;

        _shopList = GameInfoController.Instance().GetShopStructDetailList();
        _comboPackList = GameInfoController.Instance().GetComboPackDataList();
        _multiplierPackList = GameInfoController.Instance().GetMultiplierPackDataList();

        officerPackList = _shopList.FindAll(obj => obj.type == SHOP_TYPE.OFFICERS);
        commandPackList = _shopList.FindAll(obj => obj.type != SHOP_TYPE.BUX && obj.resourceType == ShipView.RESOURCE.COMMAND);
        powerPackList = _shopList.FindAll(obj => obj.type != SHOP_TYPE.BUX && obj.resourceType == ShipView.RESOURCE.POWER);
        researchPackList = _shopList.FindAll(obj => obj.type != SHOP_TYPE.BUX && obj.resourceType == ShipView.RESOURCE.RESEARCH);
        dilithiumPackList = _shopList.FindAll(obj => obj.type != SHOP_TYPE.BUX && obj.resourceType == ShipView.RESOURCE.DILITHIUM);
        dilithiumAndOfficerPackList = _shopList.FindAll(obj => obj.type != SHOP_TYPE.BUX && obj.resourceType == ShipView.RESOURCE.OFFICER_AND_DILITHIUM);

        closeShopButton = base.transform.Find("Parent/Panel/TitleTab/CloseButton").GetComponent<Button>();


        shopDataString = Hud.Instance().shopDatafullString.Split((char)'@');
        dollarDilithiumRatio = Hud.Instance().dollarDilithiumRation;
        bonusDilithiumPercent = Hud.Instance().bonusDilithiumPercent;


        officerPackCodes = Hud.Instance().officerPackCodes.Split((char)'&');

        CreateDilithiumItem();
        CreateSoftCurrencyItems();

        //New feature added for dilithium+officer pack
        CreateDilithiumAndOfficerItem();

        CreatecomboPack();
        CreateMultiplierPack();
        CreateOfferWallItem();
        CreateOfficerItem();
        OnStoreToggleClick("offerzone");

        for (int i = 0; i < shopDataString.Length; i++)
        {
            string detailString = shopDataString[i];
            OfficerPackBuild officerPackHelp = new OfficerPackBuild();
            allOfficerPack.Add(officerPackHelp.GetNewPackData(detailString));
        }

       



    }

    IEnumerator EnableCloseButton()
    {
        yield return new WaitForSeconds(3f);

        closeShopButton.interactable = true;

    }



    IEnumerator IntroductionTextAndVO()
    {

        yield return new WaitForSeconds(1f);

		GameObject tutorialpanel = Instantiate(ResourceDatabase.Instance().GetPrefab("TutorialStepTwo"));
        tutorialpanel.transform.SetParent(Hud.Instance().gameObject.transform, false);
        Text introductionText = tutorialpanel.transform.Find("PopUpBG/Speech/Title").GetComponent<Text>();


        SoundManager.Instance().playSound(SoundManager.SOUND_ID.VO_STORE_STARFLEET_GUARANTEES, false, false, 1.0f, false);

        if (introductionText != null)
        {
            introductionText.text = LocalizationManager.Instance.GetText("SHOP_VO");
        }
        LocalizationManager.Instance.AddText(introductionText, "SHOP_VO");
        Destroy(tutorialpanel, 6.0f);
        TutorialSessionSavedData.Instance().SaveTutorialData(TutorialSaveData.TutorialDefinitionTypes.FIRSTTIMESHOPVISIT.ToString(), false);
        Button nextButton = tutorialpanel.transform.Find("PopUpBG/Speech/Continue").GetComponent<Button>();
        nextButton.onClick.RemoveAllListeners();
        nextButton.onClick.AddListener(() =>
        {
            Destroy(tutorialpanel);

        });



    }

    // Add onClick Actions for buttons in Store panel
    public void OnStoreToggleClick(string str)
    {


        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC, false, false, 1.0f, false);
        officerContent.gameObject.SetActive(false);
        dilithiumcontent.gameObject.SetActive(false);
        commandContent.gameObject.SetActive(false);
        powerContent.gameObject.SetActive(false);
        researchContent.gameObject.SetActive(false);
        offerContent.gameObject.SetActive(false);

        PopUpButton(str);


        switch (str)
        {
            case "officers":

                if (tabIndex != 1)
                {
                    TweenAnimationManager.Instance().ButtonFeedback(officerTab.transform, Vector3.one, Vector3.one * 0.8f);
                }
                tabIndex = 1;

                officerContent.parent.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                officerContent.gameObject.SetActive(true);

                headerImage.color = Const.OFFICER_COLOR_CODE;
                panelImage.color = Const.OFFICER_COLOR_CODE;
                headerText.text = LocalizationManager.Instance.GetText("UI_OFFICER_PACK");
                LocalizationManager.Instance.AddText(headerText, "UI_OFFICER_PACK");

                break;
            case "command":
                if (tabIndex != 2)
                {
                    TweenAnimationManager.Instance().ButtonFeedback(commandTab.transform, Vector3.one, Vector3.one * 0.8f);
                }
                tabIndex = 2;
                commandContent.parent.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                commandContent.gameObject.SetActive(true);

                headerImage.color = Const.COMMAND_COLOR_CODE;
                panelImage.color = Const.COMMAND_COLOR_CODE;
                headerText.text = LocalizationManager.Instance.GetText("UI_COMMAND_PACK");
                LocalizationManager.Instance.AddText(headerText, "UI_COMMAND_PACK");

                break;
            case "dilithium":
                if (tabIndex != 0)
                {
                    TweenAnimationManager.Instance().ButtonFeedback(dilithiumTab.transform, Vector3.one, Vector3.one * 0.8f);
                }
                tabIndex = 0;

                dilithiumcontent.parent.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                dilithiumcontent.gameObject.SetActive(true);

                headerImage.color = Const.DILITHIUM_COLOR_CODE;
                panelImage.color = Const.DILITHIUM_COLOR_CODE;
                headerText.text = LocalizationManager.Instance.GetText("UI_DILITHIUM_PACK");
                LocalizationManager.Instance.AddText(headerText, "UI_DILITHIUM_PACK");

                break;
            case "power":
                if (tabIndex != 4)
                {
                    TweenAnimationManager.Instance().ButtonFeedback(powerTab.transform, Vector3.one, Vector3.one * 0.8f);
                }
                tabIndex = 4;

                powerContent.parent.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                powerContent.gameObject.SetActive(true);

                headerImage.color = Const.POWER_COLOR_CODE;
                panelImage.color = Const.POWER_COLOR_CODE;
                headerText.text = LocalizationManager.Instance.GetText("UI_POWER_PACK");
                LocalizationManager.Instance.AddText(headerText, "UI_POWER_PACK");

                break;
            case "research":
                if (tabIndex != 3)
                {
                    TweenAnimationManager.Instance().ButtonFeedback(reserachTab.transform, Vector3.one, Vector3.one * 0.8f);
                }
                tabIndex = 3;

                researchContent.parent.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                researchContent.gameObject.SetActive(true);

                headerImage.color = Const.RESEARCH_COLOR_CODE;
                panelImage.color = Const.RESEARCH_COLOR_CODE;
                headerText.text = LocalizationManager.Instance.GetText("UI_RESEARCH_PACK");
                LocalizationManager.Instance.AddText(headerText, "UI_RESEARCH_PACK");

                break;
            case "offerzone":
                if (tabIndex != 5)
                {
                    TweenAnimationManager.Instance().ButtonFeedback(offertab.transform, Vector3.one, Vector3.one * 0.8f);
                }
                tabIndex = 5;

                offerContent.parent.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                offerContent.gameObject.SetActive(true);

                headerImage.color = Const.SPECIALOFFER_COLOR_CODE;
                panelImage.color = Const.SPECIALOFFER_COLOR_CODE;
                headerText.text = LocalizationManager.Instance.GetText("UI_OFFER_PACK");
                LocalizationManager.Instance.AddText(headerText, "UI_OFFER_PACK");

                break;

        }
    }

    private void PopUpButton(string type)
    {
        ResetButton();
        int xPos = -50;

        switch (type)
        {
            case "officers":
                officerTab.GetComponent<RectTransform>().anchoredPosition = new Vector2(xPos, officerTab.GetComponent<RectTransform>().anchoredPosition.y);
                break;
            case "command":
                commandTab.GetComponent<RectTransform>().anchoredPosition = new Vector2(xPos, commandTab.GetComponent<RectTransform>().anchoredPosition.y);
                break;
            case "dilithium":
                dilithiumTab.GetComponent<RectTransform>().anchoredPosition = new Vector2(xPos, dilithiumTab.GetComponent<RectTransform>().anchoredPosition.y);
                break;
            case "power":
                powerTab.GetComponent<RectTransform>().anchoredPosition = new Vector2(xPos, powerTab.GetComponent<RectTransform>().anchoredPosition.y);
                break;
            case "research":
                reserachTab.GetComponent<RectTransform>().anchoredPosition = new Vector2(xPos, reserachTab.GetComponent<RectTransform>().anchoredPosition.y);
                break;
            case "offerzone":
                offertab.GetComponent<RectTransform>().anchoredPosition = new Vector2(xPos, offertab.GetComponent<RectTransform>().anchoredPosition.y);
                break;
        }
    }

    private void ResetButton()
    {
        commandTab.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, commandTab.GetComponent<RectTransform>().anchoredPosition.y);
        officerTab.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, officerTab.GetComponent<RectTransform>().anchoredPosition.y);
        dilithiumTab.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, dilithiumTab.GetComponent<RectTransform>().anchoredPosition.y);
        reserachTab.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, reserachTab.GetComponent<RectTransform>().anchoredPosition.y);
        powerTab.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, powerTab.GetComponent<RectTransform>().anchoredPosition.y);
        offertab.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, offertab.GetComponent<RectTransform>().anchoredPosition.y);

    }

    /// <summary>
    /// Creates the resource item.
    /// </summary>
    /// <param name="resourceType">Resource type.</param>
    private void CreateResourceItem(RESOURCE_TYPE resourceType)
    {
        List<StructShopDetail> list = null;
        GameObject item = null;
        string specialChildIndexGoName = string.Empty;
        switch (resourceType)
        {
            case RESOURCE_TYPE.COMMAND:

                specialChildIndexGoName = "_command";
                item = commandItem;
                list = commandPackList;
                if (commandItems == null)
                {
                    commandItems = new List<ShopItem>();
                }
                break;

            case RESOURCE_TYPE.RESEARCH:
                specialChildIndexGoName = "_research";
                item = researchItem;
                list = researchPackList;
                if (researchItems == null)
                {
                    researchItems = new List<ShopItem>();
                }
                break;
            case RESOURCE_TYPE.POWER:
                specialChildIndexGoName = "_power";
                item = powerItem;
                list = powerPackList;
                if (powerItems == null)
                {
                    powerItems = new List<ShopItem>();
                }
                break;
        }
        list.Sort((x, y) => x.childOrder.CompareTo(y.childOrder));
        for (int i = 0; i < list.Count; i++)
        {
            StructShopDetail details = list[i];
            GameObject goItem = null;
            goItem = Instantiate(item);
            goItem.gameObject.SetActive(true);
            // Hard currency sprite is the sprite for resources
            Sprite itemSprite = ResourceDatabase.Instance().GetSprite("mainshop_" + details.code);
            goItem.GetComponent<ShopItem>().SetData(details, itemSprite);
            ShopItem shopItem = goItem.GetComponent<ShopItem>();
            shopItem.packValueText.text = details.resourceValue.ToString();
            shopItem.packValue = details.resourceValue;
            switch (resourceType)
            {
                case RESOURCE_TYPE.COMMAND:
                    commandItems.Add(shopItem);
                    break;

                case RESOURCE_TYPE.RESEARCH:
                    researchItems.Add(shopItem);
                    break;
                case RESOURCE_TYPE.POWER:
                    powerItems.Add(shopItem);
                    break;
            }
            if (shopItem.shopItemDetail.isDiscount == (int)BUTTON_DATA.OFFER_ENABLE)
            {
                GameObject offerGoItem = Instantiate(goItem);
                offerGoItem.transform.SetParent(offerContent, false);
                offerGoItem.transform.SetSiblingIndex(details.childOrder);
                offerGoItem.name = i + specialChildIndexGoName;
                offerGoItem.GetComponent<ShopItem>().resourceValue.text = LocalizationManager.Instance.GetText("FILL_UP") + " " + details.beforeDiscount + "%";
                offerGoItem.GetComponent<ShopItem>().SetData(details, itemSprite);
            }
            shopItem.resourceValue.text = LocalizationManager.Instance.GetText("FILL_UP") + " " + details.beforeDiscount + "%";
            goItem.transform.SetParent(item.transform.parent, false);
            goItem.transform.SetSiblingIndex(details.childOrder + 2);
        }
        item.SetActive(false);
    }

    /// <summary>
    /// Creates the soft currency items.
    /// </summary>
    private void CreateSoftCurrencyItems()
    {
        for (int i = 0; i < SOFT_CURRENCY_COUNT; i++)
        {
            CreateResourceItem((RESOURCE_TYPE)i);
        }
    }

    // Create Dilithium pack items for dilithium panel
    private void CreateDilithiumItem()
    {


        for (int i = 0; i < dilithiumPackList.Count; i++)
        {

            GameObject goItem = null;

            goItem = Instantiate(dilithiumItem);
            goItem.gameObject.SetActive(true);

            Sprite itemSprite = ResourceDatabase.Instance().GetSprite("mainshop_" + dilithiumPackList[i].code);

            ShopItem shopItem = goItem.GetComponent<ShopItem>();
            string cost = dilithiumPackList[i].packCost;
            float dollarRealCost = float.Parse(cost.TrimStart('$'));
            float dilithiumRealCost = dollarDilithiumRatio * (dollarRealCost + (bonusDilithiumPercent * 0.01f));
            int dilithiumroundedCost = Mathf.CeilToInt(dilithiumRealCost);
            shopItem.packValue = dilithiumroundedCost;
            dilithiumPackList[i].resourceValue = dilithiumroundedCost;
            shopItem.resourceValue.text = dilithiumroundedCost.ToString();
            goItem.GetComponent<ShopItem>().SetData(dilithiumPackList[i], itemSprite);
            if (shopItem.shopItemDetail.isDiscount == (int)BUTTON_DATA.OFFER_ENABLE)
            {


                float discount = 0;
                discount = (dilithiumroundedCost) + (dilithiumroundedCost * dilithiumPackList[i].discountPercentage * 0.01f);

                shopItem.resourceValue.text = ((int)discount).ToString();
                shopItem.discountText.text = dilithiumroundedCost.ToString(); ;
                shopItem.packValue = (int)discount;
                dilithiumPackList[i].resourceValue = (int)discount;
                GameObject goOfferItem = Instantiate(goItem);
                goOfferItem.transform.SetParent(offerContent, false);
                goOfferItem.transform.SetSiblingIndex(dilithiumPackList[i].childOrder);
                goOfferItem.GetComponent<ShopItem>().SetData(dilithiumPackList[i], itemSprite);
            }

            goItem.transform.SetParent(dilithiumItem.transform.parent, false);
            goItem.transform.SetSiblingIndex(dilithiumPackList[i].childOrder + 2);
        }
        dilithiumItem.SetActive(false);
    }

    // Create Dilithium pack items for dilithium panel
    private void CreateDilithiumAndOfficerItem()
    {



        for (int i = 0; i < dilithiumAndOfficerPackList.Count; i++)
        {

            GameObject goItem = null;

            goItem = Instantiate(dilithiumItem);
            goItem.gameObject.SetActive(true);

            Sprite itemSprite = ResourceDatabase.Instance().GetSprite("mainshop_" + dilithiumAndOfficerPackList[i].code);

            goItem.GetComponent<ShopItem>().SetData(dilithiumAndOfficerPackList[i], itemSprite);

            ShopItem shopItem = goItem.GetComponent<ShopItem>();

            int officerCount = Hud.Instance().specialOfferManager.GetOfficerPack(dilithiumAndOfficerPackList[i].hybridOfficerpackCode).Getnumber();

            string hybridDetailText = LocalizationManager.Instance.GetText("PACK_DESC_CADETSPACK");
            LocalizationManager.Instance.AddText(shopItem.hybridDetailsText, "PACK_DESC_CADETSPACK");

            shopItem.hybridDetailsText.text = hybridDetailText;
            
            shopItem.packValueText.transform.parent.gameObject.SetActive(false);

            GameObject goOfferItem = Instantiate(goItem);
            goOfferItem.transform.SetParent(offerContent, false);
            goOfferItem.transform.SetSiblingIndex(dilithiumAndOfficerPackList[i].childOrder);
            goOfferItem.GetComponent<ShopItem>().SetData(dilithiumAndOfficerPackList[i], itemSprite);
            LocalizationManager.Instance.AddText(goOfferItem.GetComponent<ShopItem>().hybridDetailsText, "PACK_DESC_CADETSPACK");

            goItem.transform.SetParent(dilithiumcontent, false);
            goItem.transform.SetSiblingIndex(dilithiumAndOfficerPackList[i].childOrder);
        }
        dilithiumItem.SetActive(false);
    }

    private void CreatecomboPack()
    {
        if (_comboPackList == null || _comboPackList.Count == 0)
        {
            return;
        }

        GameObject goItem = null;
        for (int i = 0; i < _comboPackList.Count; i++)
        {
            goItem = Instantiate(comboPackItem);
            goItem.gameObject.SetActive(true);
            ComboPackItem shopItem = goItem.GetComponent<ComboPackItem>();
            shopItem.UpdateData(_comboPackList[i]);

            goItem.transform.SetParent(offerContent, false);

            goItem.transform.SetSiblingIndex(_comboPackList[i].childOrder);

            #region code for showing 10X officer quantity

            if (_comboPackList[i].officerPackCode != "0")
            {
                for (int j = 0; j < officerPackCodes.Length; j++)
                {
                    if (_comboPackList[i].officerPackCode == officerPackCodes[j])
                    {
                        string[] packDetR_Data = shopDataString[j].Split((char)'&');

                        shopItem.officerQuantityText.text = packDetR_Data[1];
                        shopItem.officerQuantityText.transform.parent.gameObject.SetActive(true);
                        break;
                    }
                }

            }

            #endregion
        }


    }

    private void CreateMultiplierPack()
    {
        if (_multiplierPackList == null || _multiplierPackList.Count == 0)
        {
            return;
        }

        GameObject goItem = null;
        multiplierPackGoList = new GameObject[_multiplierPackList.Count];
        for (int i = 0; i < _multiplierPackList.Count; i++)
        {
            goItem = Instantiate(multiplierPackItem);
            ResourceMultiplierPackItem shopItem = goItem.GetComponent<ResourceMultiplierPackItem>();
            shopItem.UpdateData(_multiplierPackList[i]);

            goItem.transform.SetParent(offerContent, false);

            goItem.transform.SetSiblingIndex(_multiplierPackList[i].childOrder);
            goItem.name = "multiplierpack_" + i;

            goItem.gameObject.SetActive(shopItem.isEnable);
            multiplierPackGoList[i] = goItem;
        }
    }

    private void CreateOfferWallItem()
    {
        GameObject goPrefab = Resources.Load("Prefabs/Shop/OfferWallItem") as GameObject;
        GameObject goItem = Instantiate(goPrefab, offerContent, false);
        goItem.transform.GetComponent<OfferWallItem>().UpdateData();
        goItem.transform.SetAsFirstSibling();
    }


    private void CreateOfficerItem()
    {
        officerPackCodes = Hud.Instance().officerPackCodes.Split((char)'&');



        for (int i = 0; i < officerPackList.Count; i++)
        {
            if (officerPackList[i].showInStore == (int)BUTTON_DATA.OFFER_DISABLE)
                continue;

            commonOfficerCount = 0;
            mediumOfficerCount = 0;
            rareOfficerCount = 0;
            superrareOfficerCount = 0;
            GameObject goItem = null;
            goItem = Instantiate(officerItem);
            goItem.transform.SetParent(officerItem.transform.parent, false);
            goItem.gameObject.SetActive(true);

            Sprite itemSprite = ResourceDatabase.Instance().GetShopSprite("mainshop_" + officerPackList[i].code);

            goItem.GetComponent<ShopItem>().SetData(officerPackList[i], itemSprite);

            ShopItem shopItem = goItem.GetComponent<ShopItem>();

            string offiicerText = shopItem.packValue.ToString() + "X " + LocalizationManager.Instance.GetText("OFFICER_TITLE");

            shopItem.resourceValue.text = offiicerText;
            if (officerItemsList == null)
            {
                officerItemsList = new List<ShopItem>();
            }
            officerItemsList.Add(shopItem);

            if (officerPackList[i].code == officerPackCodes[0])
            {
                shopItem.packName.color = Const.COLOR_CODE_BASIC_PACK;
                SetGuaranteedOfficer(shopDataString[0], shopItem);
            }
            else if (officerPackList[i].code == officerPackCodes[1])
            {
                shopItem.packName.color = Const.COLOR_CODE_MEDIUM_PACK;
                SetGuaranteedOfficer(shopDataString[1], shopItem);
            }
            else if (officerPackList[i].code == officerPackCodes[2])
            {
                shopItem.packName.color = Const.COLOR_CODE_PREMIUM_PACK;
                SetGuaranteedOfficer(shopDataString[2], shopItem);
            }
            else if (officerPackList[i].code == officerPackCodes[3])
            {
                shopItem.packName.color = Const.COLOR_CODE_SPECIAL_PACK;
                SetGuaranteedOfficer(shopDataString[3], shopItem);
            }
            else if (officerPackList[i].code == officerPackCodes[4])
            {
                shopItem.packName.color = Const.COLOR_CODE_SPECIAL_PACK;
                SetGuaranteedOfficer(shopDataString[4], shopItem);
            }
            else
            {
                shopItem.packName.color = Const.COLOR_CODE_BASIC_PACK;
                SetGuaranteedOfficer(shopDataString[0], shopItem);
            }

            if (commonOfficerCount > 0)
            {
                if (commonOfficerCount == 1)
                {
                    shopItem.basicOfficerGO.text = LocalizationManager.Instance.GetText("ONE_GUARANTEED_BASIC_OFFICER");
                    LocalizationManager.Instance.AddText(shopItem.basicOfficerGO, "ONE_GUARANTEED_BASIC_OFFICER");
                }
                else
                {
                    shopItem.basicOfficerGO.text = commonOfficerCount.ToString() + " " + LocalizationManager.Instance.GetText("GUARANTEED_BASIC_OFFICER");
                    LocalizationManager.Instance.AddText(shopItem.basicOfficerGO, "GUARANTEED_BASIC_OFFICER");
                }
                shopItem.basicOfficerGO.color = Const.COLOR_CODE_BASIC_OFFICER;
                shopItem.basicOfficerGO.transform.gameObject.SetActive(true);
            }
            else if (mediumOfficerCount > 0)
            {
                if (mediumOfficerCount == 1)
                {
                    shopItem.mediumOfficerGO.text = LocalizationManager.Instance.GetText("ONE_GUARANTEED_MEDIUM_OFFICER");
                    LocalizationManager.Instance.AddText(shopItem.mediumOfficerGO, "ONE_GUARANTEED_MEDIUM_OFFICER");

                }
                else
                {
                    shopItem.mediumOfficerGO.text = LocalizationManager.Instance.GetText("GUARANTEED_MEDIUM_OFFICER");
                    LocalizationManager.Instance.AddText(shopItem.mediumOfficerGO, "GUARANTEED_MEDIUM_OFFICER");
                }
                shopItem.mediumOfficerGO.color = Const.COLOR_CODE_MEDIUM_OFFICER;
                shopItem.mediumOfficerGO.transform.gameObject.SetActive(true);
            }
            else if (rareOfficerCount > 0)
            {
                if (rareOfficerCount == 1)
                {
                    shopItem.rareOfficerGO.text = LocalizationManager.Instance.GetText("ONE_GUARANTEED_RARE_OFFICER");
                    LocalizationManager.Instance.AddText(shopItem.rareOfficerGO, "ONE_GUARANTEED_RARE_OFFICER");
                }
                else
                {
                    shopItem.rareOfficerGO.text = rareOfficerCount.ToString() + " " + LocalizationManager.Instance.GetText("GUARANTEED_RARE_OFFICER");
                    LocalizationManager.Instance.AddText(shopItem.rareOfficerGO, "GUARANTEED_RARE_OFFICER");
                }
                shopItem.rareOfficerGO.color = Const.COLOR_CODE_RARE_OFFICER;
                shopItem.rareOfficerGO.transform.gameObject.SetActive(true);
            }
            else if (superrareOfficerCount > 0)
            {
                if (superrareOfficerCount == 1)
                {
                    shopItem.superRareOfficerGO.text = LocalizationManager.Instance.GetText("ONE_GUARANTEED_SUPERRARE_OFFICER");
                    LocalizationManager.Instance.AddText(shopItem.superRareOfficerGO, "ONE_GUARANTEED_SUPERRARE_OFFICER");
                }
                else
                {
                    shopItem.superRareOfficerGO.text = superrareOfficerCount.ToString() + " " + LocalizationManager.Instance.GetText("GUARANTEED_SUPERRARE_OFFICER");
                    LocalizationManager.Instance.AddText(shopItem.superRareOfficerGO, "GUARANTEED_SUPERRARE_OFFICER");
                }
                shopItem.superRareOfficerGO.color = Const.COLOR_CODE_SUPERRARE;
                shopItem.superRareOfficerGO.transform.gameObject.SetActive(true);
            }
            else
            {
                if (shopItem.shopItemDetail.isDiscount == (int)BUTTON_DATA.OFFER_ENABLE)
                {
                    GameObject goOfferItem = Instantiate(goItem);
                    goOfferItem.transform.SetParent(offerContent, false);
                    goOfferItem.GetComponent<ShopItem>().SetData(officerPackList[i], itemSprite);
                }
            }



            if (officerPackList[i].code == "o708")
            {
                goItem.transform.SetParent(offerContent, false);
                goItem.transform.SetSiblingIndex(shopItem.shopItemDetail.childOrder);

                if (freeOfficerItemList == null)
                {
                    freeOfficerItemList = new List<ShopItem>();
                }
                freeOfficerItemList.Add(shopItem);
            }
            else
            {
                goItem.transform.SetParent(officerItem.transform.parent, false);
            }
        }
        officerItem.SetActive(false);
    }

    public void SetGuaranteedOfficer(string strArray, ShopItem si)
    {
        if (si.code == "o708")
        {
            return;
        }
        string[] packDetR_Data = strArray.Split((char)'&');

        string[] costContents = packDetR_Data[6].Split((char)'#');
        string[] officerlRange = costContents[2].Split((char)':');

        if (officerlRange[0] == officerlRange[1])
        {
            if (int.Parse(officerlRange[0]) == 4)     // [0] ->common
            {
                commonOfficerCount = int.Parse(costContents[1]);
                if (commonOfficerCount == 0)
                {
                    commonOfficerCount = int.Parse(packDetR_Data[1]);
                }
            }

            if (int.Parse(officerlRange[0]) == 3) // [0] ->medium
            {
                mediumOfficerCount = int.Parse(costContents[1]);
            }

            if (int.Parse(officerlRange[0]) == 2) // [0] ->rare
            {
                rareOfficerCount = int.Parse(costContents[1]);
            }

            if (int.Parse(officerlRange[0]) == 1) // [0] ->super rare
            {
                superrareOfficerCount = int.Parse(costContents[1]);
            }
        }
    }

    public void ShipButtonAction()
    {
        hudInstance = Hud.Instance();
        if (gameObject.activeInHierarchy)
        {
            hudInstance.CloseShop();
            hudInstance.hudBottomPanel.HighlightSelectedButton(hudInstance.hudBottomPanel.shipButton);
        }

    }

    public void FleetButtonAction()
    {
        hudInstance = Hud.Instance();
        if (gameObject.activeInHierarchy)
        {
            hudInstance.CloseShop();
            hudInstance.hudBottomPanel.HighlightSelectedButton(hudInstance.hudBottomPanel.fleetButton);
        }
    }

    public void SystemButtonAction()
    {

        hudInstance = Hud.Instance();
        if (gameObject.activeInHierarchy)
        {
            hudInstance.CloseShop();
            hudInstance.hudBottomPanel.HighlightSelectedButton(hudInstance.hudBottomPanel.systemButton);
        }
    }

    public void CloseButton()
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_RIGHT_MENU_CLOSE);

        TweenAnimationManager.Instance().ButtonFeedback(closeShopButton.transform, Vector3.one, Vector3.one * 0.8f);

        anim.SetTrigger("SlideOut");
    }

    public void SlideOut()
    {
        Hud.Instance().CloseShop();
        if (hudInstance == null)
        {
            hudInstance = Hud.Instance();
        }
        if (hudInstance.IsQuarkOpen())
        {
            hudInstance.BringPanelAhead(true);
        }
#if UNITY_ANDROID
        ExitTheGame.Instance().RemoveActionFromList(CloseButton);
#endif

    }

    IEnumerator EnableDisableClosebutton(bool isEnable, float delay)
    {
        yield return new WaitForSeconds(delay);
        closeShopButton.interactable = isEnable;
        transparentClosebutton.interactable = isEnable;
    }


    public void RefreshResourcesData()
    {
        if (_shopList != null && _shopList.Count > 0)
        {
            for (int i = 0; i < _shopList.Count; i++)
            {
                _shopList[i].RefreshValues();
            }
            commandPackList.Clear();
            powerPackList.Clear();
            researchPackList.Clear();
            commandPackList = _shopList.FindAll(obj => obj.type != SHOP_TYPE.BUX && obj.resourceType == ShipView.RESOURCE.COMMAND);
            powerPackList = _shopList.FindAll(obj => obj.type != SHOP_TYPE.BUX && obj.resourceType == ShipView.RESOURCE.POWER);
            researchPackList = _shopList.FindAll(obj => obj.type != SHOP_TYPE.BUX && obj.resourceType == ShipView.RESOURCE.RESEARCH);
            RefreshSoftCurrencyItems();
            EnableDisableItems();
            RefreshOfficerItems();
        }
    }

    /// <summary>
    /// Refreshs the soft currency items.
    /// </summary>
    private void RefreshSoftCurrencyItems()
    {
        for (int i = 0; i < SOFT_CURRENCY_COUNT; i++)
        {
            RefreshSoftCurrencyItemData((RESOURCE_TYPE)i);
        }
    }

    private void RefreshSoftCurrencyItemData(RESOURCE_TYPE currencuType)
    {
        List<StructShopDetail> list = null;
        List<ShopItem> items = null;
        string specialChildIndexGoName = string.Empty;
        switch (currencuType)
        {
            case RESOURCE_TYPE.COMMAND:
                specialChildIndexGoName = "_command";
                list = commandPackList;
                items = commandItems;
                break;
            case RESOURCE_TYPE.RESEARCH:
                specialChildIndexGoName = "_research";
                list = researchPackList;
                items = researchItems;
                break;
            case RESOURCE_TYPE.POWER:
                specialChildIndexGoName = "_power";
                list = powerPackList;
                items = powerItems;
                break;
        }
        list.Sort((x, y) => x.childOrder.CompareTo(y.childOrder));

        if (items != null && items.Count > 0)
        {
            for (int i = 0; i < list.Count; i++)
            {
                StructShopDetail detail = list[i];
                ShopItem item = items[i];

                item.packValueText.text = detail.resourceValue.ToString();
                item.packValue = detail.resourceValue;
                item.dilithiumButton.transform.Find("Amount").GetComponent<Text>().text = detail.packCost;
                item.resourceValue.text = LocalizationManager.Instance.GetText("FILL_UP") + " " + detail.beforeDiscount + "%";
                if (item.shopItemDetail.isDiscount == (int)BUTTON_DATA.OFFER_ENABLE)
                {
                    float tempCount = float.Parse(detail.packCost);
                    float packCost = tempCount;
                    tempCount = packCost - (packCost * detail.discountPercentage) / 100;

                    item.discountText.text = ((int)packCost).ToString();
                    item.shopItemDetail.packCost = ((int)tempCount).ToString();
                    item.dilithiumButton.transform.Find("Amount").GetComponent<Text>().text = ((int)tempCount).ToString();
                    item.resourceValue.text = LocalizationManager.Instance.GetText("FILL_UP") + " " + detail.beforeDiscount + "%";
                    string mname = i.ToString() + specialChildIndexGoName;
                    GameObject go = offerContent.Find(mname).gameObject;
                    go.GetComponent<ShopItem>().packValueText.text = item.packValueText.text;
                    go.GetComponent<ShopItem>().discountText.text = item.discountText.text;
                    go.GetComponent<ShopItem>().shopItemDetail.packCost = item.shopItemDetail.packCost;
                    go.GetComponent<ShopItem>().dilithiumButton.transform.Find("Amount").GetComponent<Text>().text = ((int)tempCount).ToString();
                    go.GetComponent<ShopItem>().packValue = item.packValue;
                    go.GetComponent<ShopItem>().resourceValue.text = LocalizationManager.Instance.GetText("FILL_UP") + " " + detail.beforeDiscount + "%";
                }
            }
        }
    }

    private void RefreshOfficerItems()
    {
        Debug.Log("RefreshOfficerItems");
        for (int i = 0; i < officerItemsList.Count; i++)
        {
            ShopItem shopItem = officerItemsList[i];
            shopItem.resourceValue.text = shopItem.packValue.ToString() + "X " + LocalizationManager.Instance.GetText("OFFICER_TITLE");
        }
        for (int i = 0; i < officerPackList.Count; i++)
        {
            StructShopDetail detail = officerPackList[i];
            if (detail.code == "o708")
            {
                if (hudInstance == null)
                {
                    hudInstance = Hud.Instance();
                }
                ShopItem shopItem = freeOfficerItemList[0];
                int freeOfficerPackStatus = Hud.Instance().FreeOfficerPackStatus(true);
                if (freeOfficerPackStatus != 0)
                {
                    shopItem.claimButton.interactable = false;
                    shopItem.superRareOfficerGO.text = LocalizationManager.Instance.GetText("UNLOCK_LEVEL") + ": " + hudInstance.FreeOfficerNextLevel();
                    LocalizationManager.Instance.AddText(shopItem.superRareOfficerGO, "UNLOCK_LEVEL");

                    shopItem.superRareOfficerGO.color = Color.red;
                }
                if (freeOfficerPackStatus == 0)
                {
                    shopItem.claimButton.interactable = true;
                    shopItem.superRareOfficerGO.text = LocalizationManager.Instance.GetText("CLAIM_FREE_OFFICER");
                    LocalizationManager.Instance.AddText(shopItem.superRareOfficerGO, "CLAIM_FREE_OFFICER");

                    shopItem.superRareOfficerGO.color = Color.green;
                }
                break;
            }
        }
    }

    private void EnableDisableItems()
    {
        if (multiplierPackGoList == null || multiplierPackGoList.Length == 0)
        {
            return;
        }
        if (!Hud.Instance().ProductionMultiplierStatus())
        {
            for (int i = 0; i < multiplierPackGoList.Length; i++)
            {
                multiplierPackGoList[i].SetActive(true);
            }
        }
        else
        {
            for (int i = 0; i < multiplierPackGoList.Length; i++)
            {
                multiplierPackGoList[i].SetActive(false);
            }

        }
    }
}
