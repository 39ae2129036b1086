/*
 * Slot icon for one bag item. It extends Icon with a selected highlight, a new-item tip and a
 * requirement label that shows only while the stronghold level is too low. A click is reported
 * with its item id.
 */
using UnityEngine;
using I2.Loc;

public class ItemRenderer : Icon
{
    public UISprite selectedImage;
    public System.Action<int> OnSelectedItemDelegate;
    public GameObject newTip;
    private bool _selected;
    public override void Dispose()
    {
        base.Dispose();
        OnSelectedItemDelegate = null;
    }

    public override void SetData(string[] contents, string path)
    {
        base.SetData(contents, path);
        ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(ItemID);
        // labels[1] holds the requirement text. Example: stronghold level 10 with RequireLev 15
        // shows it, and level 15 hides it.
        if (CityManager.inst.mStronghold.mLevel >= info.RequireLev)
        {
            NGUITools.SetActive(labels[1].gameObject, false);
        }
        else
        {
            NGUITools.SetActive(labels[1].gameObject, true);
        }
        
        NGUITools.SetActive(newTip, ItemBag.Instance.IsNewItem(ItemID));
    }

    public bool Selected
    {
        get { return _selected; }
        set
        {
            // Only a real change touches the highlight object.
            if (_selected != value)
            {
                _selected = value;
                NGUITools.SetActive(selectedImage.gameObject, _selected);
            }
        }
    }

    public int ItemID
    {
        get
        {
            IconData item = data as IconData;
            // Requires data to be an IconData whose Data is a boxed int, as ItemGroupRenderer
            // builds it.
            int id = (int)item.Data;
            return id;
        }
    }
    public void OnItemClickHandler()
    {
        // Toggles before notifying, so the listener sees the new Selected value.
        Selected = !Selected;
        NGUITools.SetActive(newTip, false);
        if (OnSelectedItemDelegate != null)
        {
            OnSelectedItemDelegate(ItemID);
        }
    }
}
