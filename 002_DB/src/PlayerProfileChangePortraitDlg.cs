/*
 * Lets the player pick a portrait from a horizontally scrolling gallery and switch to it, either
 * by using a change item they already hold or by paying gold. OnCreate builds the gallery entries
 * once. OnShow hooks the centering and drag events and refreshes the buttons, and OnHide unhooks
 * them. While the player drags, Update highlights entries near the panel's center; when centering
 * finishes, Resresh makes the centered entry current and re-evaluates the buttons. Both paths send
 * the chosen index with the city id, then go back to the previous dialog when the request returns,
 * whatever its result.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerProfileChangePortraitDlg : UI.Dialog
{
    /// <summary>
    /// Used as a count of gallery entries, so the indices run from 0 to 7.
    /// </summary>
    private const int MAX_PORTRAIT_INDEX = 8;
    private const string IMAGE_PRE = "Texture/Hero/player_portrait_";

    private const string GALLERY_RENDER_PATH = "Prefab/UI/Dialogs/PlayerProfile/GalleryRender";
    private const string COST_SHOPITEM_NAME = "shopitem_player_profile_change";

    public GameObject galleryGrid;
    public UICenterOnChild uiCenterOnChild;
    public UIScrollView scrollView;
    public UIButton mUseBtn;
    public UIButton mGetAndUseBtn;
    public UILabel mUseBtnValue;
    public UILabel mGetAndUseBtnValue;

    /// <summary>
    /// The entry most recently made current by dragging or centering. While it is null, both
    /// buttons stay disabled, and the use handlers read the portrait index from it.
    /// </summary>
    private PlayerProfilePortaitRender currentRender;
    private List<PlayerProfilePortaitRender> renders;
    private int _itemsAvailable;
    
    // Update is called once per frame
    private void Update()
    {
        // Highlighting is only tracked during a drag; after release, Resresh settles the final
        // choice.
        if (scrollView.isDragging)
        {
            foreach (PlayerProfilePortaitRender pppr in renders)
            {
                Transform t = scrollView.panel.cachedTransform;
                Vector3[] corners = scrollView.panel.worldCorners;
                // corners[0] and corners[2] are the panel's bottom-left and top-right corners, so
                // their midpoint is the visible center.
                Vector3 center = (corners[2] + corners[0]) * 0.5f;
                // Both points are converted into the panel's local space, so the 300 threshold is
                // measured in the panel's own units rather than world units.
                Vector3 pppr1pos = t.InverseTransformPoint(pppr.transform.position);
                Vector3 center1pos = t.InverseTransformPoint(center);
                // For example, an entry 250 units left of center is highlighted, while one 300 or
                // more away is reset to normal. Entries spaced less than 300 apart can be
                // highlighted together, and the last changed one in list order becomes current.
                if (Mathf.Abs((pppr1pos - center1pos).x) < 300)
                {
                    // currentRender stays null until Resresh first runs, so the first render in
                    // range then becomes current.
                    if (currentRender == null || currentRender.index != pppr.index)
                    {
                        pppr.HighLight();
                        currentRender = pppr;
                    }
                }
                else
                {
                    pppr.Normal();
                }
            }
        }
    }
    /// <summary>
    /// The gallery is built once per dialog instance, not on every show.
    /// </summary>
    public override void OnCreate(UI.UIControler.UIParameter param)
    {
        InitImage();
    }
    public override void OnOpen(UI.UIControler.UIParameter param)
    {     
       
    }


    public override void OnHide(UI.UIControler.UIParameter param)
    {

        base.OnHide(param);
        // These removals pair with the additions in OnShow, so repeated show and hide cycles do
        // not stack handlers.
        uiCenterOnChild.onFinished -= Resresh;
        scrollView.onDragStarted -= OnScrollViewDragStarted;
    }
    public override void OnShow(UI.UIControler.UIParameter param)
    {

        base.OnShow(param);
        uiCenterOnChild.onFinished += Resresh;
        scrollView.onDragStarted += OnScrollViewDragStarted;
        UpdateUI();
    }

    public void OnBackBtnClick()
    {
        UI.UIManager.inst.BackToPreDlg();
    }

    public void OnChangePortraitClick()
    {
    }

    private void OnScrollViewDragStarted()
    {
        // The buttons are disabled while the gallery moves; SetDetails, run from Resresh after
        // centering, enables one again.
        mUseBtn.isEnabled = false;
        mGetAndUseBtn.isEnabled = false;
    }

    private void InitImage()
    {
        renders = new List<PlayerProfilePortaitRender>(MAX_PORTRAIT_INDEX);

        // Each child is named after its index and carries it; that index is what the selection
        // logic compares and what gets sent.
        var prefab = AssetManager.Instance.HandyLoad(GALLERY_RENDER_PATH) as GameObject;
        for (int i = 0; i < MAX_PORTRAIT_INDEX; i++)
        {

            var child = NGUITools.AddChild(galleryGrid, prefab);
            child.name = i.ToString();
            PlayerProfilePortaitRender pppr = child.GetComponent<PlayerProfilePortaitRender>();
            pppr.index = i;
            pppr.Init();
            renders.Add(pppr);
        }
    }

    private void UpdateUI()
    {
        SetDetails();
    }

    public void SetDetails()
    {
        mUseBtn.isEnabled = false;
        mGetAndUseBtn.isEnabled = false;

        // Holding at least one change item shows the use button at a cost of one item; otherwise
        // the buy-and-use button shows the gold price. Only one of the two is ever active.
        _itemsAvailable = ItemBag.Instance.GetItemCountByShopID(COST_SHOPITEM_NAME);
        int price = ItemBag.Instance.GetShopItemPrice(COST_SHOPITEM_NAME);

        if (_itemsAvailable > 0)
        {
            mUseBtn.gameObject.SetActive(true);
            mGetAndUseBtn.gameObject.SetActive(false);

            mUseBtnValue.text = "1";
            mUseBtn.isEnabled = true;
        }
        else
        {
            mUseBtn.gameObject.SetActive(false);
            mGetAndUseBtn.gameObject.SetActive(true);

            mGetAndUseBtnValue.text = Utils.FormatThousands(price.ToString());
            mGetAndUseBtn.isEnabled = true;
        }

        // This check runs last, so it overrides the enabling above: with nothing selected, or with
        // the selection equal to the current portrait, both buttons stay disabled.
        if (currentRender == null || PlayerData.inst.userData.portrait == currentRender.index)
        {
            mUseBtn.isEnabled = false;
            mGetAndUseBtn.isEnabled = false;
        }

    }

    private void Resresh()
    {
        // Nothing happens when centering ends on no object; otherwise the centered entry becomes
        // current and every other entry is reset.
        if (uiCenterOnChild.centeredObject != null)
        {
            PlayerProfilePortaitRender pppr = uiCenterOnChild.centeredObject.GetComponent<PlayerProfilePortaitRender>();
            pppr.HighLight();
            currentRender = pppr;
            foreach (PlayerProfilePortaitRender pppr1 in renders)
            {
                if (pppr1.index != pppr.index)
                {
                    pppr1.Normal();
                }
            }
            UpdateUI();
        }
    }
    
    public void OnUseBtnPressed()
    {
        // The held item is used by the internal id taken from the shop config, one at a time, with
        // the chosen index in the extra parameters.
        int itemInternalId = ConfigManager.inst.DB_Shop.GetShopData(COST_SHOPITEM_NAME).Item_InternalId;

        Hashtable extra1 = Utils.Hash("city_id", CityManager.inst.GetCityID(), "portrait", currentRender.index);
        
        ItemBag.Instance.UseItem(itemInternalId, 1, extra1, (bool successed, object orgParam) =>{
            OnBackBtnClick();
        });
    }

    public void OnGetAndUseBtnPressed()
    {
        // The gold path asks for confirmation first, and currentRender is read when confirm is
        // pressed, not when the popup opens.
        GoldConsumePopup.Parameter parameter = new GoldConsumePopup.Parameter();
        parameter.goldNum = ItemBag.Instance.GetShopItemPrice(COST_SHOPITEM_NAME);
        parameter.description = Utils.XLAT("player_profile_portrait_change_confirm");
        parameter.confirmButtonClickEvent = () =>
        {
            Hashtable extra2 = Utils.Hash("city_id", CityManager.inst.GetCityID(), "portrait", currentRender.index);
            
            ItemBag.Instance.BuyAndUseShopItem(COST_SHOPITEM_NAME, extra2, (bool successed, object orgParam) => {
                OnBackBtnClick();
            });
        };
        UI.UIManager.inst.OpenPopup("GoldConsumePopup", parameter);
    }
}
