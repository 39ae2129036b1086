/*
 * Fills a reward slot from a Data record: an optional name, an "x" count, and an icon loaded
 * through BuilderFactory, which OnDestroy releases.
 */
#pragma warning disable 169, 649

using UnityEngine;

public class ItemRewardInfo : MonoBehaviour
{
    public UILabel name;
    public UITexture icon;
    public UILabel enhance;

    public void SeedData(Data d)
    {
        if (null != name && null != d.name)
        {
            name.text = d.name;
        }
        
        if (null != enhance)
        {
            enhance.text = "x" + d.count;
        }

        // Count is a float, so 3 shows as x3 and 2.5 as x2.5. A count of 0 hides the label
        // instead.
        if (d.count == 0 && null != enhance) //capacity 不显示
        {
            enhance.gameObject.SetActive(false);
        }

        if (d.icon != null)
        {
            BuilderFactory.Instance.Build(icon, d.icon);
        }
    }

    public void OnDestroy()
    {
        BuilderFactory.Instance.Release(icon);
    }

    public class Data
    {
        public string name;
        public string icon;
        public float count;
    }
}
