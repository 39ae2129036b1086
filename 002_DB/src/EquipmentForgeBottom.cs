/*
 * Drives the action area under a forging scroll and switches between four states: forge building
 * under construction, a forge job running (timer with gold speed-up), equipment already owned, and
 * ready to forge with normal and instant buttons. Init picks the state and subscribes to job
 * events. ClearEvent runs first, so repeated Init calls keep one handler per event. ConfigBtns
 * builds a requirement table that feeds the gold and shortage calculations, and the click handlers
 * pass those values to EquipmentManager.ForgeEquipment. A new job reruns Init, a removed forge job
 * closes the dialog, and a removed construction job reruns Init.
 */
using UnityEngine;
using System.Collections;
using Snapshot;
using DB;
using System.Collections.Generic;
using UI;

public class EquipmentForgeBottom : MonoBehaviour
{

    public GameObject forging;
    public GameObject normal;
    public GameObject hasEquipment;
    public TimerHUDUIItem timerHUDUIItem;

    public UIButton instantBtn;
    public UIButton normalBtn;

    public UILabel timeCost;
    public UILabel goldSpeedupLabel;
    public UILabel instantGoldLabel;
    public UILabel constructingLabel;
    public UILabel desLabel;

    public UITexture equipemntTextue;

    /// <summary>
    /// Kept so that job event handlers can rebuild the view through Init(scrollID).
    /// </summary>
    private int scrollID;
    private ConfigEquipmentScrollInfo scrollInfo;

    /// <summary>
    /// Both are set in ConfigBtns: instantGold is priced with the forging time included, normalGold
    /// without it.
    /// </summary>
    private int instantGold;
    private int normalGold;

    /// <summary>
    /// Shortages filled by ConfigBtns; OnNormalBtnClick opens the resource popup when either one is
    /// non-empty.
    /// </summary>
    private Dictionary<string, int> m_lackitem = new Dictionary<string, int>(1);
    private Dictionary<string, int> m_lackRes = new Dictionary<string, int>(4);

    /// <summary>
    /// Reused across ConfigBtns calls and handed to the shortage popup; after ConfigBtns it holds
    /// resources and items but no time entry.
    /// </summary>
    private Hashtable requireHT = new Hashtable();


    /// <summary>
    /// Unsubscribes every event and releases the in-progress equipment texture built by Init.
    /// </summary>
    public void Dispose()
    {
        ClearEvent();

        BuilderFactory.Instance.Release(equipemntTextue);
    }
    void ClearEvent()
    {
        JobManager.Instance.OnJobCreated -= OnJobCreate;
        JobManager.Instance.OnJobRemove -= OnJobRemove;
        Oscillator.Instance.secondEvent -= OnSecondHandler;
    }

    public void Init(int scrollID)
    {
        // Removing before adding keeps a single subscription even when Init reruns from job
        // events.
        ClearEvent();

        // Reset so that a scrollID of 0 leaves scrollInfo null and falls into the hidden branch
        // below.
        scrollInfo = null;
        this.scrollID = scrollID;

        JobHandle handle = JobManager.Instance.GetSingleJobByClass(JobEvent.JOB_FORGE);

        constructingLabel.gameObject.SetActive(false);

        // 升级中
        if (EquipmentManager.Instance.IsForgeConstructing())
        {
            // Forge construction takes priority over any job: all three panels hide and only the
            // notice label is shown.
            forging.SetActive(false);
            normal.SetActive(false);
            hasEquipment.SetActive(false);
            constructingLabel.gameObject.SetActive(true);
            constructingLabel.text = Utils.XLAT("forge_building_upgrade_tip");
        }
        // 锻造中
        else if (handle != null)
        {
            forging.SetActive(true);
            normal.SetActive(false);
            hasEquipment.SetActive(false);

            // Remaining and total seconds seed the timer bar; OnSecondHandler keeps it current
            // after this.
            int leftTime = handle == null ? 0 : handle.LeftTime();
            int duration = handle == null ? 0 : handle.Duration();

            double freeTimeSecs = 0;
            timerHUDUIItem.mJobID = handle.GetJobID();
            timerHUDUIItem.mFreeTimeSecs = freeTimeSecs;
            timerHUDUIItem.SetDetails(Utils.XLAT("time_bar_forging"), string.Empty, TimerType.TIMER_FORGE, leftTime, duration, 1, null, null);
            // Clearing first keeps one speed-up listener across repeated Init calls.
            timerHUDUIItem.speedUpBt.onClick.Clear();
            timerHUDUIItem.speedUpBt.onClick.Add(new EventDelegate(OnTimerSpeedUpBtnPressed));

            Oscillator.Instance.secondEvent += OnSecondHandler;
            // Called once right away so the gold label is filled before the first tick.
            OnSecondHandler(0);

            // The job payload carries the equipment ID under item_property_id, and it is looked up
            // in the equipment config rather than the item table.
            int itemID = int.Parse((handle.Data as Hashtable)["item_property_id"].ToString());

            ConfigEquipmentMainInfo configInfo = ConfigManager.inst.DB_EquipmentMain.GetData(itemID);

            string reColor = Utils.GetColoredString(configInfo.LocName, EquipmentConst.QULITY_COLOR_MAP[configInfo.quality]);
            desLabel.text = string.Format(Utils.XLAT("forge_in_process_notice"), reColor);

            BuilderFactory.Instance.Build(equipemntTextue,
              configInfo.ImagePath, null, true);
        }
        // 有装备
        else
        {
            forging.SetActive(false);
            // A scrollID of 0 means no scroll is selected.
            if (scrollID != 0)
            {
                scrollInfo = ConfigManager.inst.DB_EquipmentScroll.GetData(scrollID);
            }

            if (scrollInfo == null)
            {
                hasEquipment.SetActive(false);
                normal.SetActive(false);
            }
            else if (DBManager.inst.DB_Inventory.HasMyEquipment(scrollInfo.equipmenID))
            {
                // If the equipment is already owned, the forge buttons are hidden.
                hasEquipment.SetActive(true);
                normal.SetActive(false);
            }
            else
            {
                hasEquipment.SetActive(false);
                normal.SetActive(true);

                // Clear before Add so handlers don't fire twice after repeated Init calls; the
                // instant button opens a gold confirmation instead of forging directly.
                normalBtn.onClick.Clear();
                instantBtn.onClick.Clear();
                normalBtn.onClick.Add(new EventDelegate(OnNormalBtnClick));
                instantBtn.onClick.Add(new EventDelegate(OnInstBuildPressed));
                ConfigBtns();
            }
        }

        // Subscribed in all three branches, so job changes can move the view between states.
        JobManager.Instance.OnJobCreated += OnJobCreate;
        JobManager.Instance.OnJobRemove += OnJobRemove;
    }

    /// <summary>
    /// A removed forge job closes the whole dialog; a removed construction job reruns Init so the
    /// view leaves the construction state.
    /// </summary>
    private void OnJobRemove(long jobId)
    {
        JobHandle handle = JobManager.Instance.GetJob(jobId);
        if (handle.GetJobEvent() == JobEvent.JOB_FORGE)
        {
            UIManager.inst.CloseDlg();
        }
        else if (handle.GetJobEvent() == JobEvent.JOB_BUILDING_CONSTRUCTION)
        {
            Init(scrollID);
        }
    }

    /// <summary>
    /// Fills requireHT with time, steel and shop-item amounts, prices it with and without time,
    /// stores the shortages and shows the buttons only while the scroll item is owned.
    /// </summary>
    void ConfigBtns()
    {
        requireHT.Clear();
        Hashtable reshash = new Hashtable();
        // Steel goes through the benefit calculation and is rounded up; for example, a final value
        // of 120.2 becomes 121.
        var steel = Mathf.CeilToInt(ConfigManager.inst.DB_BenefitCalc.GetFinalData(scrollInfo.steel, "calc_crafting_steel_cost"));
        reshash[ItemBag.ItemType.steel] = steel;

        Hashtable itemhash = new Hashtable();

        // materials中物品的ID不一定是ConfigShop的InternalId 有时候是ConfigCurrency的InternalId
        var materials = scrollInfo.Materials.GetMaterials();
        for (int i = 0; i < materials.Count; i++)
        {
            // Materials with no shop entry are skipped, so they are absent from the item table
            // that the cost and shortage calculations read.
            var shopInfo = ConfigManager.inst.DB_Shop.GetShopInfoByItemInternalId(materials[i].internalID);

            if (shopInfo == null)
            {
                continue;
            }

            // Keys are the shop internalId written as a string.
            itemhash[shopInfo.internalId.ToString()] = materials[i].amount;
        }

        float duraion = ConfigManager.inst.DB_BenefitCalc.GetFinalData(scrollInfo.forgeDuration, "calc_crafting_time");
        requireHT["time"] = duraion;
        requireHT["resources"] = reshash;
        requireHT["items"] = itemhash;

        instantGold = ItemBag.CalculateCost(requireHT);
        Utils.SetPriceToLabel(instantGoldLabel, instantGold);

        // Without time, normalGold prices only resources and items, and the table later passed to
        // the popup carries no time.
        requireHT.Remove("time");
        normalGold = ItemBag.CalculateCost(requireHT);

        m_lackRes = ItemBag.CalculateLackResources(requireHT);
        m_lackitem = ItemBag.CalculateLackItems(requireHT);

        // Duration is truncated to whole seconds for display.
        timeCost.text = Utils.FormatTime((int)duraion);

        // Both buttons are enabled and shown only while at least one scroll item is in the bag.
        instantBtn.isEnabled = normalBtn.isEnabled = ItemBag.Instance.GetItemCount(scrollInfo.itemID) > 0;

        instantBtn.gameObject.SetActive(ItemBag.Instance.GetItemCount(scrollInfo.itemID) > 0);
        normalBtn.gameObject.SetActive(ItemBag.Instance.GetItemCount(scrollInfo.itemID) > 0);
    }

    /// <summary>
    /// Runs every Oscillator second after the forging branch subscribes it: advances the timer bar
    /// and reprices the speed-up from the remaining time.
    /// </summary>
    private void OnSecondHandler(int timeStamp)
    {
        timerHUDUIItem.OnUpdate(timeStamp);

        JobHandle handle = JobManager.Instance.GetSingleJobByClass(JobEvent.JOB_FORGE);
        int leftTime = handle == null ? 0 : handle.LeftTime();

        int gold = ItemBag.CalculateCost(leftTime, 0);
        // Negative costs are clamped to 0 before display.
        if (gold < 0) gold = 0;
        goldSpeedupLabel.text = Utils.FormatThousands(gold.ToString());

        // The price turns yellow when the player's currency covers it and red when it does not.
        if (GameEngine.Instance.PlayerData.hostPlayer.Currency >= gold)
        {
            goldSpeedupLabel.color = Color.yellow;
        }
        else
        {
            goldSpeedupLabel.color = Color.red;
        }
    }

    // Normal Forging
    void OnNormalBtnClick()
    {
        // Any shortage goes through the popup, which is given SendForgeRequest as its buy
        // callback; with no shortage the request goes out with the default 0 gold.
        if (m_lackRes.Count > 0 || m_lackitem.Count > 0)
        {
            UIManager.inst.OpenPopup("BuildingResPopUp", new BuildingResPopUp.Parameter()
            {
                lackItem = m_lackitem,
                lackRes = m_lackRes,
                requireRes = requireHT,
                action = Utils.XLAT("id_uppercase_forge"),
                gold = normalGold,
                buyResourCallBack = SendForgeRequest,
                title = I2.Loc.ScriptLocalization.Get("id_uppercase_not_enough_resources"),
                content = I2.Loc.ScriptLocalization.Get("forge_not_enough_resources_description")
            });
        }
        else
        {
            SendForgeRequest();
        }
    }

    /// <summary>
    /// result is the gold to spend and is checked against the player's currency before the
    /// non-instant forge call; the dialog closes on success.
    /// </summary>
    void SendForgeRequest(int result = 0)
    {
        if (result > GameEngine.Instance.PlayerData.hostPlayer.Currency)
        {
            Utils.ShowNotEnoughGoldTip();
            return;
        }

        EquipmentManager.Instance.ForgeEquipment(scrollID, false, result, (arg1, arg2) =>
        {
            if (arg1)
            {
                UIManager.inst.CloseDlg();
            }
        });
    }

    /// <summary>
    /// Called from the gold confirmation; on success it reads equip_id from the response, posts an
    /// alliance chat message with the colored name and opens the success popup.
    /// </summary>
    void OnInstantBtnClick()
    {
        // Disabled at once so a second press can't send another request while this one is pending.
        instantBtn.isEnabled = false;
        EquipmentManager.Instance.ForgeEquipment(scrollID, true, instantGold, (arg1, arg2) =>
        {
            if (arg1)
            {
                Hashtable data = arg2 as Hashtable;

                int equipID = int.Parse(data["equip_id"].ToString());

                var config = ConfigManager.inst.DB_EquipmentMain.GetData(equipID);

                string equipmentName = Utils.GetColoredString(config.LocName, EquipmentConst.QULITY_COLOR_MAP[config.quality]);

                ChatMessageManager.SendForgeSuccessMessage("chat_alliance_forge_equipment_description", equipmentName);

                UIManager.inst.OpenPopup("Equipment/EquipmentForgeSuccessfullyPopup", new EquipmentForgeSuccessfullyPopup.Parameter()
                {
                    equipmenID = int.Parse(data["equip_id"].ToString())
                });
            }
        });
    }

    /// <summary>
    /// Builds the confirmation text with instantGold as the num parameter; confirming runs
    /// OnInstantBtnClick.
    /// </summary>
    void OnInstBuildPressed()
    {
        Dictionary<string, string> para;
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("num", instantGold.ToString());
        para = parameters;
        string str = I2.Loc.ScriptLocalization.GetWithPara("confirm_gold_spend_forge_instant_desc", para);

        UIManager.inst.OpenPopup("GoldConsumePopup", new GoldConsumePopup.Parameter
        {
            confirmButtonClickEvent = () =>
            {
                OnInstantBtnClick();
            },
            description = str,
            goldNum = instantGold
        });
    }

    /// <summary>
    /// Prices the remaining job time. If gold is short it shows a toast and stops; otherwise it
    /// sends the speed-up with job_id and that cost and closes the dialog on success.
    /// </summary>
    private void OnTimerSpeedUpBtnPressed()
    {
        JobHandle handle = JobManager.Instance.GetSingleJobByClass(JobEvent.JOB_FORGE);
        if (handle != null)
        {
            Hashtable hashtable = new Hashtable();
            hashtable.Add("time", handle.LeftTime());
            int cost = ItemBag.CalculateCost(hashtable);

            if (PlayerData.inst.hostPlayer.Currency < cost)
            {
                string msg = I2.Loc.ScriptLocalization.Get("toast_gold_not_enough_speed_up");
                UIManager.inst.toast.Show(msg, null);
                return;
            }

            Hashtable parameter = new Hashtable();
            parameter.Add("job_id", handle.GetJobID());
            parameter.Add("gold", cost);

            RequestManager.inst.SendRequest("City:speedUpByGold",
                parameter,
                new System.Action<bool, object>((arg1, arg2) =>
                {
                    if (arg1)
                    {
                        UIManager.inst.CloseDlg();
                    }
                }), true);
        }
    }

    /// <summary>
    /// Any new job rebuilds the view, because a forge or construction job changes which state
    /// applies.
    /// </summary>
    private void OnJobCreate(long jobId)
    {
        Init(scrollID);
    }
}
