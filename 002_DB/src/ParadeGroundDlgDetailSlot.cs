/*
 * Fills one row of the parade-ground detail view from the Unit_Statistics config: the localized
 * name, the icon, a short-formatted count and the tier as a Roman numeral. SetupTrap shows a
 * single count, while SetupTroop shows the city count over the overall count.
 */
using UnityEngine;

public class ParadeGroundDlgDetailSlot : MonoBehaviour {
    [System.Serializable]protected class Panel {
        public UITexture icon;
        public UILabel troopName;
        public UILabel troopCount;
        public UILabel troopLevel;
    }

    [SerializeField] Panel panel;

    public void SetupTrap(string trapID, int troopCount) {
        Unit_StatisticsInfo troopInfo = ConfigManager.inst.DB_Unit_Statistics.GetData(trapID);
        panel.troopName.text = I2.Loc.ScriptLocalization.Get(troopInfo.Troop_Name_LOC_ID,false);
        BuilderFactory.Instance.HandyBuild(panel.icon, troopInfo.Troop_ICON, null, true);
        panel.troopCount.text = Utils.FormatShortThousands(troopCount);
        panel.troopLevel.text = Utils.GetRomaNumeralsBelowTen(troopInfo.Troop_Tier);
    }

    public void SetupTroop(string troopID, int cityTroopCount, int allTroopCount) {
        Unit_StatisticsInfo troopInfo = ConfigManager.inst.DB_Unit_Statistics.GetData(troopID);
        panel.troopName.text = I2.Loc.ScriptLocalization.Get(troopInfo.Troop_Name_LOC_ID,false);
        BuilderFactory.Instance.HandyBuild(panel.icon, troopInfo.Troop_ICON, null, true);
        // For example, 1500 troops in the city out of 3000 overall are shown as the two counts
        // joined by "/", each shortened by FormatShortThousands.
        panel.troopCount.text = string.Format("{0}/{1}",Utils.FormatShortThousands(cityTroopCount),Utils.FormatShortThousands(allTroopCount));
        panel.troopLevel.text = Utils.GetRomaNumeralsBelowTen(troopInfo.Troop_Tier);
    }
}
