/*
 * Represents one row in the block dialogs. SetDetails stores the member's uid and fills the name,
 * power, level and portrait, and each button raises its matching callback with that uid when one
 * is attached.
 */
using System;
using UnityEngine;

public class AllianceBlockUnblockItem : MonoBehaviour
{
    public Action<int> onBlockBtnPressed;
    public Action<int> onUnblockBtnPressed;

    public UILabel mName;
    public UILabel mPower;
    public UILabel mLevel;
    public UITexture mPortrait;

    /// <summary>
    /// Stays -1 until SetDetails runs, so a press before that reports -1.
    /// </summary>
    private int m_MemberID = -1;

    public void SetDetails(int memberID, string name, int portrait, int power, int level)
    {
        m_MemberID = memberID;
        mName.text = name;
        mPower.text = power.ToString();
        mLevel.text = level.ToString();

        BuilderFactory.Instance.HandyBuild(mPortrait, "Texture/Hero/Portrait_Icon/player_portrait_icon_" + portrait, null, true);
    }

    public void OnBlockBtnPressed()
    {
        if (onBlockBtnPressed != null)
        {
            onBlockBtnPressed(m_MemberID);
        }
    }

    public void OnUnblockBtnPressed()
    {
        if(onUnblockBtnPressed != null)
        {
            onUnblockBtnPressed(m_MemberID);
        }
    }
}
