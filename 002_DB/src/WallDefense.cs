/*
 * City wall dialog that focuses the camera on the walls building and recomputes the wall's defense
 * status from city data and game config every frame. It works out whether the wall is burning,
 * below maximum, or still cooling down from the last increase. These flags drive the labels,
 * slider, colors and buttons. The extinguish and increase buttons send city requests that carry
 * only the city id.
 */
using UnityEngine;
using System.Collections;
using System;
using I2.Loc;
using DB;
using UI;

public class WallDefense : Dialog
{
    public UIWidget AlignTarget;

    public UIButton m_Extinguish;
    public UIButton m_IncreaseDefense;
    public GameObject m_CoolDown;

    public UISlider m_Slider;
    public UILabel m_DefenseLabel;
    public UILabel m_TipLabel;
    public UILabel m_BurnLabel;
    public UILabel m_IncreaseLabel;
    public UILabel m_CoolDownTimer;

    public GameObject m_BottomNode;
    public UISprite m_SliderBar;
    public TweenAlpha m_TweenAlpha;

    public float ZoomFocusDis = 400;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        BuildingController buildingController = CitadelSystem.inst.GetBuildingByType("walls");
        // ZoomFocusDis is the distance used when centering the walls building against AlignTarget.
        CitadelSystem.inst.FocusConstructionBuilding(buildingController.gameObject, AlignTarget, ZoomFocusDis);
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }

    public void OnExtinguish()
    {
        CityData cityData = PlayerData.inst.playerCityData;
        Hashtable postData = new Hashtable();
        postData["city_id"] = cityData.cityId;
        MessageHub.inst.GetPortByAction("City:outfire").SendRequest(postData, null, true);
    }

    public void OnIncrease()
    {
        CityData cityData = PlayerData.inst.playerCityData;
        Hashtable postData = new Hashtable();
        postData["city_id"] = cityData.cityId;
        MessageHub.inst.GetPortByAction("City:addCityDefenseValue").SendRequest(postData, null, true);
    }

    void UpdateUI()
    {
        GameConfigInfo burnSpeedInfo = ConfigManager.inst.DB_GameConfig.GetData("burning_speed");
        GameConfigInfo burnSpeedPercentInfo = ConfigManager.inst.DB_GameConfig.GetData("burning_speed_percent");
        GameConfigInfo cdInfo = ConfigManager.inst.DB_GameConfig.GetData("increase_city_defense_period");
        CityData cityData = PlayerData.inst.playerCityData;

        double maxDefense = Utils.GetWallDefenceLimit();
        double currentDefense = cityData.defenseValue;
        int outfireTime = cityData.outfireTime;

        // burning_speed_percent falls back to 0 when absent.
        double burnSpeedPercent = burnSpeedPercentInfo != null ? burnSpeedPercentInfo.Value : 0;

        // Inside another alliance's fortress zone, the base speed is scaled up by the percent, so
        // 60 with 0.5 gives 90.
        double burnSpeed = AllianceBuildUtils.InOtherAllianceFortressZone ? (burnSpeedInfo.ValueInt * (1 + burnSpeedPercent)) : burnSpeedInfo.ValueInt;
        // For example, 90 / 60 gives 1.5 per second.
        double burnPerSecond = burnSpeed / 60;
        int cdTime = (int)cdInfo.Value;
        int sinceLastAdd = NetServerTime.inst.ServerTimestamp - cityData.lastCityDefenseTime;

        bool notFull = currentDefense < maxDefense;
        // True once the configured period has passed since the last increase. With a period of 300
        // and 120 seconds elapsed, it is false.
        bool isCoolDown = sinceLastAdd >= cdTime;

        double progress = currentDefense;


        // Seconds until the fire ends. Zero or less means the wall is not burning.
        int burningLeftSeconds = outfireTime - NetServerTime.inst.ServerTimestamp;
        bool isBurning = burningLeftSeconds > 0;

        // The bottom controls appear only when the wall is burning or below maximum.
        m_BottomNode.SetActive(isBurning || notFull);

        if (isBurning || notFull)
        {
            m_SliderBar.color = Color.red;
            m_TweenAlpha.enabled = true;
        }
        else
        {
            // Dividing bytes 56, 187 and 252 by 255 gives Unity's 0 to 1 color channels.
            m_SliderBar.color = new Color(56f / 255f, 187f / 255f, 252f / 255f);
            m_TweenAlpha.enabled = false;
        }


        if (isBurning)
        {
            // Adds the burn still to come to the current defense. For example, 1000 with 30
            // seconds left at 1.5 per second gives 1045, which is then clamped between 0 and max.
            double totalBurn = burningLeftSeconds * burnPerSecond;

            progress = currentDefense + totalBurn;

            progress = Math.Min(progress, maxDefense);
            progress = Math.Max(0, progress);

            m_TipLabel.text = ScriptLocalization.Get("walls_defense_status_burning", false);
            m_TipLabel.color = Color.red;

            m_BurnLabel.text = string.Format(ScriptLocalization.Get("walls_defense_burning_description", false),Utils.FormatTime(burningLeftSeconds,false));
            // Adding 0.5 before the int cast rounds positive speeds to the nearest whole number,
            // so 89.6 shows 90.
            m_IncreaseLabel.text = string.Format(ScriptLocalization.Get("walls_defense_increase_defense_loss_description", false), ((int)(burnSpeed + 0.5)).ToString());
        }
        else if (notFull)
        {
            m_TipLabel.text = ScriptLocalization.Get("walls_defense_status_repair", false);
            m_TipLabel.color = Color.yellow;

            m_BurnLabel.text = ScriptLocalization.Get("walls_defense_not_burning_description", false);
            m_IncreaseLabel.text = ScriptLocalization.Get("walls_defense_increase_defense_description", false);
        }
        else
        {
            m_TipLabel.text = ScriptLocalization.Get("walls_defense_status_intact", false);
            m_TipLabel.color = Color.green;

            m_BurnLabel.text = ScriptLocalization.Get("walls_defense_not_burning_description", false);
            m_IncreaseLabel.text = ScriptLocalization.Get("walls_defense_increase_defense_description", false);
        }

        m_Extinguish.isEnabled = isBurning;
        // The increase button appears when the wall is full or the cooldown is over, but it can be
        // pressed only when not full. Otherwise the cooldown node takes its place.
        m_IncreaseDefense.gameObject.SetActive(!notFull || isCoolDown);
        m_IncreaseDefense.isEnabled = notFull;

        m_CoolDown.SetActive(notFull && !isCoolDown);
        // Shows the remaining cooldown: a period of 300 with 120 elapsed shows 180 seconds. It is
        // written even while the node is hidden.
        m_CoolDownTimer.text = Utils.FormatTime((int)(cdTime - sinceLastAdd),false);

        // With a maximum of 5000, progress 1045 fills the slider to about 0.209.
        m_Slider.value = (float)(progress / maxDefense);
        // Both values are truncated to int before thousands formatting.
        m_DefenseLabel.text = string.Format(ScriptLocalization.Get("id_uppercase_city_defense", false)+": {0}/{1}", Utils.FormatThousands(((int)progress).ToString()),Utils.FormatThousands(((int)maxDefense).ToString()));

    }
    /// <summary>
    /// Refreshes every frame so the timers and burn progress follow server time.
    /// </summary>
    void Update()
    {
        UpdateUI();
    }

}
