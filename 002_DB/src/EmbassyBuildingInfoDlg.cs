/*
 * Embassy info dialog that runs the base refresh and then fills up to three benefit rows:
 * reinforcement capacity and two alliance help rows. The help rows take a base from the game
 * config and go through DrawBenefit2, which adds the level's benefit value to that base and shows
 * the gap to the value DB_BenefitCalc computes. UpdateUI passes no textures, but OnClose still
 * releases all three before closing.
 */
using UnityEngine;
using DB;
using UI;

public class EmbassyBuildingInfoDlg : BuildingInfoBaseDlg
{
    public UITexture texture1;
    public UILabel nameLabel1;
    public UILabel valueLabel1;

    public UITexture texture2;
    public UILabel nameLabel2;
    public UILabel valueLabel2;

    public UITexture texture3;
    public UILabel nameLabel3;
    public UILabel valueLabel3;

    protected override void UpdateUI()
    {
        base.UpdateUI();
        if (buildingInfo.Benefit_ID_1.Length > 0)
        {
            // The fifth argument is a string, so overload resolution picks the inherited
            // DrawBenefit that takes a base-benefit ID string, not the private overload below
            // whose fifth parameter is an int.
            DrawBenefit(buildingInfo.Benefit_Value_1, nameLabel1, valueLabel1, int.Parse(buildingInfo.Benefit_ID_1), "prop_city_reinforcement_capacity_base_value", "calc_city_reinforcement_capacity");
        }
        if (buildingInfo.Benefit_ID_2.Length > 0)
        {
            // alliance_help_time_base is the config base that the calculator receives. The level's
            // Benefit_Value_2 is added to it only for the displayed value.
            int value = ConfigManager.inst.DB_GameConfig.GetData("alliance_help_time_base").ValueInt;
            DrawBenefit2(buildingInfo.Benefit_Value_2, nameLabel2, valueLabel2, int.Parse(buildingInfo.Benefit_ID_2), value, "calc_alliance_help");
        }
        if (buildingInfo.Benefit_ID_3.Length > 0)
        {
			int value = ConfigManager.inst.DB_GameConfig.GetData("alliance_help_max_times_base").ValueInt;
			DrawBenefit2(buildingInfo.Benefit_Value_3, nameLabel3, valueLabel3, int.Parse(buildingInfo.Benefit_ID_3), value, "calc_alliance_help_max");
        }
    }

    /// <summary>
    /// Shows the int base, then a sign that is empty when the calculated result is positive and "-"
    /// otherwise, then the absolute gap between the result and the base.
    /// </summary>
    private void DrawBenefit(double benifitValue, UILabel nameLabel, UILabel valueLabel, int benefitInternalID, int baseValue, string caclID, UITexture texture = null)
    {
        PropertyDefinition benefitProperty = ConfigManager.inst.DB_Properties[benefitInternalID];
        nameLabel.text = benefitProperty.Name;
        if (texture != null)
        {
            BuilderFactory.Instance.HandyBuild(texture, benefitProperty.ImagePath);
        }

        float result = ConfigManager.inst.DB_BenefitCalc.GetFinalData(baseValue, caclID);
		string act = result > 0 ? "" : "-";
		
		if (benefitProperty.Format == PropertyDefinition.FormatType.Percent)
		{
			valueLabel.text = benefitProperty.ConvertToDisplayString(baseValue) + act+ benefitProperty.ConvertToDisplayString(System.Math.Abs (result - baseValue),true);
		}
		else
		{
			valueLabel.text = benefitProperty.ConvertToDisplayString(baseValue) + act+ benefitProperty.ConvertToDisplayString(System.Math.Abs (result - baseValue),true);
		}

    }

    private void DrawBenefit2(double benifitValue, UILabel nameLabel, UILabel valueLabel, int benefitInternalID, int baseValue, string caclID, UITexture texture = null)
    {
        PropertyDefinition benefitProperty = ConfigManager.inst.DB_Properties[benefitInternalID];
        nameLabel.text = benefitProperty.Name;
        if (texture != null)
        {
            BuilderFactory.Instance.HandyBuild(texture, benefitProperty.ImagePath);
        }

        // The result is computed from the config base before the level value is added. The gap
        // shown is therefore result minus (config base + level value): a base of 10, a level value
        // of 5 and a result of 20 show 15 followed by 5.
        float result = ConfigManager.inst.DB_BenefitCalc.GetFinalData(baseValue, caclID);
		// The cast truncates a fractional level value, so 2.7 adds 2.
		baseValue += (int)benifitValue;
		// The sign prefix is empty when the summed base is positive and "-" otherwise.
		string act = baseValue > 0 ? "" : "-";
		
		if (benefitProperty.Format == PropertyDefinition.FormatType.Percent)
		{
			valueLabel.text = benefitProperty.ConvertToDisplayString(baseValue) + act + benefitProperty.ConvertToDisplayString(System.Math.Abs (result - baseValue),true);
		}
		else
		{
			valueLabel.text = benefitProperty.ConvertToDisplayString(baseValue) + act+ benefitProperty.ConvertToDisplayString(System.Math.Abs (result - baseValue),true);
		}
		
	}
	public override void OnClose(UIControler.UIParameter orgParam = null)
	{
		BuilderFactory.Instance.Release(texture1);
		BuilderFactory.Instance.Release(texture2);
		BuilderFactory.Instance.Release(texture3);
		base.OnClose(orgParam);
	}
}
