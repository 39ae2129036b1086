/*
 * Shows the icon, name, description and count of a single sign-in reward, taken from the drop
 * entry in its Parameter.
 */
using UI;
using UnityEngine;

/// <summary>
/// SignSingleRewardPopup.
/// </summary>
public class SignSingleRewardPopup : Popup
{
    public UITexture m_ItemIcon;
    public UILabel m_ItemName;
    public UILabel m_ItemDescription;
    public UILabel m_ItemCount;

    public class Parameter : PopupParameter
    {
        public DropMainData dropMainData;
    }


    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // Any parameter that is not a SignSingleRewardPopup.Parameter makes this cast null, and
        // the lookup that follows fails.
        Parameter parameter = orgParam as Parameter;

        ItemStaticInfo itemStaticInfo = ConfigManager.inst.DB_Items.GetItem(parameter.dropMainData.ItemId);
        BuilderFactory.Instance.HandyBuild(m_ItemIcon, itemStaticInfo.ImagePath, null);
        m_ItemName.text = itemStaticInfo.LocName;
        m_ItemCount.text = "x " + parameter.dropMainData.MinValue;
        m_ItemDescription.text = itemStaticInfo.LocDescription;
    }

    public void OnClosePressed()
    {
        UIManager.inst.ClosePopup(ID);
    }
}
