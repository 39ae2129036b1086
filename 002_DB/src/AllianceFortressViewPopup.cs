/*
 * Builds a scrolling list of fortress effects when the popup opens: a burning entry from the game
 * config first, then one entry for each benefit of the alliance's current level. Each entry is a
 * clone of m_BenefitItemPrefab under m_Grid and is recorded in m_ItemList so that OnClose can
 * destroy it. OnOpen expects an AllianceFortressViewPopup.Parameter that carries the alliance id.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using UnityEngine;
using UI;
using DB;
using I2.Loc;
#endregion

/// <summary>
/// The Alliance fortress view popup. Use to show the global effects of each level.
/// </summary>
public class AllianceFortressViewPopup : Popup
{
    #region Subclasses

    /// <summary>
    /// AllianceFortressViewPopup's Parameter.
    /// </summary>
    public class Parameter : Popup.PopupParameter
    {
        public long allianceId;
    }

    #endregion

    #region Private Members
    public UIScrollView m_ScrollView;
    public UIGrid m_Grid;
    public GameObject m_BenefitItemPrefab;

    Parameter m_Parameter;
    List<AllianceFortressBenefitRenderer> m_ItemList = new List<AllianceFortressBenefitRenderer>();
    #endregion

    #region Override Methods
    /// <summary>
    /// orgParam must be a Parameter, because the as cast yields null for any other type and
    /// UpdateUI reads m_Parameter.allianceId.
    /// </summary>
    public override void OnOpen(UIControler.UIParameter orgParam = null)
    {
        base.OnOpen(orgParam);
        m_Parameter = orgParam as Parameter;
        UpdateUI();
    }

    public override void OnClose(UIControler.UIParameter orgParam = null)
    {
        base.OnClose(orgParam);
        ClearData();
    }
    #endregion

    #region Interface Methods
    public void OnCloseButtonPressed()
    {
        UIManager.inst.ClosePopup(ID);
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// The burning entry is added first; if the alliance is not in the local DB, only that entry
    /// appears. The grid and scroll view are reset after all items exist.
    /// </summary>
    void UpdateUI()
    {
        AddWallFireDebuf();
        DB.AllianceData allianceData = DBManager.inst.DB_Alliance.Get(m_Parameter.allianceId);
        if (allianceData != null)
        {
            Alliance_LevelInfo levelData = ConfigManager.inst.DB_Alliance_Level.GetDataByLevel(allianceData.allianceLevel);
            List<Benefits.BenefitValuePair> buffs = levelData.benefit.GetBenefitsPairs();
            foreach (Benefits.BenefitValuePair buff in buffs)
            {
                AddBenefit(buff);
            }
        }
        m_Grid.Reposition();
        m_ScrollView.ResetPosition();
    }

    void ClearData()
    {
        for (int i = 0, max = m_ItemList.Count; i < max; ++i)
        {
            AllianceFortressBenefitRenderer item = m_ItemList[i];
            // Unparenting first takes the item out of the grid at once, because Destroy only
            // removes the object at the end of the frame.
            item.transform.parent = null;
            UnityEngine.Object.Destroy(item.gameObject);
        }
        m_ItemList.Clear();
    }

    void AddBenefit(Benefits.BenefitValuePair pair)
    {           
        PropertyDefinition pd = ConfigManager.inst.DB_Properties[pair.internalID];
        string name = pd.Name;
        // The description is the formatted benefit value, a space, then the property name.
        string description = Utils.GetBenefitValueString (pair.type, pair.value) + " " + name;
        GameObject go = Utils.DuplicateGOB(m_BenefitItemPrefab, m_Grid.transform);
        go.SetActive(true);
        go.transform.localScale = Vector3.one;
        AllianceFortressBenefitRenderer item = go.GetComponent<AllianceFortressBenefitRenderer>();
        item.SetData(name, description, pd.ImagePath);
        m_ItemList.Add(item);
    }

    void AddWallFireDebuf()
    {
        GameConfigInfo globalBurningConfig = ConfigManager.inst.DB_GameConfig.GetData("burning_speed_percent");
        double burningSpeedPercent = globalBurningConfig.Value;
        string name = ScriptLocalization.Get("alliance_fort_features_alliance_burning_name", false);
        // The config value is a fraction turned into a whole percentage. For example, 0.3 stored
        // as 0.29999 becomes 29.999 + 0.05 = 30.049, which truncates to 30 and shows as " +30%".
        string description = ScriptLocalization.Get("alliance_fort_features_alliance_burning_description", false) + " +" + ((int)(burningSpeedPercent * 100 + 0.05f)).ToString() + "%";
        GameObject go = Utils.DuplicateGOB(m_BenefitItemPrefab, m_Grid.transform);
        go.SetActive(true);
        go.transform.localScale = Vector3.one;
        AllianceFortressBenefitRenderer item = go.GetComponent<AllianceFortressBenefitRenderer>();
        item.SetData(name, description, "Texture/Benefits/alliance_burn");
        m_ItemList.Add(item);
    }
    #endregion
}
