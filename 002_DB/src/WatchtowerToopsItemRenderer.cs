/*
 * Fills one troop row: it looks up the TroopInfo for the item name and sets the icon, the
 * localized name, the amount and a "Lv.N" label. The level label is shown only at watchtower
 * Level_21 or above. Each setter skips a label that is not assigned, so a row prefab may leave
 * some labels out.
 */
using UnityEngine;

public class WatchtowerToopsItemRenderer : MonoBehaviour {
    public UISprite m_IconSprite;

    public UILabel m_NameLabel;

    public UILabel m_LevelLabel;

    public UILabel m_AmmountLabel;

    public void SetData(string itemName, string ammount) {

        TroopInfo info = TroopInfoManager.Instance.GetTroopInfo(itemName);

        m_IconSprite.spriteName = IconManager.Instance.GetIconPath(info.m_Icon);
        SetName(NameManager.Instance.GetName(info.m_Name));
        SetAmmount(ammount);
        SetLevel(info.m_Level.ToString());

        int watchLevel = WatchtowerUtilities.GetWatchtowerLevel();

        // The level text is always written, but this decides whether it is visible.
        SetLevelActive(watchLevel >= WatchtowerUtilities.Level_21);
    }

    void SetName(string name) {
        if (m_NameLabel != null) {
            m_NameLabel.text = name;
        }
    }

    void SetLevelActive(bool active) {
        if (m_LevelLabel != null) {
            m_LevelLabel.gameObject.SetActive(active);
        }
    }

    void SetLevel(string level) {
        if (m_LevelLabel != null) {
            m_LevelLabel.text = string.Format("Lv.{0}", level);
        }
    }

    void SetAmmount(string ammount) {
        if (m_AmmountLabel != null) {
            m_AmmountLabel.text = ammount;
        }
    }
}
