/*
 * Shows a unit's translated name, an amount string and its icon texture, all found in
 * DB_Unit_Statistics by the unit's internal id. The icon is built through BuilderFactory, and
 * Dispose releases it there again.
 */
using UnityEngine;

public class UnitNameCountImageComponent : ComponentRenderBase
{
    public UITexture iconTexture;
    public UILabel nameLabel;
    public UILabel amountLabel;

    public override void Init()
    {
        base.Init();
        var local = data as UnitNameCountImageComponentData;
        var unitInfo = ConfigManager.inst.DB_Unit_Statistics.GetData(local.unitInternalID);
        nameLabel.text = Utils.XLAT( unitInfo.Troop_Name_LOC_ID);
        // The amount is shown exactly as given, with no formatting.
        amountLabel.text = local.amountString;
        BuilderFactory.Instance.HandyBuild(iconTexture, unitInfo.Troop_ICON, null, true);
    }

    public override void Dispose()
    {
        BuilderFactory.Instance.Release(iconTexture);
    }
}


public class UnitNameCountImageComponentData : IComponentData
{
    public string unitInternalID;
    public string amountString;

    public UnitNameCountImageComponentData(int unitInternalID, string amountString)
    {
        // The id is stored as a string because the unit data lookup takes a string key.
        this.unitInternalID = unitInternalID.ToString();
        this.amountString = amountString;
    }

    public UnitNameCountImageComponentData() { }
}
