/*
 * Shows one tendency skill icon, marked active when its boost ID matches the dragon's current
 * tendency skill ID from DragonUtils. A click opens the tendency skills popup at this item's
 * Index.
 */
using UnityEngine;
using UI;

public class DragonTendencySkillItemRenderer : MonoBehaviour {

    public UITexture m_SkillIcon;
    public GameObject m_Active;
    public GameObject m_Inactive;

    public int Index = 0;
    private ConfigDragonTendencyBoostInfo m_DragonTendencyBoost;
    private DB.DragonData m_DragonData;
    /// <summary>
    /// Storing both values and redrawing at once means the active marker reflects the dragon data
    /// passed here, not live data.
    /// </summary>
    public void SetData(ConfigDragonTendencyBoostInfo dragonTendencyBoost, DB.DragonData dragonData)
    {
        m_DragonTendencyBoost = dragonTendencyBoost;
        m_DragonData = dragonData;
        UpdateUI();
    }
    public DB.DragonData dragonData
    {
        get{ return m_DragonData; }
    }
    public ConfigDragonTendencyBoostInfo tendencyBoost
    {
        get { return m_DragonTendencyBoost; }
    }
    private void UpdateUI()
    {
        BuilderFactory.Instance.HandyBuild(m_SkillIcon, m_DragonTendencyBoost.IconPath, null);

        var currentSkillId = DragonUtils.GetDragonTendencySkillID(m_DragonData);
        var active = m_DragonTendencyBoost.ID == currentSkillId;
        m_Active.SetActive(active);
        m_Inactive.SetActive(!active);

    }
    /// <summary>
    /// The popup receives the player's current dragon data rather than the stored copy, and starts
    /// at Index as set by the bar.
    /// </summary>
    public void OnClicked()
    {
        DragonTendencySkillsPopup.Parameter param = new DragonTendencySkillsPopup.Parameter();
        param.dragonData = PlayerData.inst.dragonData;
        param.startIndex = Index;
        UIManager.inst.OpenPopup("Dragon/DragonTendencySkillsPopup", param);
    }
}
