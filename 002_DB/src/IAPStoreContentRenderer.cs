/*
 * One reward row: loads the item's image into the icon, shows its localized name, and shows the
 * count as plain digits.
 */
#pragma warning disable 169, 649

public class IAPStoreContentRenderer : UnityEngine.MonoBehaviour
{
    public UITexture m_ItemIcon;
    public UILabel m_ItemName;
    public UILabel m_ItemCount;

    public void SetData(ItemStaticInfo itemStaticInfo, int itemCount)
    {
        BuilderFactory.Instance.Build(m_ItemIcon, itemStaticInfo.ImagePath);
        m_ItemName.text = itemStaticInfo.LocName;
        m_ItemCount.text = itemCount.ToString();
    }
}
