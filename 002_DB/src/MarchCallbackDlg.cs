/*
 * Recalls a march by spending the march-recall shop item, or by buying and using it at once when
 * the player holds none. OnShow stores the march id and recall handler from its Parameter. It then
 * shows the item count and price, and switches between the use and buy buttons and a tip based on
 * that count. Both buttons send the march id with the item request and close the dialog straight
 * away. UseCallBack later calls the handler once, and only when the reply reports success.
 */
using UnityEngine;
using System.Collections;
using System;
using Hashtable = System.Collections.Hashtable;

public class MarchCallbackDlg : UI.Dialog
{
	#region Define
	[Serializable]
	public class Panel
	{
		public UILabel itemCount;
		public Color zeroCountColor;
		public Color normalCountColor;

		public UILabel itemPrice;

		public UIButton BT_use;
		public UIButton BT_buy;
		public UIButton BT_close;

        public UILabel onMarchRecallTip;
	}

	public class Parameter : UI.Dialog.DialogParameter
	{
		public long marchId;
        public Action<long> recallHandler;
	}

	protected struct Data
	{
		public long marchId;
	}

	#endregion

    private const string RECALL_SHOPITEM_ID = "shopitem_marchrecall";

    [SerializeField] 
	private Panel panel;

	private Data data = new Data();

    private System.Action<long> Handler;

    /// <summary>
    /// Write-only. Setting it writes the count label, picks the zero or normal colour, and shows
    /// only one of the two buttons: buy when the value is 0, use for any other value.
    /// </summary>
    private int _itemCount
    {
        set
        {
            panel.itemCount.text = value.ToString();
            panel.itemCount.color = (value == 0) ? panel.zeroCountColor : panel.normalCountColor;
			panel.BT_buy.gameObject.SetActive(value == 0);
			panel.BT_use.gameObject.SetActive(value != 0);
        }
    }

    public override void OnShow(UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        var parameter = orgParam as Parameter;
        // With a parameter of another type, the dialog keeps the march id and handler it held
        // before.
        if (parameter == null)
            return;
        data.marchId = parameter.marchId;
        Handler = parameter.recallHandler;
        _itemCount = ItemBag.Instance.GetItemCountByShopID(RECALL_SHOPITEM_ID);
        Utils.SetPriceToLabel(panel.itemPrice, ItemBag.Instance.GetShopItemPrice(RECALL_SHOPITEM_ID));

        // The tip is shown only when the player holds none of the item. The count is read again
        // here rather than reused.
        if (ItemBag.Instance.GetItemCountByShopID(RECALL_SHOPITEM_ID) > 0)
        {
            panel.onMarchRecallTip.gameObject.SetActive(false);
        }
        else
        {
            panel.onMarchRecallTip.gameObject.SetActive(true);
        }
    }

    public override void OnHide(UI.UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }

	public void OnUserButtonClick()
    {
        Hashtable postData = new Hashtable();
        postData.Add("march_id", data.marchId);
        // The dialog closes without waiting for the reply; the outcome reaches UseCallBack after
        // the dialog is gone.
        ItemBag.Instance.UseItemByShopItemID(RECALL_SHOPITEM_ID,postData, UseCallBack);
		UI.UIManager.inst.CloseDlg();
	}

    /// <summary>
    /// The handler is cleared after its first call, so a later successful reply does not fire it
    /// again.
    /// </summary>
    private void UseCallBack(bool success, object result)
    {
        if (success && Handler!=null)
        {
            Handler(data.marchId);
            Handler = null;
        }
    }

	public void OnBuyButtonClick()
	{
        int needPrice = ItemBag.Instance.GetShopItemPrice(RECALL_SHOPITEM_ID);
        // A price equal to the player's currency is enough to buy. A higher price shows the gold
        // tip and closes the dialog without sending any request.
        if (needPrice > PlayerData.inst.hostPlayer.Currency)
        {
            Utils.ShowNotEnoughGoldTip();
            UI.UIManager.inst.CloseDlg();
        }
        else
        {
            Hashtable postData = new Hashtable();
            postData.Add("march_id", data.marchId);
            ItemBag.Instance.BuyAndUseShopItem(RECALL_SHOPITEM_ID, postData, UseCallBack);
		    UI.UIManager.inst.CloseDlg();
        }
	}

	public void OnCloseButtonClick()
	{
		UI.UIManager.inst.CloseDlg();
    }
}
