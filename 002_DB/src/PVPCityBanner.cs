/*
 * Draws the map banner over a city tile: the owner name with the alliance acronym in front, the
 * stronghold level, the alliance symbol, and a name color that shows how the owner relates to the
 * local player. Alliance, city and diplomacy records are read from DBManager and PlayerData.
 * UpdateUI changes the banner only for City tiles and leaves it untouched for other tile types.
 */
using UnityEngine;
using DB;

public class PVPCityBanner : SpriteBanner
{
    static Color playerColor = new Color(1.0f, 1.0f, 0.6862745f, 1.0f);
    static Color enemyColor = new Color(1.0f, 0.29411766f, 0f, 1.0f);
    static Color allyColor = new Color(0.36862746f, 0.9764706f, 0.9764706f, 1.0f);
    static Color neutralColor = Color.white;

    public PVPAllianceSymbol m_Symbol;

    public override void UpdateUI(TileData tile)
    {
        if (tile.TileType == TileType.City)
        {
            string allianceAcronym = string.Empty;
            string playerName = tile.OwnerName;
            // The owner's alliance decides both the acronym prefix and whether the symbol is
            // shown: alliance "ABC" with owner "Bob" produces the name "(ABC)Bob".
            AllianceData allianceData = DBManager.inst.DB_Alliance.Get(tile.AllianceID);
            if (allianceData != null)
            {
                allianceAcronym = string.Format("({0})", allianceData.allianceAcronym);
                m_Symbol.gameObject.SetActive(true);
                m_Symbol.SetSymbols(allianceData.allianceSymbolCode);

            }
            else
            {
                m_Symbol.gameObject.SetActive(false);
            }
            CityData cityData = DBManager.inst.DB_City.Get(tile.CityID);

            // If the city record is missing, the level text keeps its previous value.
            if (cityData != null)
            {
                Level = cityData.buildings.level_stronghold.ToString();
            }

            Name = allianceAcronym + playerName;

            // Color priority: the player's own city, then the player's own alliance, then an enemy
            // in diplomacy; friends, alliances with no diplomacy entry, and players without an
            // alliance all get the neutral color.
            if (tile.OwnerID == PlayerData.inst.uid)
            {
                m_NameLabel.color = playerColor;
            }
            else
            {
                AllianceData myAllianceData = PlayerData.inst.allianceData;
                if (myAllianceData != null)
                {
                    if (tile.AllianceID == PlayerData.inst.allianceId)
                    {
                        m_NameLabel.color = allyColor;
                    }
                    else
                    {
                        AllianceDiplomacyData ally = myAllianceData.diplomacy.Get(tile.AllianceID);
                        if (ally != null)
                        {
                            if (ally.isFriends)
                            {
                                m_NameLabel.color = neutralColor;
                            }
                            else if (ally.isEnemy)
                            {
                                m_NameLabel.color = enemyColor;
                            }
                            else
                            {
                                m_NameLabel.color = neutralColor;
                            }
                        }
                        else
                        {
                            m_NameLabel.color = neutralColor;
                        }
                    }
                }
                else
                {
                    m_NameLabel.color = neutralColor;
                }
            }
            // Places the symbol at the left edge of the rendered name, converted into the name
            // label's local space and moved 50 units further left.
            if (m_NameRenderer)
            {
                var bounds = m_NameRenderer.bounds;
                Vector3 pos = new Vector3(bounds.min.x, bounds.center.y, bounds.center.z);
                pos = m_NameLabel.transform.InverseTransformPoint(pos);
                pos.x -= 50;
                m_Symbol.transform.localPosition = pos;
            }
        }
    }
}
