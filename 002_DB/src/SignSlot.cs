/*
 * Draws one day of the sign-in calendar from its SignInData and slot index. SignPopup switches it
 * between past, current-unsigned and normal looks, which toggle the highlight, check and grey
 * overlays. Clicking the slot opens a list popup or a single-item popup, depending on how many
 * rewards the day gives.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

/// <summary>
/// SignSlot.
/// </summary>
public class SignSlot : MonoBehaviour
{
    public UITexture m_ItemIcon;
    public UISprite m_Highlight;
    public UISprite m_Check;
    public UISprite m_Grayout;
    public UILabel m_Tip;

    private SignInData m_SignInData;
    private int m_SlotIndex;

    public void SetData(SignInData signInData, int slotIndex)
    {
        m_SignInData = signInData;
        m_SlotIndex = slotIndex;
        UpdateUI();
    }

    private void UpdateUI()
    {
        List<DropMainData> dropMainDatas = m_SignInData.GetRewardList();
        // Exactly one reward shows that item's icon; none or several show the mystery box icon.
        if (dropMainDatas.Count == 1)
        {
            ItemStaticInfo itemStaticInfo = ConfigManager.inst.DB_Items.GetItem(dropMainDatas[0].ItemId);
            BuilderFactory.Instance.HandyBuild(m_ItemIcon, itemStaticInfo.ImagePath, null);
        }
        else
        {
            BuilderFactory.Instance.HandyBuild(m_ItemIcon, "Texture/ItemIcons/item_mystery_box", null);
        }

        Dictionary<string, string> dic = new Dictionary<string, string>();
        // Slot indexes start at 0, so slot 0 is labelled day 1.
        dic["num"] = (m_SlotIndex + 1).ToString();
        m_Tip.text = ScriptLocalization.GetWithPara("continuous_sign_in_number", dic);
    }

    public void OnRewardClicked()
    {
        List<DropMainData> items = m_SignInData.GetRewardList();
        // With no rewards, neither popup opens.
        if (items.Count > 1)
        {
            SignRewardPopup.Parameter parameter = new SignRewardPopup.Parameter();
            parameter.items = items;
            UI.UIManager.inst.OpenPopup("Sign/SignRewardPopup", parameter);

        }
        else if (items.Count == 1)
        {
            SignSingleRewardPopup.Parameter parameter = new SignSingleRewardPopup.Parameter();
            parameter.dropMainData = items[0];
            UI.UIManager.inst.OpenPopup("Sign/SignSingleRewardPopup", parameter);
        }
    }

    /// <summary>
    /// Past days show the check over a grey overlay; SetUnsigned shows only the highlight, and
    /// SetNormal hides all three.
    /// </summary>
    public void SetPast()
    {
        SetHighlightActive(false);
        SetCheckActive(true);
        SetGrayoutActive(true);
    }

    public void SetUnsigned()
    {
        SetHighlightActive(true);
        SetCheckActive(false);
        SetGrayoutActive(false);
    }

    public void SetNormal()
    {
        SetHighlightActive(false);
        SetCheckActive(false);
        SetGrayoutActive(false);
    }

    private void SetHighlightActive(bool active)
    {
        m_Highlight.gameObject.SetActive(active);
    }

    private void SetCheckActive(bool active)
    {
        m_Check.gameObject.SetActive(active);
    }

    private void SetGrayoutActive(bool active)
    {
        m_Grayout.gameObject.SetActive(active);
    }
}
