/*
 * Fills one row of an embassy troop list by looking the troop class up in the unit statistics
 * config, then writing its icon, localized name, tier and the given count into the serialized
 * panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class EmbassySlotBarDetail : MonoBehaviour {

    [SerializeField]
    private Panel panel;

    [System.Serializable]
    protected class Panel
    {
        public UITexture troopIcon;
        //class name
        public UILabel troopName;
        //amount
        public UILabel troopCount;
        public UILabel troopLevel;
    }

    private static Dictionary<string, int> ahb;

    public void Setup(string troopClass, int count)
    {
        Unit_StatisticsInfo troopInfo = ConfigManager.inst.DB_Unit_Statistics.GetData(troopClass);
        // When the class has no config entry, the icon, name and tier keep whatever they showed
        // before, and only the count below is refreshed.
        if(null != troopInfo)
        {
            BuilderFactory.Instance.HandyBuild(this.panel.troopIcon, troopInfo.Troop_ICON, (System.Action<bool>)null, true);
            this.panel.troopName.text = I2.Loc.ScriptLocalization.Get(troopInfo.Troop_Name_LOC_ID, false);
            // The tier number is shown as Roman numerals, using the helper in Utils.
            this.panel.troopLevel.text = Utils.GetRomaNumeralsBelowTen(troopInfo.Troop_Tier);
        }
        panel.troopCount.text = count.ToString();
    }

    private string _GetTroopSpriteName(string troopClass)
    {
        // Maps a troop class to a sprite name. Any class not listed here returns an empty string.
        switch(troopClass)
        {
            case "infantry":            return "pic_infantry";
            case "ranged":              return "pic_ranged";
            case "cavalry":             return "pic_cavalry";
            case "artillery_close":     return "pic_artillery_close";
            case "artillery_distance":  return "pic_artillery_distant";
        }

        return string.Empty;
    }

    private string _GetTroopName(string troopClass)
    {
        // Returns the class string unchanged.
        return troopClass;
    }
}
