/*
 * Popup for sending food, wood, ore and silver to another city, limited by a total load cap.
 * OnShow reads unlock levels and per-unit load weights from game config, hides resources that
 * either stronghold has not unlocked, and resets all four amounts. Sliders, text inputs and the
 * +/- buttons all go through SetResourceAmount. It clamps the amount by the load left free and by
 * the player's stock, writes the result back to the label, slider and input, and redraws the
 * totals in UpdateUI. Send is enabled while any amount is non-zero, and it passes the four amounts
 * to the march system.
 */
using System;
using System.Collections;
using DB;
using UI;
using UnityEngine;

public class AllianceSendResources : Popup
{
    /// <summary>
    /// Uid is the target city, looked up in DB_City. TaxPercent is a fraction applied to each
    /// amount, so 0.1 shows as 10%. MaxResourceLoad is the cap that slider positions and free load
    /// are measured against.
    /// </summary>
    public class Parameter : Popup.PopupParameter
    {
        public long Uid;
        public double TaxPercent;
        public int MaxResourceLoad;
        public Coordinate TargetLocation;
    }

    /// <summary>
    /// The arrays below are indexed by CityResourceInfo.ResourceType cast to int, in the order 0
    /// food, 1 wood, 2 ore, 3 silver. The config keys, the callbacks and the send payload all use
    /// this order.
    /// </summary>
    private const int RESOURCE_COUNT = 4;
    [SerializeField] private Transform[] m_ResourcesContainer;
    [SerializeField] private UILabel[] m_Resources;
    [SerializeField] private Transform[] m_SlidersContainer;
    [SerializeField] private UISlider[] m_Sliders;
    [SerializeField] private UIInput[] m_Inputs;
    [SerializeField] private UILabel m_SendTime;
    [SerializeField] private UILabel m_TaxRatePercent;
    [SerializeField] private UILabel m_TaxRateAmount;
    [SerializeField] private UILabel m_ResourcesLoad;
    [SerializeField] private UIButton m_SendButton;

    private Parameter m_Parameter;
    /// <summary>
    /// Current amount per resource, always stored after clamping by SetResourceAmount.
    /// </summary>
    private int[] m_Amounts = new int[RESOURCE_COUNT];
    /// <summary>
    /// Load per unit of each resource, read from game config in OnShow.
    /// </summary>
    private double[] m_Weights = new double[RESOURCE_COUNT];
    /// <summary>
    /// Slider handlers kept by index, so they can be re-added after a slider's onChange list is
    /// cleared while code moves that slider.
    /// </summary>
    private EventDelegate.Callback[] m_Callbacks = new EventDelegate.Callback[RESOURCE_COUNT];

    /// <summary>
    /// One tween shared by all four resources. Each press handler points it at one slider before
    /// playing it, and OnBtnUp stops it.
    /// </summary>
    private ProgressBarTweenProxy proxy = new ProgressBarTweenProxy();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        m_Parameter = orgParam as Parameter;

        CityData cityData = DBManager.inst.DB_City.GetByUid(m_Parameter.Uid);
        // Level 1 is used when the target city is not in the local DB.
        int targetStrongHoldLevel = 1;
        if (cityData != null)
        {
            targetStrongHoldLevel = cityData.level;
        }

        for (int i = 0; i < (int)RESOURCE_COUNT; i++)
        {
            m_Amounts[i] = 0;
        }

        // Fallback unlock levels, used only when the matching config key is missing.
        int menuFoodLevel = 0;
        int menuWoodLevel = 0;
        int menuOreLevel = 10;
        int menuSilverLevel = 15;
        GameConfigInfo gameConfig = ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_food");
        if (gameConfig != null)
        {
            menuFoodLevel = gameConfig.ValueInt;
        }
        gameConfig = ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_wood");
        if (gameConfig != null)
        {
            menuWoodLevel = gameConfig.ValueInt;
        }
        gameConfig = ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_ore");
        if (gameConfig != null)
        {
            menuOreLevel = gameConfig.ValueInt;
        }
        gameConfig = ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_silver");
        if (gameConfig != null)
        {
            menuSilverLevel = gameConfig.ValueInt;
        }

        gameConfig = ConfigManager.inst.DB_GameConfig.GetData("food_load");
        if (gameConfig != null)
        {
            m_Weights[0] = gameConfig.Value;
        }
        gameConfig = ConfigManager.inst.DB_GameConfig.GetData("wood_load");
        if (gameConfig != null)
        {
            m_Weights[1] = gameConfig.Value;
        }
        gameConfig = ConfigManager.inst.DB_GameConfig.GetData("ore_load");
        if (gameConfig != null)
        {
            m_Weights[2] = gameConfig.Value;
        }
        gameConfig = ConfigManager.inst.DB_GameConfig.GetData("silver_load");
        if (gameConfig != null)
        {
            m_Weights[3] = gameConfig.Value;
        }

        // A resource is offered only when both the sender's and the target's stronghold reach its
        // unlock level. For example, with ore unlocking at 10, a sender at 12 and a target at 8
        // cannot trade ore.
        m_ResourcesContainer[0].gameObject.SetActive(PlayerData.inst.CityData.mStronghold.mLevel >= menuFoodLevel && targetStrongHoldLevel >= menuFoodLevel);
        m_ResourcesContainer[1].gameObject.SetActive(PlayerData.inst.CityData.mStronghold.mLevel >= menuWoodLevel && targetStrongHoldLevel >= menuWoodLevel);
        m_ResourcesContainer[2].gameObject.SetActive(PlayerData.inst.CityData.mStronghold.mLevel >= menuOreLevel && targetStrongHoldLevel >= menuOreLevel);
        m_ResourcesContainer[3].gameObject.SetActive(PlayerData.inst.CityData.mStronghold.mLevel >= menuSilverLevel && targetStrongHoldLevel >= menuSilverLevel);

        m_SlidersContainer[0].gameObject.SetActive(PlayerData.inst.CityData.mStronghold.mLevel >= menuFoodLevel && targetStrongHoldLevel >= menuFoodLevel);
        m_SlidersContainer[1].gameObject.SetActive(PlayerData.inst.CityData.mStronghold.mLevel >= menuWoodLevel && targetStrongHoldLevel >= menuWoodLevel);
        m_SlidersContainer[2].gameObject.SetActive(PlayerData.inst.CityData.mStronghold.mLevel >= menuOreLevel && targetStrongHoldLevel >= menuOreLevel);
        m_SlidersContainer[3].gameObject.SetActive(PlayerData.inst.CityData.mStronghold.mLevel >= menuSilverLevel && targetStrongHoldLevel >= menuSilverLevel);

        m_Callbacks[0] = OnFoodSliderChanged;
        m_Callbacks[1] = OnWoodSliderChanged;
        m_Callbacks[2] = OnOreSliderChanged;
        m_Callbacks[3] = OnSilverSliderChanged;

        // The zeroed amounts go through SetResourceAmount so every label, slider, input and the
        // totals are redrawn for this showing.
        for (int i = 0; i < RESOURCE_COUNT; i++)
        {
            SetResourceAmount((CityResourceInfo.ResourceType)i, m_Amounts[i]);
        }
    }

    public void OnClosePressed()
    {
        UIManager.inst.ClosePopup(ID, null);
    }

    /// <summary>
    /// Polled each frame, so the button also reflects changes made by the slider tween.
    /// </summary>
    void Update()
    {
        m_SendButton.isEnabled = CanTrade();
    }

    /// <summary>
    /// Returns true as soon as any amount is non-zero. Hidden resources stay at 0 because OnShow
    /// zeroes all four.
    /// </summary>
    bool CanTrade()
    {
        for (int i = 0; i < RESOURCE_COUNT; i++)
        {
            if (m_Amounts[i] != 0)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Recomputes total load and tax from all four amounts, truncating each term to int before
    /// summing. For example, 333 units at weight 1.5 adds 499 load, and at tax 0.1 adds 33 tax.
    /// </summary>
    void UpdateUI()
    {
        int load = 0;
        int tax = 0;
        for (int i = 0; i < RESOURCE_COUNT; i++)
        {
            load += (int)(m_Amounts[i] * m_Weights[i]);
            tax += (int)(m_Amounts[i] * m_Parameter.TaxPercent);
        }

        m_TaxRatePercent.text = I2.Loc.ScriptLocalization.Get("alliance_trade_uppercase_tax", false) + " " +
                                (m_Parameter.TaxPercent * 100).ToString() + "%:";
        m_TaxRateAmount.text = Utils.FormatThousands(tax.ToString());

        m_ResourcesLoad.text = string.Format("{0}/{1}", Utils.FormatThousands(load.ToString()),
            Utils.FormatThousands(m_Parameter.MaxResourceLoad.ToString()));

        // Send time depends only on the two city locations, not on the amounts chosen.
        m_SendTime.text = Utils.FormatTime(MarchData.CalcTradeTime(PlayerData.inst.CityData.Location, m_Parameter.TargetLocation), false);
    }

    /// <summary>
    /// Load still free for one resource: MaxResourceLoad minus the load of the other three, so this
    /// resource may use whatever they leave. For example, with a cap of 1000, wood 200 at weight 1
    /// and ore 100 at weight 2 leave 600 for food.
    /// </summary>
    private int GetLeftLoad(CityResourceInfo.ResourceType resourceType)
    {
        int load = 0;
        for (int i = 0; i < RESOURCE_COUNT; i++)
        {
            if (i == (int)resourceType)
                continue;

            load += (int)(m_Amounts[i] * m_Weights[i]);
        }

        return m_Parameter.MaxResourceLoad - load;
    }

    /// <summary>
    /// Turns the slider position, a fraction of the whole cap, into a unit count as value × cap ÷
    /// weight, rounded. For example, 0.5 of a 1000 cap at weight 2 asks for 250 units, which
    /// SetResourceAmount then clamps.
    /// </summary>
    void OnSliderChanged(CityResourceInfo.ResourceType resourceType)
    {
        int i = (int)resourceType;

        int maxResourceLoad = m_Parameter.MaxResourceLoad;
        int newValue = (int)Math.Round(m_Sliders[i].value * maxResourceLoad / m_Weights[(int)resourceType]);

        SetResourceAmount(resourceType, newValue);
    }

    void OnInputChanged(CityResourceInfo.ResourceType resourceType)
    {
        int i = (int)resourceType;

        int newValue = 0;
        // TryParse yields 0 on unparsable text, so clearing the field or typing letters sets the
        // amount to zero.
        int.TryParse(m_Inputs[i].value, out newValue);

        // The slider callback is detached while SetResourceAmount moves the slider, so the amount
        // is not re-derived from the rounded slider position. It is re-added afterwards.
        m_Sliders[i].onChange.Clear();
        SetResourceAmount(resourceType, newValue);
        m_Sliders[i].onChange.Add(new EventDelegate(m_Callbacks[i]));
    }

    /// <summary>
    /// Clamps the request to the range from 0 to the smaller of what the free load can carry and
    /// what the city holds. For example, a request of 900 with 600 load free at weight 2 and 500 in
    /// stock gives min(900, 300, 500) = 300. The clamped value is then mirrored to the label,
    /// slider and input.
    /// </summary>
    void SetResourceAmount(CityResourceInfo.ResourceType resourceType, int newValue)
    {
        int maxResourceLoad = m_Parameter.MaxResourceLoad;
        int leftLoad = GetLeftLoad(resourceType);
        var resources = PlayerData.inst.playerCityData.resources;
        var maxMaterial = (int)resources.GetCurrentResource(resourceType);

        int i = (int)resourceType;
        m_Amounts[i] = newValue;

        m_Amounts[i] = Math.Max(0, Math.Min(Math.Min(m_Amounts[i], (int)(leftLoad / m_Weights[i])), (int)maxMaterial));

        m_Resources[i].text = string.Format("{0}/{1}", Utils.FormatShortThousands(m_Amounts[i]),
            Utils.FormatShortThousands((int)maxMaterial));
        // The slider shows this resource's share of the whole cap, not of the free load, so 300
        // units at weight 2 on a 1000 cap sit at 0.6.
        m_Sliders[i].value = (float)(m_Amounts[i] * m_Weights[i]) / maxResourceLoad;
        m_Inputs[i].value = m_Amounts[i].ToString();

        // With no stock the amount is forced to 0, and the Send button state is refreshed here at
        // once instead of waiting for Update.
        if (maxMaterial == 0)
        {
            m_SendButton.isEnabled = CanTrade();
        }

        UpdateUI();
    }

    /// <summary>
    /// Fraction of the whole cap still free for this resource. The increase tween uses it as its
    /// limit; for example, 600 free of 1000 gives 0.6.
    /// </summary>
    float GetLeftValue(CityResourceInfo.ResourceType resourceType)
    {
        int maxResourceLoad = m_Parameter.MaxResourceLoad;
        int leftLoad = GetLeftLoad(resourceType);
        var resources = PlayerData.inst.playerCityData.resources;
        var maxMaterial = (int)resources.GetCurrentResource(resourceType);

        float leftValue = (float)leftLoad / (float)maxResourceLoad;

        return leftValue;
    }

    /// <summary>
    /// These slider, input and button handlers are bound per resource and only fix which resource
    /// type the shared logic receives.
    /// </summary>
    public void OnFoodSliderChanged()
    {
        OnSliderChanged(CityResourceInfo.ResourceType.FOOD);
    }

    public void OnWoodSliderChanged()
    {
        OnSliderChanged(CityResourceInfo.ResourceType.WOOD);
    }

    public void OnOreSliderChanged()
    {
        OnSliderChanged(CityResourceInfo.ResourceType.ORE);
    }

    public void OnSilverSliderChanged()
    {
        OnSliderChanged(CityResourceInfo.ResourceType.SILVER);
    }

    public void FoodInputChanged()
    {
        OnInputChanged(CityResourceInfo.ResourceType.FOOD);
    }

    public void WoodInputChanged()
    {
        OnInputChanged(CityResourceInfo.ResourceType.WOOD);
    }

    public void OreInputChanged()
    {
        OnInputChanged(CityResourceInfo.ResourceType.ORE);
    }

    public void SilverInputChanged()
    {
        OnInputChanged(CityResourceInfo.ResourceType.SILVER);
    }

    /// <summary>
    /// Steps the amount by one unit; a step below 0 is clamped back to 0 by SetResourceAmount. The
    /// slider callback is detached for the same reason as in OnInputChanged.
    /// </summary>
    private void OnDecButtonClick(CityResourceInfo.ResourceType resourceType)
    {
        int i = (int)resourceType;

        m_Sliders[i].onChange.Clear();
        SetResourceAmount(resourceType, m_Amounts[i] - 1);
        m_Sliders[i].onChange.Add(new EventDelegate(m_Callbacks[i]));
    }

    private void OnIncButtonClick(CityResourceInfo.ResourceType resourceType)
    {
        int i = (int)resourceType;

        m_Sliders[i].onChange.Clear();
        SetResourceAmount(resourceType, m_Amounts[i] + 1);
        m_Sliders[i].onChange.Add(new EventDelegate(m_Callbacks[i]));
    }

    /// <summary>
    /// Points the shared proxy at this resource's slider, with the cap and the weight cast to int,
    /// and plays it upward, limited by the free fraction from GetLeftValue.
    /// </summary>
    private void OnIncButtonDown(CityResourceInfo.ResourceType resourceType)
    {
        int i = (int)resourceType;
        proxy.Slider = m_Sliders[i];
        proxy.MaxSize = m_Parameter.MaxResourceLoad;
        proxy.BaseValue = (int)m_Weights[i];

        proxy.Play(1, GetLeftValue(resourceType));
    }

    private void OnDecButtonDown(CityResourceInfo.ResourceType resourceType)
    {
        int i = (int)resourceType;
        proxy.Slider = m_Sliders[i];
        proxy.MaxSize = m_Parameter.MaxResourceLoad;
        proxy.BaseValue = (int)m_Weights[i];

        proxy.Play(-1, -1);
    }

    /// <summary>
    /// Both the increase and decrease press-release events arrive here through OnBtnUp and stop
    /// whichever tween is running.
    /// </summary>
    private void OnDecButtonUp()
    {
        proxy.Stop();
    }

    public void OnFoodDescBtnDown()
    {
        OnDecButtonDown(CityResourceInfo.ResourceType.FOOD);
    }

    public void OnWoodDescBtnDown()
    {
        OnDecButtonDown(CityResourceInfo.ResourceType.WOOD);
    }

    public void OnOreDescBtnDown()
    {
        OnDecButtonDown(CityResourceInfo.ResourceType.ORE);
    }

    public void OnSilverDescBtnDown()
    {
        OnDecButtonDown(CityResourceInfo.ResourceType.SILVER);
    }

    public void OnFoodIncBtnDown()
    {
        OnIncButtonDown(CityResourceInfo.ResourceType.FOOD);
    }

    public void OnWoodIncBtnDown()
    {
        OnIncButtonDown(CityResourceInfo.ResourceType.WOOD);
    }

    public void OnOreIncBtnDown()
    {
        OnIncButtonDown(CityResourceInfo.ResourceType.ORE);
    }

    public void OnSilverIncBtnDown()
    {
        OnIncButtonDown(CityResourceInfo.ResourceType.SILVER);
    }

    public void OnBtnUp()
    {
        OnDecButtonUp();
    }

    public void OnFoodDecBtn()
    {
        OnDecButtonClick(CityResourceInfo.ResourceType.FOOD);
    }

    public void OnFoodIncBtn()
    {
        OnIncButtonClick(CityResourceInfo.ResourceType.FOOD);
    }

    public void OnWoodDecBtn()
    {
        OnDecButtonClick(CityResourceInfo.ResourceType.WOOD);
    }

    public void OnWoodIncBtn()
    {
        OnIncButtonClick(CityResourceInfo.ResourceType.WOOD);
    }

    public void OnOreDecBtn()
    {
        OnDecButtonClick(CityResourceInfo.ResourceType.ORE);
    }

    public void OnOreIncBtn()
    {
        OnIncButtonClick(CityResourceInfo.ResourceType.ORE);
    }

    public void OnSilverDecBtn()
    {
        OnDecButtonClick(CityResourceInfo.ResourceType.SILVER);
    }

    public void OnSilverIncBtn()
    {
        OnIncButtonClick(CityResourceInfo.ResourceType.SILVER);
    }

    /// <summary>
    /// Sends the four clamped amounts, keyed by resource name, to the target uid. HelpCallback
    /// closes the popup without checking the result.
    /// </summary>
    public void OnSendBtnPressed()
    {
        var parameters = new Hashtable();
        parameters["food"] = m_Amounts[0];
        parameters["wood"] = m_Amounts[1];
        parameters["ore"] = m_Amounts[2];
        parameters["silver"] = m_Amounts[3];

        GameEngine.Instance.marchSystem.StartTrade(m_Parameter.Uid, parameters, HelpCallback);
    }

    void HelpCallback(bool ret, object data)
    {
        OnClosePressed();
    }
}
