/*
 * Asks the player to confirm spending gold, with an optional countdown that lowers the price each
 * second. OnShow fills the labels from a Parameter and, when lefttime is positive, hooks
 * Instance_secondEvent to the Oscillator's secondEvent. Each tick then recomputes goldnum, the
 * colour of the cost and the remaining-time text. The confirm path checks the player's Currency
 * against the current goldnum, while the close button and OnHide run the close callback and unhook
 * the tick handler. OnShow must come first, and all of these share the param it stores.
 */
using I2.Loc;
using System;
using UI;
using UnityEngine;

public class GoldConsumePopup : Popup
{
	public class Parameter : PopupParameter
	{
		public Action confirmButtonClickEvent;

		public string description;

		public int goldNum;

		public int lefttime;

		public int freetime;

		public int unitprice;

		public Action closeButtonCallbackEvent;
	}

	[Serializable]
	protected class Panel
	{
		public UILabel LB_description;

		public UILabel LB_GOLDNUM;

		public UILabel LB_LEFTTIME;

		public UILabel freeLabel;

		public UISprite goldIcon;

		public Color normalColor = Color.white;
	}

	private Parameter param;

	private Action onConfirmButtonClick;

	private Action onCloseButtonClick;

	[SerializeField]
	private Panel panel;

	private float goldnum;

	private int lefttime;

	private int unitprice;

	private int freeTime;

	public void OnCloseButtonClick()
	{
		if (onCloseButtonClick != null)
		{
			onCloseButtonClick();
			// Cleared after running so that the OnHide following the close does not call it a
			// second time.
			onCloseButtonClick = null;
		}
		// Tests the original param.lefttime, the same condition under which OnShow subscribed, not
		// the decremented field.
		if (param.lefttime > 0)
		{
			Oscillator.Instance.secondEvent -= Instance_secondEvent;
		}
		UIManager.inst.ClosePopup(ID, null);
	}

	public void OnButtonClick()
	{
		if (GameEngine.Instance.PlayerData.hostPlayer.Currency >= goldnum)
		{
			if (onConfirmButtonClick != null)
			{
				onConfirmButtonClick();
			}
			onCloseButtonClick = null;
			UIManager.inst.ClosePopup(ID, null);
		}
		else
		{
			// Not enough gold is handled as a cancel: the close callback runs and the popup
			// closes, then the tip is shown.
			OnCloseButtonClick();
			Utils.ShowNotEnoughGoldTip();
		}
	}

	private void Instance_secondEvent(int obj)
	{
		lefttime--;
		// Only the seconds beyond the free allowance cost gold. With lefttime 100 ticking to 99
		// and freetime 30, num is 69 and the cost is CalculateCost(69, unitprice); at 30 or below
		// the cost is 0.
		int num = lefttime - freeTime;
		if (num > 0)
		{
			goldnum = ItemBag.CalculateCost(num, unitprice);
		}
		else
		{
			goldnum = 0f;
		}
		panel.LB_GOLDNUM.text = ((int)goldnum).ToString();
		if (GameEngine.Instance.PlayerData.hostPlayer.Currency >= goldnum)
		{
			panel.LB_GOLDNUM.color = panel.normalColor;
		}
		else
		{
			panel.LB_GOLDNUM.color = Color.red;
		}
		// Once the cost is free, the gold widgets are swapped for the free label, and no later
		// tick switches them back.
		if (goldnum <= 0f)
		{
			panel.freeLabel.gameObject.SetActive(value: true);
			panel.goldIcon.gameObject.SetActive(value: false);
			panel.LB_GOLDNUM.gameObject.SetActive(value: false);
		}
		string text = Utils.FormatTime(lefttime, show_sencond: true);
		panel.LB_LEFTTIME.text = ScriptLocalization.Get("id_time_remaining", false) + "[F57F00FF]" + text + "[-]";
	}

	public override void OnShow(UIParameter orgParam)
	{
		base.OnShow(orgParam);
		param = (orgParam as Parameter);
		panel.LB_description.text = param.description;
		onConfirmButtonClick = param.confirmButtonClickEvent;
		goldnum = param.goldNum;
		panel.LB_GOLDNUM.text = param.goldNum.ToString();
		if (GameEngine.Instance.PlayerData.hostPlayer.Currency >= goldnum)
		{
			panel.LB_GOLDNUM.color = panel.normalColor;
		}
		else
		{
			panel.LB_GOLDNUM.color = Color.red;
		}
		lefttime = param.lefttime;
		string text = Utils.FormatTime(lefttime, show_sencond: true);
		panel.LB_LEFTTIME.text = ScriptLocalization.Get("id_time_remaining", false) + "[F57F00FF]" + text + "[-]";
		onCloseButtonClick = param.closeButtonCallbackEvent;
		freeTime = param.freetime;
		unitprice = param.unitprice;
		panel.freeLabel.gameObject.SetActive(value: false);
		if (param.lefttime > 0)
		{
			Oscillator.Instance.secondEvent += Instance_secondEvent;
			panel.LB_LEFTTIME.gameObject.SetActive(value: true);
		}
		else
		{
			panel.LB_LEFTTIME.gameObject.SetActive(value: false);
			if (goldnum <= 0f)
			{
				panel.freeLabel.gameObject.SetActive(value: true);
				panel.goldIcon.gameObject.SetActive(value: false);
				panel.LB_GOLDNUM.gameObject.SetActive(value: false);
			}
		}
	}

	public override void OnHide(UIParameter orgParam)
	{
		base.OnHide(orgParam);
		// Hiding fires the close callback (unless it already ran or the user confirmed) and
		// detaches the tick handler, so the Oscillator stops
		// updating a hidden popup.
		if (onCloseButtonClick != null)
		{
			onCloseButtonClick();
		}
		if (param.lefttime > 0)
		{
			Oscillator.Instance.secondEvent -= Instance_secondEvent;
		}
	}
}
