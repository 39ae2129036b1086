/*
 * Fills one reward row from a drop entry, looking up the item to show its icon, name and count,
 * and keeps both for later reads.
 */
using UI;
using UnityEngine;

/// <summary>
/// SignRewardItemRenderer.
/// </summary>
public class SignRewardItemRenderer : MonoBehaviour
{
    public UITexture m_ItemIcon;
    public UILabel m_ItemName;
    public UILabel m_ItemCount;

    private ItemStaticInfo m_ItemStaticInfo;
    private DropMainData m_DropMainData;

    public void SetData(DropMainData dropMainData)
    {
        m_DropMainData = dropMainData;
        m_ItemStaticInfo = ConfigManager.inst.DB_Items.GetItem(dropMainData.ItemId);
        BuilderFactory.Instance.HandyBuild(m_ItemIcon, m_ItemStaticInfo.ImagePath, null);
        m_ItemName.text = m_ItemStaticInfo.LocName;
        // The count shown is the drop's MinValue, for example "x 5".
        m_ItemCount.text = "x " + dropMainData.MinValue;
    }

    public ItemStaticInfo GetItemStaticInfo()
    {
        return m_ItemStaticInfo;
    }
    public DropMainData GetDropMainData()
    {
        return m_DropMainData;
    }

    public void OnItemClick()
    {

    }
}
