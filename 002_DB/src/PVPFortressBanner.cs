/*
 * Labels an alliance fortress tile with the alliance acronym and the fortress name, plus its
 * localized construction or defense status in parentheses. Alliance data comes from DBManager, and
 * fortress data comes from the tile.
 */
using UnityEngine;
using DB;
using UI;

public class PVPFortressBanner : SpriteBanner
{
    public TextMesh m_Status;

    public override void UpdateUI(TileData tile)
    {
        var allianceData = DBManager.inst.DB_Alliance.Get(tile.AllianceID);
        var fortData = tile.FortressData;

        string allianceAcronym = string.Empty;
        string state = string.Empty;
        if (allianceData != null)
        {
            allianceAcronym += string.Format("({0})", allianceData.allianceAcronym);
        }
        if (fortData != null)
        {
            // A fortress without a custom name uses the localized default fortress name after the
            // acronym.
            allianceAcronym += !string.IsNullOrEmpty(fortData.Name) ? fortData.Name : Utils.XLAT("alliance_fortress_name");
            state = string.Format("({0})", GetStateString(fortData.State));
        }

        Name = allianceAcronym;
        m_Status.text = state;
    }
    /// <summary>
    /// Maps the server's fortress state strings to localized text, so "building" becomes "(under
    /// construction)" in the status label. Any unknown state returns empty, which leaves "()" as
    /// the status.
    /// </summary>
    public static string GetStateString(string state)
    {
        switch (state)
        {
            case "unComplete":
                return Utils.XLAT("alliance_fort_status_unfinished");
            case "building":
                return Utils.XLAT("alliance_fort_status_under_construction");
            case "unDefend":
                return Utils.XLAT("alliance_fort_status_not_garrisoned");
            case "defending":
                return Utils.XLAT("alliance_fort_status_garrisoned");
            case "broken":
                return Utils.XLAT("alliance_fort_status_damaged");
            case "repairing":
                return Utils.XLAT("alliance_fort_status_repair");
            case "demolishing":
                return Utils.XLAT("alliance_fort_status_demolishing");
            default:
                return string.Empty;
        }
    }
}
