/*
 * Lets the player pick troops, the dragon and, for rallies, a wait time before sending a march of
 * a given type to a target. OnOpen copies the target and march type into data. OnShow sets the
 * dragon default, builds the screen through FreshDialog, and subscribes FreshDialog to city
 * changes until OnHide. FreshDialog rebuilds one TroopSlider per troop kind the city holds,
 * recomputes capacity and auto-fills; slider changes run OnTroopCountChanged, which clamps the
 * total and updates the count, load and time labels. OnMarchButtonClick routes the chosen troops
 * to the march system call for the march type; for reinforce, the dialog also fetches and shows
 * embassy occupancy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using static March.MarchSystem;
using DB;
using UI;

/// <summary>
/// March alloc dlg.
/// </summary>
public class MarchAllocDlg : Dialog
{
    /// <summary>
    /// March the alloc panel.
    /// 不同的行军界面对应不同的UI出现
    /// </summary>
    public enum MarchAllocPanel
    {
        resFriend,
        resEnemy,
        encampEnemy,
        cityFriend,
        cityEnemy,
        miniWonderEnemy,
        count
    }

    /// <summary>
    /// OnOpen copies location, marchType, rallyId, targetCityId and bossIndex from this into data.
    /// </summary>
    public class Parameter : Dialog.DialogParameter
    {
        public Coordinate location;
        public MarchType marchType;
        public bool isRally;
        public long rallyId;
        public long targetUid;
        public long targetCityId;
        public int desTroopCount;
        public int desLoadCount;
        public int bossIndex;
        public int energyCost;
    }

    /// <summary>
    /// Per-dialog state shared by the refresh, click and network handlers; as a struct field, it is
    /// changed in place through data.
    /// </summary>
    protected struct Data
    {
        public Coordinate targetLocation;
        public MarchType marchType;
        /// <summary>
        /// True only during the first FreshDialog after OnShow. It gates one-time work: resetting
        /// and showing the rally time and requesting the reinforce list.
        /// </summary>
        public bool isInit;
        public long rallyId;
        /// <summary>
        /// Owner of the tile at the target, or 0 when no tile reference exists; it decides whose
        /// reinforcements and which city are shown.
        /// </summary>
        public long tileOwnerId;
        public long targetCityId;
        public bool isRally;
        /// <summary>
        /// Index into setTimeSecond for the rally wait; FreshData resets it to 0 on the first
        /// refresh of a rally start.
        /// </summary>
        public int setTimeIndex;
        /// <summary>
        /// Whether the dragon goes with the march; it is sent with every march call and toggled by
        /// OnDragonClick.
        /// </summary>
        public bool isDragonIn;
        public long adjustCapacity;
        public int bossIndex;
    }

    /// <summary>
    /// reinforce, joinRally, startRally and startGveRally get their own march calls; every other
    /// value goes through StartMarch with the type passed along.
    /// </summary>
    public enum MarchType
    {
        startRally = 0,
        joinRally = 1,
        startGveRally = 2,
        joinGveRally = 3,
        reinforce = 4,
        fortressReinforce = 5,
        cityAttack = 6,
        encampAttack = 7,
        gatherAttack = 8,
        fortressAttack = 9,
        gather=10,
        encamp=11,
        monsterAttack=12,
        miniWonderAttack=13,
    }

    [System.Serializable]
    protected class Panel
    {
        public UIButton BT_Boost;
        public UIButton BT_Quick;
        public UIButton BT_March;
        public UILabel troopsCount;
        public UILabel troopsLoad;
        public UILabel marchTime;

        public UIScrollView troopScrollView;
        public UITable troopTable;
        public TroopSlider troopSliderOrg;
        /// <summary>
        /// Rebuilt on each FreshDialog and kept in ascending troopInfo.Priority order by the
        /// insertion step in SetLocalTroopInfo.
        /// </summary>
        [HideInInspector]
        public List<TroopSlider> troopSliders = new List<TroopSlider>();

        /// <summary>
        /// Indexed by unit type index; SetLocalTroopInfo hides each tile whose type has no troops
        /// in unitsCount.
        /// </summary>
        public Transform[] troopSliderTiles = new Transform[5];

        //dragon
        public Transform dragonPanel;
        public DragonPowerItem dragonItem;
        public Transform noDragonPanel;
        public UILabel dragonCount;
        public Transform dragonSelector;

        public RallyAllocTimePopup timePopup;

        public Transform reinforcePopup;
        public Transform reinforceContainer;
        public UIProgressBar reinforceProgress;
        public UILabel reinforceCount;
        public UILabel noEmbassyWarning;
        public UIButton BT_cancel;
        public UIButton BT_reinforce;
    }

    /// <summary>
    /// Rally wait choices in seconds, from 5 minutes up to 4 hours; data.setTimeIndex selects one
    /// when the rally is sent.
    /// </summary>
    public static int[] setTimeSecond = new int[] { 300, 900, 1200, 1800, 3600, 7200, 14400 };    // 5 min,15 min
    /// <summary>
    /// Total available troops per unit type index 0 to 4, recounted by SetLocalTroopInfo to decide
    /// which tiles are visible.
    /// </summary>
    private int[] unitsCount = new int[5];

    /// <summary>
    /// Set in OnHide, so a reinforce list reply that arrives after the dialog is hidden is ignored.
    /// </summary>
    bool isClose = false;

    [SerializeField]
    private Panel panel;
    /// <summary>
    /// March capacity from FreshData, capped at the city's total troops; it is the target for
    /// auto-fill and the limit for clamping.
    /// </summary>
    private int _maxTroopCount;

    /// <summary>
    /// Backing field for _troopCount; CheckMarchEnable reads it directly.
    /// </summary>
    private int __troopCount;
    private Data data;


    #region Overrides

    /// <summary>
    /// Assumes orgParam is a Parameter; with any other type, the as cast gives null and the first
    /// field read throws.
    /// </summary>
    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);

        Parameter parameter = orgParam as Parameter;
        data.targetCityId = parameter.targetCityId;
        data.targetLocation = parameter.location;
        data.marchType = parameter.marchType;
        data.rallyId = parameter.rallyId;
        data.bossIndex = parameter.bossIndex;
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
		base.OnShow (orgParam);
        isClose = false;

        // A dragon at home defaults to joining; one already on a march is set not to join.
        if (PlayerData.inst.dragonData != null)
        {
            if (PlayerData.inst.dragonData.MarchId == 0)
            {
                data.isDragonIn = true;
            }
            else
            {
                data.isDragonIn = false;
            }
        }

        // Marks the coming refresh as the first, so FreshData resets the rally time and
        // FreshDialog runs its one-time popups; FreshDialog clears the flag at its end.
        data.isInit = true;
        FreshDialog(PlayerData.inst.cityId);


        if (data.marchType == MarchType.startRally)
        {
            LocalMarchCheckType type = GameEngine.Instance.marchSystem.CanRally(data.targetLocation);
            // A failed rally check shows a warning whose button returns to the previous dialog.
            // The return skips the city-change subscription, so the unsubscribe in OnHide then
            // removes nothing.
            if (type != LocalMarchCheckType.successed)
            {
                UIManager.inst.OpenPopup("SingleButtonPopup", new SingleButtonPopup.Parameter()
                {
                    title = Utils.XLAT("id_uppercase_warning"),
                    description = GameEngine.Instance.marchSystem.GetCheckTypeMsg(type),
                    buttonClickEvent = () =>
                    {
                        UIManager.inst.BackToPreDlg();
                    }
                });
                return;
            }
        }

		// Any city data change rebuilds the dialog; FreshDialog ignores ids other than the
		// player's city.
		DBManager.inst.DB_City.onDataChanged += FreshDialog;
	}

	public override void OnHide (UIControler.UIParameter orgParam)
	{
		base.OnHide (orgParam);

		// Pairs with the subscription in OnShow, so a hidden dialog stops rebuilding on city
		// changes.
		DBManager.inst.DB_City.onDataChanged -= FreshDialog;

        if (panel.dragonItem != null)
        {
            panel.dragonItem.Clear();
        }
        isClose = true;
	}

    #endregion

    /// <summary>
    /// Frshs the dialog.
    /// </summary>
	public void FreshDialog(long cityId)
	{
        // Only the player's own city drives this dialog; events for other city ids are dropped.
        if (cityId != PlayerData.inst.cityId)
            return;

        // These go through the property setters, which also update labels. The count shows 0/0 and
        // the march button is disabled until the auto-fill at the end recounts.
        _troopLoad = 0;
        _maxTroopCount = 0;
        _troopCount = 0;
        _marchTime = 0;

        // Sliders are rebuilt first and capacity second; both must be current before
        // OnQuickQueueButtonClick fills them below.
        SetupLocalInfo();
        FreshData();

        if (data.isInit)
        {
            // A rally start opens the wait-time popup once, at the index FreshData has just reset
            // to 0.
            if(data.marchType == MarchType.startRally || data.marchType == MarchType.startGveRally)
            {
                panel.timePopup.ShowPopup(data.setTimeIndex);
            }
            if (data.marchType == MarchType.reinforce)
            {
                panel.reinforcePopup.gameObject.SetActive(true);
                // The tile owner decides whose reinforcements are counted; the reply is handled by
                // OnReinforceDataFresh.
                TileData tile = PVPMapData.Instance.GetReferenceAt(data.targetLocation);
                if (tile != null)
                {
                    data.tileOwnerId = tile.OwnerID;
                }
                else
                {
                    data.tileOwnerId = 0;
                }
                Hashtable postData = new Hashtable();
                postData["uid"] = PlayerData.inst.uid;
                postData["opp_uid"] = data.tileOwnerId;
                MessageHub.inst.GetPortByAction("PVP:getReinforceList").SendRequest(postData, OnReinforceDataFresh, true);
            }
            else
            {
                panel.reinforcePopup.gameObject.SetActive(false);
            }
        }
        // Three dragon cases: no dragon shows 0/0; a dragon away on a march hides the panel and
        // shows 1/1; a dragon at home shows the selector and 1/1 or 0/1 depending on isDragonIn.
        if (PlayerData.inst.dragonData == null)
        {
            panel.dragonPanel.gameObject.SetActive(false);
            panel.noDragonPanel.gameObject.SetActive(true);
            panel.dragonCount.text = "0/0";
        }
        else if (PlayerData.inst.dragonData.MarchId != 0)
        {
            panel.dragonPanel.gameObject.SetActive(false);
            panel.noDragonPanel.gameObject.SetActive(true);
            panel.dragonCount.text = "1/1";
        }
        else
        {
            panel.dragonPanel.gameObject.SetActive(true);
            panel.noDragonPanel.gameObject.SetActive(false);
            panel.dragonCount.text = string.Format("{0}/1", data.isDragonIn ? "1" : "0");
            panel.dragonSelector.gameObject.SetActive(data.isDragonIn);
            DB.DragonData dragonData = PlayerData.inst.dragonData;
            if (panel.dragonItem != null)
            {
                panel.dragonItem.Refresh();
            }
            DragonInfo info = ConfigManager.inst.DB_ConfigDragon.GetDragonInfoByLevel(dragonData.Level);
        }
        // Runs after every rebuild. Because the sliders were just zeroed and _troopCount is 0, it
        // fills to capacity unless capacity is also 0, so manual slider changes are replaced on
        // each refresh.
        OnQuickQueueButtonClick();
        data.isInit = false;
    }


    /// <summary>
    /// Frshs the data.
    /// </summary>
    public void FreshData()
    {
        // Capacity starts from Benefit_Value_1 for the current stronghold level, run through the
        // calc_march_capacity benefit calculation.
        float baseValue = (float)ConfigManager.inst.DB_Building.GetData(string.Format("stronghold_{0}", PlayerData.inst.playerCityData.buildings.level_stronghold)).Benefit_Value_1;
        _maxTroopCount = (int)ConfigManager.inst.DB_BenefitCalc.GetFinalData(baseValue, "calc_march_capacity");

        // Dragon benefits for this march type add baseValue times each prop_march_capacity_value
        // bonus: a base of 1000 with a 0.1 bonus adds 100. They apply whenever dragon data exists,
        // whether or not isDragonIn is set.
        Dictionary<int, float> Benefits = GetBenefitsByType(data.marchType);
        if (Benefits != null)
        {
            var idEnumerator = Benefits.Keys.GetEnumerator();
            while (idEnumerator.MoveNext())
            {
                if (ConfigManager.inst.DB_Properties[idEnumerator.Current].ID == "prop_march_capacity_value")
                {
                    _maxTroopCount += (int)(baseValue * Benefits[idEnumerator.Current]);
                }
            }
        }

        // Capacity can't exceed the troops the city holds: capacity 5000 with 3200 troops gives
        // 3200.
        if (_maxTroopCount > PlayerData.inst.playerCityData.cityTroops.totalTroopsCount)
        {
            _maxTroopCount = (int)PlayerData.inst.playerCityData.cityTroops.totalTroopsCount;
        }

        switch (data.marchType)
        {
            case MarchType.startRally:
            case MarchType.startGveRally:
                // The first refresh after opening resets the rally wait to the first option.
                if (data.isInit)
                {
                    data.setTimeIndex = 0;
                }
                // Wait times picked in the popup are stored in data.setTimeIndex through
                // OnSetTime.
                panel.timePopup.onSetTime = OnSetTime;
                break;
            case MarchType.joinRally:
                panel.timePopup.Hide();
                break;
            default:
                panel.timePopup.Hide();
                break;
        }
    }

    /// <summary>
    /// On boost button click.
    /// </summary>
    public void OnBoostButtonClick()
    {
        BoostMenuDlg.BoostMenuDlgParameter param = new BoostMenuDlg.BoostMenuDlgParameter();
        UIManager.inst.OpenDlg("Boost/BoostMenu", param, true, true, true);
    }

    /// <summary>
    /// On quick queue button click.
    /// </summary>
	public void OnQuickQueueButtonClick()
	{
        // Works as a toggle. At full capacity it empties every slider; otherwise it tops up the
        // remaining capacity with the highest-power troops first.
        if (_troopCount == _maxTroopCount)
        {
            for (int i = 0; i < panel.troopSliders.Count; ++i)
            {
                panel.troopSliders[i].Zero();
            }
        }
        else
        {
            List<int> sortIndex = new List<int>(panel.troopSliders.Count);
            for (int i = 0; i < panel.troopSliders.Count; ++i)
            {
                sortIndex.Add(i);
            }
            // Sorts indices by Power, descending, because y is compared with x; troopSliders keeps
            // its Priority order.
            sortIndex.Sort((int x, int y) =>
            {
                return panel.troopSliders[y].troopInfo.Power.CompareTo(panel.troopSliders[x].troopInfo.Power);
            });

            int cur = 0;
            int max = 0;
            // Example: capacity 1000, current 0, and room of 600 then 800 in power order. The
            // first slider is maxed, leaving needFill at 400; the second then gets 400 added and
            // the loop stops.
            for(int needFill = _maxTroopCount - _troopCount,i = 0;i < sortIndex.Count && needFill > 0 ;i++)
            {
                cur = panel.troopSliders[sortIndex[i]].troopCount;
                max = panel.troopSliders[sortIndex[i]].troopMaxCount - panel.troopSliders[sortIndex[i]].troopCount;
                if(needFill > max)
                {
                    panel.troopSliders[sortIndex[i]].Max();
                    needFill -= max;
                }
                else
                {
                    panel.troopSliders[sortIndex[i]].troopCount += needFill;
                    needFill = 0;
                }
            }
        }

        // Recomputes totals and labels once all sliders are set; no particular slider id is
        // passed.
        OnTroopCountChanged(string.Empty);
	}

    public void OnSetTimeButtonClick()
    {
        panel.timePopup.ShowPopup(data.setTimeIndex);
    }

    /// <summary>
    /// On march button click.
    /// </summary>
    public void OnMarchButtonClick()
    {
        // Only sliders with troops are sent, keyed by troop ID; with nothing selected, no march
        // request is made.
        Hashtable troops = new Hashtable();
        for (int i = 0; i < panel.troopSliders.Count; ++i )
        {
            if (panel.troopSliders[i].troopCount > 0)
            {
                troops.Add(
                    panel.troopSliders[i].troopInfo.ID,
                    panel.troopSliders[i].troopCount
                    );
            }
        }
        if ( troops.Count > 0)
        {
            switch (data.marchType)
            {
                case MarchType.reinforce://Reinforce
                    GameEngine.Instance.marchSystem.StartReinforce(data.targetLocation, troops, data.isDragonIn, OnStartMarchCallback);
                    break;
                case MarchType.joinRally:
                    GameEngine.Instance.marchSystem.JoinRally(data.rallyId, troops, data.isDragonIn, OnStartMarchCallback);
                    break;
                case MarchType.startRally:
                    // setTimeIndex picks the wait from setTimeSecond: index 1 sends 900 seconds.
                    GameEngine.Instance.marchSystem.StartRally(data.targetLocation, troops, setTimeSecond[data.setTimeIndex], data.isDragonIn, OnStartMarchCallback);
                    break;
                case MarchType.startGveRally:
                    GameEngine.Instance.marchSystem.StartGvERally(data.targetLocation, data.bossIndex, troops, setTimeSecond[data.setTimeIndex], data.isDragonIn, OnStartMarchCallback);
                    break;
                default:
                    GameEngine.Instance.marchSystem.StartMarch(data.marchType, data.targetLocation, troops, data.isDragonIn, OnStartMarchCallback);
                    break;
            }
        }

    }

    /// <summary>
    /// On back button click.
    /// </summary>
    public void OnCancelReinforceButtonClick()
    {
        // Cancelling leaves the whole march dialog, unlike confirming, which only closes the
        // popup.
        UIManager.inst.BackToPreDlg();
    }

    public void OnReinforceButtonClick()
    {
        // Confirming only closes the reinforce info popup; the march itself is still sent by the
        // march button.
        panel.reinforcePopup.gameObject.SetActive(false);
    }
    /// <summary>
    /// On back button click.
    /// </summary>
    public void OnBackButtonClick()
    {
        UIManager.inst.BackToPreDlg();
    }

    /// <summary>
    /// On dragon click.
    /// </summary>
    public void OnDragonClick()
    {
        // With no dragon the click does nothing; otherwise the selection flips.
        if(PlayerData.inst.dragonData != null)
            SetDragon(!data.isDragonIn);
    }

    /// <summary>
    /// Sets the dragon.
    /// </summary>
    /// <param name="flag">If set to <c>true</c> flag.</param>
    private void SetDragon(bool flag)
    {
        // A full FreshDialog updates the dragon labels, but it also rebuilds the sliders and
        // re-runs the auto-fill.
        data.isDragonIn = flag;
        FreshDialog(PlayerData.inst.cityId);
    }

    /// <summary>
    /// Gets the benefits by type.
    /// </summary>
    /// <returns>The benefits by type.</returns>
    /// <param name="type">Type.</param>
    private Dictionary<int, float> GetBenefitsByType(MarchType type)
    {
        // Null means no capacity bonus. It is returned when there is no dragon or the type has no
        // benefit group; only cityAttack, gather, monsterAttack and reinforce map to one.
        if (PlayerData.inst == null || PlayerData.inst.dragonData == null)
            return null;

        switch (type)
        {
            case MarchType.cityAttack:
                return PlayerData.inst.dragonData.benefits.GetBenefits("attack");
            case MarchType.gather:
                return PlayerData.inst.dragonData.benefits.GetBenefits("gather");
            case MarchType.monsterAttack:
                return PlayerData.inst.dragonData.benefits.GetBenefits("attack_monster");
            case MarchType.reinforce:
                return PlayerData.inst.dragonData.benefits.GetBenefits("defend");
        }

        return null;
    }


    /// <summary>
    /// Gets or sets the _troop count.
    /// </summary>
    /// <value>The _troop count.</value>
    private int _troopCount
    {
        set
        {
            __troopCount = value;
            // Also rewrites the count label against the current capacity, for example 250/1000,
            // and re-evaluates the march button.
            panel.troopsCount.text = string.Format("{0}/{1}", value, _maxTroopCount);
            CheckMarchEnable();
        }
        get
        {
            return __troopCount;
        }
    }

    /// <summary>
    /// Sets the _troop load.
    /// </summary>
    /// <value>The _troop load.</value>
    private int _troopLoad
    {
        // Write-only: it updates the load label and stores nothing.
        set
        {
            panel.troopsLoad.text = value.ToString();
        }
    }

    /// <summary>
    /// Gets or sets the _march time.
    /// </summary>
    /// <value>The _march time.</value>
    private int _marchTime
    {
        set
        {
            // Write-only: it formats the value with Utils.FormatTime into the time label and
            // stores nothing.
            panel.marchTime.text = Utils.FormatTime(value, false);
        }
    }


    #region Init

    /// <summary>
    /// Setups the local info.
    /// </summary>
    private void SetupLocalInfo()
    {
        SetLocalTroopInfo();
    }

    #endregion

    #region Sync

    /// <summary>
    /// Checks the march enable.
    /// </summary>
    private void CheckMarchEnable()
    {
        // The march button is enabled whenever the selected total is nonzero.
        panel.BT_March.isEnabled = !(__troopCount == 0);
    }

    /// <summary>
    /// Sets the local troops info.
    /// </summary>
    private void SetLocalTroopInfo()
    {
        CityTroopsInfo allTroops = PlayerData.inst.playerCityData.cityTroops;
        var idEnumerator = allTroops.troops.Keys.GetEnumerator();
        Unit_StatisticsInfo troopConfig;

        // The per-type totals are cleared before recounting.
        for (int i = 0; i < 5; ++i)
        {
            unitsCount[i] = 0;
        }

        // Old sliders are detached before Destroy, which Unity applies only at the end of the
        // frame, so the table Reposition below does not lay them out.
        for (int i = 0; i < panel.troopSliders.Count; ++i)
        {
            panel.troopSliders[i].transform.parent = null;
            UnityEngine.GameObject.Destroy(panel.troopSliders[i].gameObject);
        }
        panel.troopSliders.Clear();

        while (idEnumerator.MoveNext())
        {
            if (allTroops.troops[idEnumerator.Current] <= 0)
                continue;

            troopConfig = ConfigManager.inst.DB_Unit_Statistics.GetData(idEnumerator.Current);
            // Only troop kinds with a config entry and a type index below 5 get a slider, which
            // matches the five entries of unitsCount.
            if(troopConfig != null && troopConfig.GetUnitTypeIndex() < 5)
            {
                GameObject obj = NGUITools.AddChild(panel.troopTable.gameObject, panel.troopSliderOrg.gameObject);
                obj.name = string.Format("{0}_{1}_{2}", troopConfig.GetUnitTypeIndex(), troopConfig.Priority, troopConfig.Troop_Class_ID);
                obj.SetActive(true);
                TroopSlider slider = obj.GetComponent<TroopSlider>();
                slider.troopMaxCount = allTroops.troops[idEnumerator.Current];
                // The + button runs the bar up to this count.
                slider.targetCount = slider.troopMaxCount;
                slider.troopInfo = troopConfig;
                // Zeroing happens before the handler is attached, so any change event it raises
                // doesn't reach OnTroopCountChanged.
                slider.Zero();

                slider.onValueChangeByType += OnTroopCountChanged;
                panel.troopSliders.Add(slider);

                // Moves the new slider backward to keep ascending Priority: priorities 1 and 3
                // plus a new 2 give [1,3,2], then one swap gives [1,2,3].
                for(int i=panel.troopSliders.Count-1;i>0;--i)
                {
                    if(panel.troopSliders[i].troopInfo.Priority < panel.troopSliders[i-1].troopInfo.Priority)
                    {
                        TroopSlider swap = panel.troopSliders[i];
                        panel.troopSliders[i] = panel.troopSliders[i-1];
                        panel.troopSliders[i-1] = swap;
                    }
                }
                
                unitsCount[troopConfig.GetUnitTypeIndex()] += slider.troopMaxCount;
            }
        }

        // A tile is visible only if its unit type has at least one troop.
        for(int i = 0; i < panel.troopSliderTiles.Length;++i)
        {
            panel.troopSliderTiles[i].gameObject.SetActive(unitsCount[i] != 0);
        }

        // Lays out the new sliders and scrolls back to the start.
        panel.troopTable.Reposition();
        panel.troopScrollView.ResetPosition();
    }
    #endregion

    #region Events

    /// <summary>
    /// Raises the troop count changed event.
    /// </summary>
    /// <param name="troopID">Troop ID.</param>
    private void OnTroopCountChanged(string troopID)
    {
        int totalTroops = 0;
        int tTotalTroops = 0;
        // Index of the slider whose id matches troopID; that slider is never reduced in the loop
        // below.
        int valueOverId = -1;
        for (int i = 0; i < panel.troopSliders.Count; ++i)
        {
            totalTroops += panel.troopSliders[i].troopCount;
        }
        tTotalTroops = totalTroops;

        // Over capacity, the excess comes from the other sliders in list order, so the slider just
        // moved keeps its value. With capacity 1000 and a total of 1200, 200 is taken from the
        // first other slider that can give it, and any slider with less is zeroed on the way.
        if (tTotalTroops > _maxTroopCount)
        {
            totalTroops -= _maxTroopCount;
            for (int i = 0; i < panel.troopSliders.Count; ++i)
            {
                if (panel.troopSliders[i].troopInfo.ID.CompareTo(troopID) != 0)
                {
                    if (panel.troopSliders[i].troopCount >= totalTroops)
                    {
                        panel.troopSliders[i].troopCount -= totalTroops;
                        totalTroops = 0;
                        break;
                    }
                    else
                    {
                        totalTroops -= panel.troopSliders[i].troopCount;
                        panel.troopSliders[i].Zero();
                    }
                }
                else
                {
                    valueOverId = i;
                }
            }

            // If the other sliders could not absorb the excess, they are all zero now, and the
            // moved slider is set to the full capacity.
            if (totalTroops > 0 && valueOverId >= 0 && valueOverId < panel.troopSliders.Count)
            {
                panel.troopSliders[valueOverId].troopCount = _maxTroopCount;
            }
            // After clamping, the reported total is the capacity.
            tTotalTroops = _maxTroopCount;
        }

        _troopCount = tTotalTroops;

        if (_troopCount != 0)
        {
            // how far
            int deltX = data.targetLocation.X - PlayerData.inst.playerCityData.cityLocation.X;
            int deltY = data.targetLocation.Y - PlayerData.inst.playerCityData.cityLocation.Y;
            int distance = (int)Mathf.Sqrt(deltX * deltX + deltY * deltY);

            // load and min speed of all troops
            int load = 0;
            // March speed is that of the slowest selected kind; kinds with zero count or zero
            // speed are skipped.
            float minSpeed = float.MaxValue;
            ConfigBenefitCalc.UnitFinalStruct fs;
            for (int i = 0; i < panel.troopSliders.Count; ++i)
            {
                fs = ConfigManager.inst.DB_BenefitCalc.GetUnitFinalData(panel.troopSliders[i].troopInfo.ID, ConfigBenefitCalc.UnitCalcType.Load | ConfigBenefitCalc.UnitCalcType.Speed);
                // Load sums each kind's per-unit load times its selected count, truncated per
                // kind.
                load += (int)(fs.load * panel.troopSliders[i].troopCount);
                if (panel.troopSliders[i].troopCount != 0 && fs.speed < minSpeed && fs.speed != 0)
                {
                    minSpeed = fs.speed;
                }
            }

            // Time is distance over the slowest speed: 50 cells at speed 2 gives 25. If no kind
            // qualified, minSpeed stays float.MaxValue and the result truncates to 0.
            _marchTime = minSpeed != 0 ? (int)(distance / minSpeed) : 0;
            _troopLoad = load;
        }
        else
        {
            // With nothing selected, the time label is set to 0 directly, not through the time
            // formatter.
            panel.marchTime.text = "0";
            _troopLoad = 0;
        }
    }

    private void OnSetTime(int timerIndex)
    {
        // Called by the time popup; the stored index is used when the rally is sent.
        data.setTimeIndex = timerIndex;
    }

    #endregion

    #region Network

    /// <summary>
    /// On start march callback.
    /// </summary>
    /// <param name="result">If set to <c>true</c> result.</param>
    /// <param name="orgData">Org data.</param>
    public void OnStartMarchCallback(bool result, object orgData)
    {
        // On success the dialog closes first. Then, in PVP mode, the map moves to the new march's
        // target, but only if the reply has a march_id and that march is already in the local
        // store.
        if (result)
        {
            UIManager.inst.CloseDlg();
            Hashtable ht;
            if (DatabaseTools.CheckAndParseOrgData(orgData, out ht))
            {
                if (ht["march_id"] == null)
                    return;
                long marchId = long.Parse(ht["march_id"].ToString());
                MarchData marchData = DBManager.inst.DB_March.Get(marchId);
                if (marchData == null || GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
                    return;

                PVPSystem.inst.Map.GotoLocation(marchData.targetLocation);
            }
        }
    }

    public void OnReinforceDataFresh(bool result,object orgData)
    {
        // Replies that arrive after OnHide are dropped, so hidden UI is not touched.
        if (isClose)
            return;
        long reinforce = 0;
        // On failure the count stays 0, but the embassy display below is still updated.
        if(result)
        {
            // Sums troops reinforcing the tile owner, first from other players' marches and then
            // from the player's own reinforce marches.
            for (int i = 0; i < DBManager.inst.DB_March.othersMarch.Count; ++i)
            {
                MarchData tMarch = DBManager.inst.DB_March.Get(DBManager.inst.DB_March.othersMarch[i]);
                if (tMarch != null && 
                    tMarch.targetUid == data.tileOwnerId && 
                    tMarch.type == MarchData.MarchType.reinforce &&
                    tMarch.state == MarchData.MarchState.reinforcing)
                {
                    reinforce += tMarch.troopsInfo.totalCount;
                }
            }
            List<long> marches = DBManager.inst.DB_March.GetOwnerListByType(MarchData.MarchType.reinforce);
            for (int i = 0; i < marches.Count; ++i)
            {
                MarchData tMarch = DBManager.inst.DB_March.Get(marches[i]);
                if (tMarch != null &&
                    tMarch.targetUid == data.tileOwnerId &&
                    tMarch.state == MarchData.MarchState.reinforcing)
                {
                    reinforce += tMarch.troopsInfo.totalCount;
                }
            }
        }
        CityData city;
        // Uses the tile owner's city when an owner is known, otherwise the target city id from the
        // parameter.
        if (data.tileOwnerId != 0)
        {
            city = DBManager.inst.DB_City.GetByUid(data.tileOwnerId);
        }
        else
        {
            city = DBManager.inst.DB_City.Get(data.targetCityId);
        }
        BuildingInfo embassyInfo = ConfigManager.inst.DB_Building.GetData("embassy", city.buildings.level_embassy);
        // Reinforcing needs an embassy; Benefit_Value_1 for its level is the capacity in the count
        // label and the divisor for the progress bar.
        if (city.buildings.level_embassy > 0)
        {
            panel.reinforceContainer.gameObject.SetActive(true);
            panel.noEmbassyWarning.gameObject.SetActive(false);
            panel.BT_reinforce.isEnabled = true;
            panel.reinforceCount.text = string.Format("{0}/{1}", Utils.ConvertNumberToNormalString(reinforce), Utils.ConvertNumberToNormalString((int)embassyInfo.Benefit_Value_1));
            panel.reinforceProgress.value = (float)(reinforce / embassyInfo.Benefit_Value_1);
        }
        else
        {
            // Without an embassy, the count is hidden, a warning is shown and the confirm button
            // is disabled.
            panel.reinforceContainer.gameObject.SetActive(false);
            panel.noEmbassyWarning.gameObject.SetActive(true);
            panel.BT_reinforce.isEnabled = false;
        }
    }
    #endregion
}
