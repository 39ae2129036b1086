/*
 * Decides which map tiles get an ownership marker and tints that marker by who owns the tile.
 * CanHaveIndicator admits only owned resource tiles. UpdateUI hides the whole marker for unowned
 * tiles and otherwise shows it, colouring the crystal green for the local player, the ally tint
 * for a tile in the player's alliance and red for anyone else. The sword is shown only in the red
 * case.
 */
using UnityEngine;

public class ResSpriteIndicator : SpriteIndicator {

    [SerializeField]
    private GameObject m_Sword;

    static Color playerColor = new Color(0f, 0.8156863f, 0.02745098f, 1f);
    static Color enemyColor = new Color(0.7921569f, 0.14509805f, 0.14509805f, 1f);
    static Color allyColor = Utils.GetColorFromHex(44543);

    public static bool CanHaveIndicator(TileData tileData)
    {
        // An OwnerID of 0 counts as unowned here and in UpdateUI, so an unowned tile of any type
        // gets no marker.
        if (tileData.OwnerID != 0)
        {
            switch (tileData.TileType)
            {
                case TileType.Resource1:
                case TileType.Resource2:
                case TileType.Resource3:
                case TileType.Resource4:
                    return true;
            }
        }

        return false;
    }

    public override void UpdateUI(TileData tile)
    {
        if (tile.OwnerID == 0)
        {
            m_Sword.SetActive(false);
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);

        //player is self, so color should be green
        if (tile.OwnerID == PlayerData.inst.uid)
        {
            m_Sword.SetActive(false);
            m_Crystal.color = playerColor;
        }
        else // player is not self
        {
            var myAlliance = PlayerData.inst.allianceData;
            // When the local player has no alliance, every other owner gets the red tint and the
            // sword, even an owner with no alliance.
            if (myAlliance != null)
            {
                //tribe mate, so color is ally
                if (tile.AllianceID == PlayerData.inst.allianceId)
                {
                    m_Crystal.color = allyColor;
                    m_Sword.SetActive(false);
                }
                //not tribemate but has alliance so is enemy
                else
                {
                    m_Crystal.color = enemyColor;
                    m_Sword.SetActive(true);
                }
            }
            //doesnt have alliance so is enemy, but no relation
            else
            {
                m_Crystal.color = enemyColor;
                m_Sword.SetActive(true);
            }
        }
    }
}
