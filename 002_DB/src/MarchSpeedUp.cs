/*
 * Shows a speed-up popup for one march, with a row per speed-up shop item, and applies an item to
 * that march by using one the player owns or by buying and using one. The popup takes its march
 * from the parameter passed to OnOpen and finds the march controller by that march id. Each
 * renderer is initialized with the popup's OnUseOrPurchase, and the popup re-initializes all of
 * them whenever item data changes or is removed. Update keeps the timer and progress bar current,
 * and it closes the popup once the march is finished or has run out of time.
 */
using UnityEngine;
using System.Collections;
using DB;
using UI;

/// <summary>
/// One shop item row: m_ShopItemID is set in the inspector, and Initialize must run first to
/// resolve the shop and item records that UpdateUI reads.
/// </summary>
public class MarchSpeedUpItemRenderer : MonoBehaviour
{
    public UILabel  m_ItemName;
    public UILabel  m_ItemDesc;
    public UILabel  m_ItemOwned;
    public UILabel  m_ItemPrice;
    public UITexture  m_ItemIcon;
    public UIButton m_BuyButton;
    public GameObject m_FreePanel;
    public GameObject m_GoldPanel;

    public string   m_ShopItemID;

    private ShopStaticInfo m_ShopItem;
    private ItemStaticInfo m_ItemInfo;
    private System.Action<ShopStaticInfo, bool> m_Callback;

    /// <summary>
    /// Stores the callback shared by both buttons, then resolves the shop entry by its id and the
    /// item by the shop entry's internal item id.
    /// </summary>
    public void Initialize(System.Action<ShopStaticInfo, bool> callback)
    {
        m_Callback = callback;
        m_ShopItem = ConfigManager.inst.DB_Shop.GetShopData(m_ShopItemID);
        m_ItemInfo = ConfigManager.inst.DB_Items.GetItem(m_ShopItem.Item_InternalId);

        UpdateUI();
    }

    /// <summary>
    /// Does nothing when no item record was found.
    /// </summary>
    public void UpdateUI()
    {
        if (m_ItemInfo != null)
        {
            m_ItemName.text = m_ItemInfo.LocName;
            m_ItemDesc.text = m_ItemInfo.LocDescription;
            BuilderFactory.Instance.HandyBuild(m_ItemIcon, m_ItemInfo.ImagePath, null);

            long price = ItemBag.Instance.GetShopItemPrice(m_ShopItem.internalId);
            m_ItemPrice.text = Utils.FormatThousands(price.ToString());
            int owner = ItemBag.Instance.GetItemCountByShopID(m_ShopItem.ID);
            m_ItemOwned.text = Utils.FormatThousands(owner.ToString());

            // Exactly one panel shows: the free panel when at least one item is owned, and the
            // gold panel when the count is zero.
            m_FreePanel.SetActive(owner > 0);
            m_GoldPanel.SetActive(owner == 0);
            long playerGold = PlayerData.inst.userData.currency.gold;
            // The price turns red when the player's gold is below it: 50 gold against a price of
            // 100 shows red, and exactly 100 shows white.
            if (playerGold >= price)
            {
                m_ItemPrice.color = Color.white;
            }
            else
            {
                m_ItemPrice.color = Color.red;
            }
        }
    }

    /// <summary>
    /// Both buttons go through the same callback, and the flag tells it whether to buy before using
    /// (false here, true in OnBuyAndUse).
    /// </summary>
    public void OnUse()
    {
        if (m_Callback != null)
        {
            m_Callback(m_ShopItem, false);
        }
    }

    public void OnBuyAndUse()
    {
        if (m_Callback != null)
        {
            m_Callback(m_ShopItem, true);
        }
    }
}

public class MarchSpeedUpPopup : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public MarchData    marchData;
    }

    public UIProgressBar m_Progress;
    public UILabel  m_Status;
    public UILabel  m_Timer;
    public MarchSpeedUpItemRenderer[] m_Items;

    private Parameter   m_Parameter;
    private March.March m_MarchControler;

    /// <summary>
    /// Looks up the march controller by the parameter's march id and paints the items and timer
    /// before subscribing to item data changes. OnClose removes the same two handlers.
    /// </summary>
    override public void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);

        m_Parameter = orgParam as Parameter;
        m_MarchControler = GameEngine.Instance.marchSystem.marches[m_Parameter.marchData.marchId];
        
        UpdateItems();
        Update();

        DB.DBManager.inst.DB_Item.onDataChanged += OnItemDataChanged;
        DB.DBManager.inst.DB_Item.onDataRemoved += OnItemDataRemoved;
    }

    override public void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);

        DB.DBManager.inst.DB_Item.onDataChanged -= OnItemDataChanged;
        DB.DBManager.inst.DB_Item.onDataRemoved -= OnItemDataRemoved;
    }

    private void UpdateItems()
    {
        for (int i = 0; i < m_Items.Length; i++)
        {
            MarchSpeedUpItemRenderer item = m_Items[i];
            item.Initialize(OnUseOrPurchase);
        }
    }

    /// <summary>
    /// Any change or removal of item data re-runs Initialize on every renderer, which refreshes the
    /// owned counts and prices.
    /// </summary>
    void OnItemDataChanged(int itemId)
    {
        UpdateItems();
    }

    void OnItemDataRemoved(int itemId)
    {
        UpdateItems();
    }

    public void OnClosePressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    /// <summary>
    /// Applies one speed-up item to the march, but only while it is marching or returning;
    /// otherwise the popup closes. Both branches send the march id, the owner uid from DB_March and
    /// the type "pvp" as extra data.
    /// </summary>
    void OnUseOrPurchase(ShopStaticInfo shopInfo, bool purchase)
    {
        if (purchase)
        {
            var marchData = m_Parameter.marchData;
            if (marchData == null || (marchData.state & (MarchData.MarchState.marching | MarchData.MarchState.returning)) == 0)
            {
                OnClosePressed();
            }
            else
            {
                int price = ItemBag.Instance.GetShopItemPrice(shopInfo.ID);
                // Without enough gold, the not-enough-gold tip is shown, every popup is closed and
                // no request is sent.
                if (price > PlayerData.inst.hostPlayer.Currency)
                {
                    Utils.ShowNotEnoughGoldTip();
                    UIManager.inst.CloseAllPopup();
                    return;
                }

                Hashtable extra = new Hashtable();
                extra.Add("march_id", marchData.marchId);
                extra.Add("march_owner_uid", DBManager.inst.DB_March.Get(marchData.marchId).ownerUid);
                extra.Add("march_type", "pvp");
                // Buys one unit and uses it in the same request, with OnUseCallback receiving the
                // result.
                ItemBag.Instance.BuyAndUseShopItem(shopInfo.ID, extra, OnUseCallback, 1);
                
            }
        }
        else
        {
            var marchData = m_Parameter.marchData;
            Hashtable extra = new Hashtable();
            extra.Add("march_id", marchData.marchId);
            extra.Add("march_owner_uid", DBManager.inst.DB_March.Get(marchData.marchId).ownerUid);
            extra.Add("march_type", "pvp");
            if (marchData == null || (marchData.state & (MarchData.MarchState.marching | MarchData.MarchState.returning)) == 0)
            {
                OnClosePressed();
            }
            else
            {
                // Uses one owned item of the shop entry's internal item id.
                ItemBag.Instance.UseItem(shopInfo.Item_InternalId, 1, extra, OnUseCallback);
            }
        }
    }

    /// <summary>
    /// After a successful use it plays the speed-up sound and repaints; the catch handles the case
    /// where the popup was closed before the response arrived.
    /// </summary>
    void OnUseCallback(bool ret, object data)
    {
        if (ret)
        {
            try
            {
                AudioManager.Instance.PlaySound("sfx_march_speed_up");
                Update();
            }
            catch
            {
                D.warn("[MarchSpeedUpPopup]OnUseCallback: popup has been closed.");
            }

        }
    }
    private void Update()
    {
        // The popup closes when the march is gone, is done, or has reached its end time by server
        // time.
        if (m_Parameter.marchData == null || m_Parameter.marchData.state == MarchData.MarchState.done
			|| (m_Parameter.marchData.endTime - NetServerTime.inst.ServerTimestamp <= 0))
        {
            OnClosePressed();
            return;
        }

        if (m_Parameter.marchData != null)
        {
            m_Status.text = m_Parameter.marchData.loc_marchState;

            var leftTime = m_Parameter.marchData.endTime - NetServerTime.inst.ServerTimestamp;
            var duration = m_Parameter.marchData.endTime - m_Parameter.marchData.startTime;

            // The fill is the elapsed fraction: start 100, end 200 and now 150 give 1 − 50/100 =
            // 0.5.
            m_Progress.value = 1f - (float)leftTime / (float)duration;
            m_Timer.text = Utils.FormatTime(leftTime);
        }

        // When the march's troops view exists, the tile camera is pointed at its circle-button
        // position.
        if (m_MarchControler != null && m_MarchControler.troopsView != null && m_MarchControler.troopsView._circleBtnParent != null)
        {
            UIManager.inst.tileCamera.SetTargetLookPosition(m_MarchControler.troopsView._circleBtnParent.position);
        }
    }
}
