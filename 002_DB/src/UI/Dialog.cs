/*
 * Base for stacked dialogs. Opening registers dialogType with BuilderFactory as a dialog and
 * closing unregisters it. OnShow wires the back and close buttons, showing back only when more
 * than one dialog is on the stack. The back and close keys run those buttons' click delegates, or
 * call UIManager directly when a button is absent.
 */
using System;
using UnityEngine;
using UI;

namespace UI
{
	public abstract class Dialog : UIControler
	{
		[HideInInspector]
		public string dialogType;

		[SerializeField]
		public UIManagerPanel uiManagerPanel;

		public void SetButtons(bool showBack = true)
		{
			if (uiManagerPanel.BT_Back != null)
			{
				uiManagerPanel.BT_Back.gameObject.SetActive(showBack);
				// Adding only to an empty onClick list keeps repeated shows from stacking the
				// handler; a delegate already set elsewhere also stops it being added.
				if (uiManagerPanel.BT_Back.onClick.Count == 0)
				{
					uiManagerPanel.BT_Back.onClick.Add(new EventDelegate(new EventDelegate.Callback(OnBackButtonPress)));
				}
			}
			if (uiManagerPanel.BT_Close != null && uiManagerPanel.BT_Close.onClick.Count == 0)
			{
				uiManagerPanel.BT_Close.onClick.Add(new EventDelegate(new EventDelegate.Callback(OnCloseButtonPress)));
			}
		}

		protected override void _Open(UIParameter orgParam)
		{
			BuilderFactory.Instance.Register(dialogType, BuilderFactory.UIType.dialog);
			base._Open(orgParam);
		}

		protected override void _Close(UIParameter orgParam)
		{
			BuilderFactory.Instance.Unregister(dialogType, BuilderFactory.UIType.dialog);
			base._Close(orgParam);
		}

		public override void OnShow(UIParameter orgParam)
		{
			base.OnShow(orgParam);
			SetButtons(UIManager.inst.dialogStackCount > 1);
		}

		public void OnBackButtonPress()
		{
			// A subclass's OnBackHandler runs before UIManager returns to the previous dialog.
			OnBackHandler();
			UIManager.inst.BackToPreDlg(null, null);
		}

		protected virtual void OnBackHandler()
		{
		}

		public void OnBackKeyPress()
		{
			if (uiManagerPanel.BT_Back != null)
			{
				EventDelegate.Execute(uiManagerPanel.BT_Back.onClick);
			}
			else
			{
				UIManager.inst.BackToPreDlg(null, null);
			}
		}

		public void OnCloseKeyPress()
		{
			if (uiManagerPanel.BT_Close != null)
			{
				EventDelegate.Execute(uiManagerPanel.BT_Close.onClick);
			}
			else
			{
				UIManager.inst.CloseDlg(null);
			}
		}

		public void OnCloseButtonPress()
		{
			UIManager.inst.CloseDlg(null);
		}

		public class DialogParameter : UIParameter
		{
		}

		[Serializable]
		public class UIManagerPanel
		{
			public UIButton BT_Back;

			public UIButton BT_Close;
		}
	}
}
