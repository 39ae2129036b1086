/*
 * View for one donation slot: it shows the resource to give, the amount and the rewards, and
 * decides what pressing donate does. SetData turns a slot from AllianceTechDonateData into a Data
 * value, and SetDetail draws it, reading the player's current stock of that resource and recording
 * any shortfall. If the cooldown is still blocking donations, a press opens a gold popup to clear
 * it. A shortfall opens a buy popup or a not-enough-gold tip, and otherwise the press calls
 * OnDonateDelegater with this item's index. The dialog assigns both callback fields, and each use
 * checks them for null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DB;
using I2.Loc;
using UI;
using UnityEngine;

public class AllianceTechDonateItem : MonoBehaviour
{
    public UILabel title;

    public UILabel allianceDonation;
    public UILabel allianceXp;
    public UILabel honorValue;

    public RewardNormalItem[] rewardItems;

    /// <summary>
    /// Position sent to the server as the slot index with each donate request.
    /// </summary>
    public int index;

    public UISprite resourceIcon;

    public UILabel donateValue;

    public GameObject closeContent;

    private Data _data;

    public Action<int,int> OnDonateDelegater;

    /// <summary>
    /// Resource type used to price the missing resources. SetDetail updates it for food, wood, ore
    /// and silver; the gold case leaves it unchanged.
    /// </summary>
    private ItemBag.ItemType resourceType = ItemBag.ItemType.food;
    /// <summary>
    /// Shortfall keyed by resource icon path and passed to the buy popup. It is cleared and
    /// refilled on each SetDetail.
    /// </summary>
    private Dictionary<string, int> m_lackRes = new Dictionary<string, int>(4);
    private Dictionary<string, int> m_lackitem = new Dictionary<string, int>(1);
    /// <summary>
    /// Player's stock of this slot's resource, read in SetDetail and compared with the required
    /// count when donate is pressed.
    /// </summary>
    private int currentValue;

    /// <summary>
    /// Stops the cooldown popup from opening twice. It is reset when that popup is closed or
    /// confirmed.
    /// </summary>
    private bool displayClearCD;

    public Action OnRefreshHandler;

    /// <summary>
    /// The cooldown check comes before the stock check, so a player short of resources during
    /// cooldown sees only the cooldown popup.
    /// </summary>
    public void OnDonateHandler()
    {
        if (!PlayerData.inst.allianceTechManager.canDonate)
        {
            if (!displayClearCD)
            {
                displayClearCD = true;
                int gold = 0;
                GameConfigInfo info = ConfigManager.inst.DB_GameConfig.GetData(
                    "alliance_donate_cd_second_per_gold");
                int perGold = 1;
                if (info != null)
                {
                    perGold = info.ValueInt;
                }
                // The gold cost comes from the seconds left and the configured seconds-per-gold
                // rate. The rate defaults to 1 when the config entry is missing.
                int lefttime = PlayerData.inst.allianceTechManager.codeDownTime - NetServerTime.inst.ServerTimestamp;

                gold = ItemBag.CalculateCost(lefttime, perGold);
                GoldConsumePopup.Parameter param = new GoldConsumePopup.Parameter
                {
                    confirmButtonClickEvent = ConFirmCallBack,
                    closeButtonCallbackEvent = OnClosePopUpHandler,
                    lefttime = lefttime,
                    goldNum = gold,
                    unitprice = perGold,
                };


                Dictionary<string, string> para = new Dictionary<string, string>();
                para.Add("num", gold.ToString());
                param.description = ScriptLocalization.GetWithPara("confirm_gold_spend_cooldown_instant_desc", para);

                UIManager.inst.OpenPopup("GoldConsumePopup", param);
            }
            return;
        }
        // Compares against the stock read at the last SetDetail; the stock is not read again here.
        if (_data.count > currentValue)
        {

            if (_data.type == "gold")
            {
                //从捐赠导到充值要把自身的弹窗关掉
                UIManager.inst.CloseTopPopup();
                Utils.ShowNotEnoughGoldTip();
            }
            else
            {
                ResNotEngough();
            }
            return;
        }
        else
        {
            if (OnDonateDelegater != null)
            {
                OnDonateDelegater(index,0);
            }
        }
    }

    void OnClosePopUpHandler()
    {
        displayClearCD = false;
    }

    /// <summary>
    /// Asks the server to clear the cooldown. On success the manager decodes the new cooldown and
    /// the owner redraws the dialog.
    /// </summary>
    void ConFirmCallBack()
    {
        displayClearCD = false;
        Hashtable hashtable = new Hashtable();
        hashtable.Add("uid", PlayerData.inst.uid);
        RequestManager.inst.SendRequest(
            "AllianceTech:clearCdTime",
            hashtable,
            (bool arg1, object result) =>
            {
                if (arg1)
                {
                    PlayerData.inst.allianceTechManager.Update(result);
                    if (OnRefreshHandler != null)
                    {
                        OnRefreshHandler();
                    }
                }
            }, true);
    }


    /// <summary>
    /// Builds a requirement table holding one resource at the slot's full amount and lets ItemBag
    /// price it in gold. The popup's buy button then calls OnInstBuyPressed with that gold.
    /// </summary>
    private void ResNotEngough()
    {
        Hashtable _temres = new Hashtable();
        _temres.Add(resourceType, _data.count);

        Hashtable requireData = new Hashtable();
        requireData.Add("resources", _temres);


        int gold = ItemBag.CalculateCost(requireData);

        UIManager.inst.OpenPopup("BuildingResPopUp", new BuildingResPopUp.Parameter()
        {
            lackItem = m_lackitem,
            lackRes = m_lackRes,
            requireRes = requireData,
            action = title.text,
            gold = gold,
            buyResourCallBack = OnInstBuyPressed,
            title = ScriptLocalization.Get("alliance_knowledge_donate_not_enough_resources", false),
            content = ScriptLocalization.Get("alliance_knowledge_donate_not_enough_resources_description", false)
        });
    }

    /// <summary>
    /// Donates, passing the gold along, only when the player's currency covers it. Otherwise it
    /// shows the not-enough-gold tip.
    /// </summary>
    private void OnInstBuyPressed(int gold)
    {
        if (PlayerData.inst.hostPlayer.Currency < gold)
        {
            Utils.ShowNotEnoughGoldTip();
        }
        else
        {
            if (OnDonateDelegater != null)
            {
                OnDonateDelegater(index,gold);
            }
        }

    }


    /// <summary>
    /// A null slot, or one with an empty type, is shown closed. Any other slot is copied into a new
    /// Data and shown open.
    /// </summary>
    public void SetData(AllianceTechDonateData.AllianceTechDonateStruct allianceTechDonateStruct)
    {
        Data newData = new Data();
        if (allianceTechDonateStruct == null || string.IsNullOrEmpty(allianceTechDonateStruct.type))
        {
            newData.isOpen = false;
            SetDetail(newData);
        }
        else
        {
            newData.type = allianceTechDonateStruct.type;
            newData.count = allianceTechDonateStruct.count;
            newData.honorValue = allianceTechDonateStruct.rewardHonor;
            newData.allianceFund = allianceTechDonateStruct.rewardFund;
            newData.allianceXp = allianceTechDonateStruct.rewardXp;
            newData.allianceDonation = allianceTechDonateStruct.rewardDonation;
       
            newData.isOpen = !string.IsNullOrEmpty(allianceTechDonateStruct.type);
            SetDetail(newData);
        }
    }


    private void SetDetail(Data data)
    {
        _data = data;
        if (data.isOpen)
        {
            if (closeContent != null)
            {
                NGUITools.SetActive(closeContent, false);
            }
            CityData cityData = DBManager.inst.DB_City.GetByUid(PlayerData.inst.uid);

            string icon = string.Empty;

            // Reset before the switch, so an unknown type counts as zero stock and its shortfall
            // equals the full count.
            currentValue = 0;
            m_lackRes.Clear();
            m_lackitem.Clear();

            string iconPath = string.Empty;
            // The reward items are filled in order with donation, alliance experience and honor,
            // so a non-empty array needs at least three entries.
            if (rewardItems != null && rewardItems.Length > 0)
            {
                rewardItems[0].SetData(data.allianceDonation, RewardNormalItem.RewardType.none);
                rewardItems[1].SetData(data.allianceXp, RewardNormalItem.RewardType.none);
                rewardItems[2].SetData(data.honorValue, RewardNormalItem.RewardType.none);
            }

            switch (data.type)
            {
                case "food":
                    icon = "food_icon";
                    resourceType = ItemBag.ItemType.food;

                    iconPath="Texture/BuildingConstruction/food_icon";

                    currentValue = (int) cityData.resources.GetCurrentResource(CityResourceInfo.ResourceType.FOOD);
                    break;
                case "wood":
                    icon = "wood_icon";
                    resourceType = ItemBag.ItemType.wood;

                    iconPath = "Texture/BuildingConstruction/wood_icon";
                    currentValue = (int)cityData.resources.GetCurrentResource(CityResourceInfo.ResourceType.WOOD);
                    break;
                case "ore":
                    icon = "ore_icon";
                    resourceType = ItemBag.ItemType.ore;

                    iconPath = "Texture/BuildingConstruction/ore_icon";
                    currentValue = (int)cityData.resources.GetCurrentResource(CityResourceInfo.ResourceType.ORE);
                    break;
                case "silver":
                    icon = "silver_icon";
                    resourceType = ItemBag.ItemType.silver;

                    iconPath = "Texture/BuildingConstruction/silver_icon";
                    currentValue = (int)cityData.resources.GetCurrentResource(CityResourceInfo.ResourceType.SILVER);
                    break;
                case "gold":
                    icon = "icon_currency_premium";
                    currentValue = (int) PlayerData.inst.userData.currency.gold;
                    break;
            }
            // Example: a count of 500 with 320 in stock records a shortfall of 180 under the icon
            // path and colours the amount red. For gold the icon path stays empty.
            if (currentValue < data.count)
            {
                m_lackRes.Add(iconPath, data.count - currentValue);
            }
            resourceIcon.spriteName = icon;
            donateValue.text = data.count.ToString();
            donateValue.color = currentValue < data.count ? new Color(0.90588236f, 0.07058824f, 0f) : Color.white;
        }
        else
        {
            Clear();
            if (closeContent != null)
            {
                NGUITools.SetActive(closeContent, true);
            }
        }
    }


    /// <summary>
    /// Puts "?" in the labels and the icon for a closed slot.
    /// </summary>
    private void Clear()
    {
        donateValue.color = Color.white;
        honorValue.text = "?";
        allianceDonation.text = "?";
        allianceXp.text = "?";
        string icon = "?";
        resourceIcon.spriteName = icon;
        donateValue.text = "?";

    }

    /// <summary>
    /// Display values for one slot, filled by SetData.
    /// </summary>
    public struct Data
    {
        public int honorValue;
        public int allianceDonation;
        public int allianceFund;
        public int allianceXp;
        public string type;
        public int count;
        public bool isOpen;
    }
}
