/*
 * Fills one troop row from a TroopInfo: count, lost count, level, icon and localized name. Parts
 * with nothing to show are hidden.
 */
using UnityEngine;
using I2.Loc;

public class TroopInfoBar : MonoBehaviour {
    public UILabel troopCount;
    public UILabel level;
    public UISprite image;
    public UILabel troopName;

    public UILabel lostCount;
    public UILabel textDivider;
    public void SetData(TroopInfo info, int count, int lost = 0)
    {
        // A null info logs an error and leaves the whole row unchanged.
        if (info == null)
        {
            Debug.LogError("Got null info for troop data");
            return;
        }
        if (count > 0)
        {
            troopCount.text = count.ToString();
            troopCount.gameObject.SetActive(true);
        }
        else
        {
            troopCount.gameObject.SetActive(false);
        }
        // lostCount and textDivider are optional and are toggled together; if either is
        // unassigned, neither is touched. troopCount has no null check and must be assigned.
        if (lost > 0 && lostCount != null && textDivider != null)
        {
            lostCount.text = lost.ToString();
            lostCount.gameObject.SetActive(true);
            textDivider.gameObject.SetActive(true);
        }
        else if (lostCount != null && textDivider != null)
        {
            lostCount.gameObject.SetActive(false);
            textDivider.gameObject.SetActive(false);
        }
        if (level != null)
            level.text = info.m_Level.ToString();
        if(image != null)
            image.spriteName = info.m_Icon;
        if (troopName != null)
            troopName.text = ScriptLocalization.Get(info.m_Name);
    }
}
