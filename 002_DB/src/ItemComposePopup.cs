/*
 * Popup for combining ingredient items into a result item. OnShow reads the recipe id from its
 * Parameter, gets the "Item:compose" message port, hooks the progress bar and then calls Init.
 * Init loads the recipe and shows the result item. It works out how many times the recipe can be
 * made from bag counts, lays out ingredient icons and sets the progress bar range. Moving the bar
 * updates the result amount and the button state. Pressing compose sends the chosen amount and
 * closes the popup.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UI;
using UnityEngine;

public class ItemComposePopup:Popup{

    private long composeid;
    private ItemComposeInfo composeInfo;
    
    private HubPort mItemCompose;

    public Icon tarItem;
    public UILabel tarNum;
    public StandardProgressBar spb;

    public GameObject itemsmore;
    public GameObject itemsless;

    public UIScrollView scrollview;
    public UIGrid scrollroot;
    public UIGrid notscrollroot;
    public Icon itemtemplate;

    public UIButton useBtn;

    private void Init()
    {
        composeInfo = ConfigManager.inst.DB_ItemCompose.GetItemComposeInfo(composeid);
        ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem((int)composeInfo.compose_result_item_id);
        tarItem.SetData(item.ImagePath, new string[] { item.LocName, item.LocDescription });
        // This is the largest number of crafts the player's current bag can cover. It sets both
        // the amount shown and the progress bar's upper bound.
        int maxComposenum = GetMaxCanCompose();
        // Shows the total output. For example, a maximum of 4 crafts at 2 items each shows "8".
        tarNum.text = (maxComposenum * composeInfo.compose_result_item_value).ToString();
        ArrangeItems();
        spb.Init(0, maxComposenum);
        if (maxComposenum == 0)
        {
            useBtn.isEnabled = false;
        }
    }

    void ArrangeItems()
    {
        ClearClones(scrollroot.transform);
        ClearClones(notscrollroot.transform);
        // More than three ingredients go into the scrolling grid; three or fewer go into the fixed
        // grid.
        if (composeInfo.ComposeItems.Count > 3)
        {
            itemsmore.SetActive(true);
            itemsless.SetActive(false);
            GenerateItems(scrollroot.transform);
            // Reposition lays out the new clones before the scroll view resets, so it starts from
            // the fresh layout.
            scrollroot.Reposition();
            scrollview.ResetPosition();
        }
        else
        {
            itemsmore.SetActive(false);
            itemsless.SetActive(true);
            GenerateItems(notscrollroot.transform);
        }
        // The template is hidden after cloning; each clone is activated when it is created.
        itemtemplate.gameObject.SetActive(false);
    }

    private void ClearClones(Transform parent)
    {
        // Walks backwards because children are removed while iterating. Detaching first takes each
        // clone out of the grid at once, since Destroy only happens at the end of the frame.
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            Transform child = parent.GetChild(i);
            // The template may sit under a grid and must survive, because it is cloned again
            // later.
            if (child != itemtemplate.transform)
            {
                child.parent = null;
                GameObject.Destroy(child.gameObject);
            }
        }
    }

    void GenerateItems(Transform parent)
    {
        foreach (KeyValuePair<long,int> pair in composeInfo.ComposeItems)
        {
            ItemStaticInfo have = ConfigManager.inst.DB_Items.GetItem((int)pair.Key);
            int count = ItemBag.Instance.GetItemCount((int)pair.Key);
            StringBuilder sb = new StringBuilder(count + "/" + pair.Value);
            // Ingredients the player is short of are wrapped in red color markup. For example,
            // having 3 of 5 gives "[ff0000]3/5[-]".
            if (count < pair.Value)
            {
                sb.Insert(0, "[ff0000]");
                sb.Append("[-]");
            }
            // Each clone is activated explicitly because the template itself is hidden after
            // layout.
            GameObject obj = GameObject.Instantiate(itemtemplate.gameObject) as GameObject;
            obj.SetActive(true);
            obj.transform.parent = parent;
            obj.transform.localScale = Vector3.one;
            obj.GetComponent<Icon>().SetData(have.ImagePath,new string[]{sb.ToString()});
        }
    }

    int GetMaxCanCompose()
    {
        // Takes the minimum of have divided by need across all ingredients, using integer
        // division. For example, 7 of A needing 3 gives 2, and 10 of B needing 2 gives 5, so the
        // result is 2. If the recipe has no ingredients, the loop never runs and int.MaxValue is
        // returned.
        int result = int.MaxValue;
        foreach (KeyValuePair<long, int> pair in composeInfo.ComposeItems)
        {
            int count = ItemBag.Instance.GetItemCount((int)pair.Key);
            int tmp = count / pair.Value;
            if(tmp < result)
            {
                result = tmp;
            }
        }
        return result;
    }

    public void OnCloseBtnPressed()
    {
        UIManager.inst.CloseTopPopup();
    }

    public void OnComposeBtnPressed()
    {
        Hashtable postData = new Hashtable();
        postData.Add("compose_id", composeInfo.internalId);
        postData.Add("amount", spb.CurrentCount);
        // The callback closes the popup whether the request succeeded or not.
        mItemCompose.SendRequest(postData, delegate(bool ret, object orgData)
        {
            UIManager.inst.CloseTopPopup();
        }, true);
    }

    private void OnProcessBarChange(int value)
    {
        tarNum.text = (value * composeInfo.compose_result_item_value).ToString();
        // The button is enabled only when at least one craft is selected.
        if(value == 0)
        {
            useBtn.isEnabled = false;
        }
        else
        {
            useBtn.isEnabled = true;
        }
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // The parameter must be this popup's own Parameter type so that the recipe id can be read.
        composeid = (orgParam as Parameter).itemcomposeid;
        mItemCompose = MessageHub.inst.GetPortByAction("Item:compose");
        spb.onValueChanged += OnProcessBarChange;
        // Init runs last because it needs the recipe id and the bar hook set above.
        Init();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        // Unhooks the handler so that a later OnShow does not attach it a second time.
        spb.onValueChanged -= OnProcessBarChange;
        base.OnHide(orgParam);
    }

    public class Parameter : PopupParameter
    {
        /// <summary>
        /// The id of the recipe in the item compose config, passed to GetItemComposeInfo.
        /// </summary>
        public long itemcomposeid;
    }
}
