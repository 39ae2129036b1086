/*
 * Shows what a chest gave. The popup takes a result object from its Parameter and turns each
 * numeric key of that Hashtable into an item entry with its quantity. It then sorts the entries by
 * the item config's Priority and feeds name-and-count icons to the IconGroup. OnOpen must run
 * before the list is built, and OnClose disposes the icons and drops the stored result.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;
using I2.Loc;
using UI;

public class ChestItemDetailPopup : Popup
{
    public IconGroup group;
    public UILabel title;
    public UIScrollView scroll;

    private object result;

    public void OnCloseHandler()
    {
        UIManager.inst.ClosePopup(ID);
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        var param = orgParam as Parameter;

        result = param.result;
        UpdateUI();
    }

    private void UpdateUI()
    {
        List<DB.ConsumableItemData> temp = new List<DB.ConsumableItemData>();
        title.text = ScriptLocalization.Get("id_open_chest_title", false);
        Hashtable ht = result as Hashtable;
        // A result that is not a Hashtable, or is empty, leaves the list empty, so the group gets
        // no icons.
        if (ht != null && ht.Count > 0)
        {
            var enumerator = ht.Keys.GetEnumerator();
            while (enumerator.MoveNext())
            {
                string idStr = enumerator.Current.ToString();
                int id = 0;

                // Keys that do not parse as integers are skipped, and a value that fails to parse
                // gives quantity 0. Example: {"1001": 5, "x": 2} yields one entry, id 1001 with
                // quantity 5.
                if (int.TryParse(idStr, out id))
                {
                    var item = new DB.ConsumableItemData();
                    item.internalId = id;
                    int reward = 0;
                    object o = ht[enumerator.Current];
                    int.TryParse(o.ToString(), out reward);
                    item.quantity = reward;
                    temp.Add(item);
                }
            }
        }
        // Ascending Priority, so lower values are shown first.
        temp.Sort(CompareShopItem);
        List<IconData> icons = new List<IconData>();
        for (int i = 0; i < temp.Count; i++)
        {
            int id = temp[i].internalId;
            ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(id);
            IconData item = new IconData();
            item.image = info.ImagePath;
            item.contents = new string[2];
            item.contents[0] = info.LocName;
            item.contents[1] = temp[i].quantity.ToString();
            icons.Add(item);
        }
        group.CreateIcon(icons);
        scroll.ResetPosition();
    }
    private int CompareShopItem(DB.ConsumableItemData a, DB.ConsumableItemData b)
    {
        ItemStaticInfo infoA = ConfigManager.inst.DB_Items.GetItem(a.internalId);
        ItemStaticInfo infoB = ConfigManager.inst.DB_Items.GetItem(b.internalId);
        return infoA.Priority.CompareTo(infoB.Priority);
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        // Releases the icons so a reopened popup starts from an empty group.
        group.Dispose();
        result = null;
    }

    public class Parameter : Popup.PopupParameter
    {
        public object result;
    }
}
