/*
 * Forge info dialog that runs the base refresh and then fills two benefit rows, crafting time and
 * steel cost. Each row has a name, an icon and a value line built from the level's benefit value
 * and the current percentage that DB_BenefitCalc reports. OnClose only forwards to the base close.
 */
using UnityEngine;
using DB;
using UI;

public class ForgeBuildingInfoDlg : BuildingInfoBaseDlg
{
    public UITexture texture1;
    public UILabel nameLabel1;
    public UILabel valueLabel1;

    public UITexture texture2;
    public UILabel nameLabel2;
    public UILabel valueLabel2;

    protected override void UpdateUI()
    {
        base.UpdateUI();
        if (buildingInfo.Benefit_ID_1.Length > 0)
        {
            // The level value serves both as the displayed value and as the base the gap is
            // measured from. A double fifth argument selects this class's private overload rather
            // than the inherited one that takes a string.
            DrawBenefit(buildingInfo.Benefit_Value_1, nameLabel1, valueLabel1, int.Parse(buildingInfo.Benefit_ID_1), buildingInfo.Benefit_Value_1, "calc_crafting_time", texture1);
        }
        if (buildingInfo.Benefit_ID_2.Length > 0)
        {
            DrawBenefit(buildingInfo.Benefit_Value_2, nameLabel2, valueLabel2, int.Parse(buildingInfo.Benefit_ID_2), buildingInfo.Benefit_Value_2, "calc_crafting_steel_cost", texture2);
        }
    }

    private void DrawBenefit(double benifitValue, UILabel nameLabel, UILabel valueLabel, int benefitInternalID, double baseValue, string caclID,UITexture texture = null)
    {
        PropertyDefinition benefitProperty = ConfigManager.inst.DB_Properties[benefitInternalID];
        nameLabel.text = benefitProperty.Name;
        if (texture != null)
        {
            BuilderFactory.Instance.HandyBuild(texture, benefitProperty.ImagePath);
        }
		// The value line shows the base, then "+" or "-" depending on whether the base is
		// positive, then the absolute difference between this calculated percentage and the base.
		float result = ConfigManager.inst.DB_BenefitCalc.GetBenefitPercentage(caclID);

		string act = baseValue > 0 ? "+" : "-";
		
		if (benefitProperty.Format == PropertyDefinition.FormatType.Percent)
		{
			valueLabel.text = benefitProperty.ConvertToDisplayString(baseValue) + act+ benefitProperty.ConvertToDisplayStringWithoutPreString(System.Math.Abs (result - baseValue),true,true,baseValue>0);
		}
		else
		{
			valueLabel.text = benefitProperty.ConvertToDisplayString(baseValue) + act+ benefitProperty.ConvertToDisplayString(System.Math.Abs (result - baseValue),true);
		}

    }
	public override void OnClose(UIControler.UIParameter orgParam = null)
	{
		base.OnClose(orgParam);
	}
}
