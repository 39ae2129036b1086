/*
 * Fills one skill level row. The bonus fraction is shown as a percent by multiplying by 100, so
 * 0.25 becomes "25%", and the limit becomes "Lv.5" for 5.
 */
using UnityEngine;

public class DragonTendencySkillLevelRenderer : MonoBehaviour {

    public UILabel m_SkillLevel;
    public UILabel m_Bonus;
    public UILabel m_LevelLimit;

    public void SetData(int skillLevel, int levelLimit, float bonus)
    {
        m_SkillLevel.text = skillLevel.ToString();
        m_Bonus.text = (bonus * 100) + "%";
        m_LevelLimit.text = string.Format("Lv.{0}", levelLimit);
    }
}
