/*
 * Dragon lair info dialog that first runs the base dialog's refresh and then fills up to two
 * benefit rows. Each row has a property name, an icon and a value line that compares this level's
 * benefit with the player's local benefit total for a related property. The icons that UpdateUI
 * loads into texture1 and texture2 are released in OnClose before the base close runs.
 */
using UnityEngine;
using DB;
using UI;

public class DragonLiarBuildingInfoDlg : BuildingInfoBaseDlg
{
    public UITexture texture1;
    public UILabel nameLabel1;
    public UILabel valueLabel1;

    public UITexture texture2;
    public UILabel nameLabel2;
    public UILabel valueLabel2;
    protected override void UpdateUI()
    {
        base.UpdateUI ();
        // A row is drawn only when its benefit ID is non-empty, which also keeps int.Parse from
        // receiving an empty string.
        if (buildingInfo.Benefit_ID_1.Length > 0) 
        {
            DrawBenefit (buildingInfo.Benefit_Value_1, nameLabel1, valueLabel1, int.Parse(buildingInfo.Benefit_ID_1), "prop_dragon_light_reduce_percent", "calc_dragon_light_cost", texture1);
        }
        if (buildingInfo.Benefit_ID_2.Length > 0) 
        {
            DrawBenefit (buildingInfo.Benefit_Value_2, nameLabel2, valueLabel2, int.Parse(buildingInfo.Benefit_ID_2), "prop_dragon_dark_reduce_percent", "calc_dragon_dark_cost", texture2);
        }
    }

    /// <summary>
    /// The value line is the level's base value, then "+" when that base is positive or "-"
    /// otherwise, then the absolute gap between the local benefit total for baseBenefitID and the
    /// base. For example, a base of 5 with a total of 8 shows 5, "+", then 3, each in the
    /// property's format.
    /// </summary>
    protected override void DrawBenefit(double benifitValue, UILabel nameLabel, UILabel valueLabel, int benefitInternalID, string baseBenefitID,string caclID, UITexture texture = null)
    {
        PropertyDefinition benefitProperty = ConfigManager.inst.DB_Properties[benefitInternalID];
        nameLabel.text = benefitProperty.Name;
        if (texture != null)
        {
            BuilderFactory.Instance.HandyBuild(texture, benefitProperty.ImagePath, null);
        }
		float baseValue = (float)benifitValue;

		float benefitBonus = 0;
		// The total is the player's current local benefit value, read by the base benefit key
		// passed from UpdateUI, such as prop_dragon_light_reduce_percent.
		benefitBonus = DBManager.inst.DB_Local_Benefit.Get(baseBenefitID).total;

		float result = benefitBonus;
		string act = baseValue > 0 ? "+" : "-";
		
		if (benefitProperty.Format == PropertyDefinition.FormatType.Percent)
		{
			valueLabel.text = benefitProperty.ConvertToDisplayString(baseValue) +act + benefitProperty.ConvertToDisplayStringWithoutPreString (System.Math.Abs (result - baseValue), true,true,baseValue > 0);;
		}
		else
		{
			valueLabel.text = benefitProperty.ConvertToDisplayString(baseValue) +act + benefitProperty.ConvertToDisplayString (System.Math.Abs (result - baseValue),true);
		}
        
    }

    public override void OnClose(UIControler.UIParameter orgParam = null)
    {
        BuilderFactory.Instance.Release(texture1);
        BuilderFactory.Instance.Release(texture2);
        base.OnClose(orgParam);
    }
}
