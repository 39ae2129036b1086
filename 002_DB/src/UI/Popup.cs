/*
 * Base for popups. Opening and closing register popupType with BuilderFactory, and closing also
 * calls onPriorityClose. The depth methods shift every UIPanel below the popup, inactive ones
 * included, so it can sit above others.
 */
using System;
using UnityEngine;

namespace UI
{
	public class Popup : UIControler
	{
		public class PopupParameter : UIParameter
		{
		}

		[HideInInspector]
		public string popupType;

		[HideInInspector]
		public int ID;

		public Action<Popup> onPriorityClose;

		public int panelsDepth
		{
			get;
			private set;
		}

		public int ResetPanelDepth(int basePanelDepth)
		{
			UIPanel[] componentsInChildren = base.gameObject.GetComponentsInChildren<UIPanel>(includeInactive: true);
			int num = 0;
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				// Adds rather than sets: panels at 0 and 3 with base 10 become 11 and 14,
				// returning 14 with panelsDepth 4. Calling it again shifts them further.
				componentsInChildren[i].depth += basePanelDepth + 1;
				if (componentsInChildren[i].depth > num)
				{
					num = componentsInChildren[i].depth;
				}
			}
			panelsDepth = num - basePanelDepth;
			return num;
		}

		public int IncreasePanelDepth(int depth = 1)
		{
			UIPanel[] componentsInChildren = base.gameObject.GetComponentsInChildren<UIPanel>(includeInactive: true);
			// Returns the lowest depth after the shift, or int.MaxValue when the popup has no
			// panels.
			int num = int.MaxValue;
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				componentsInChildren[i].depth += depth;
				if (componentsInChildren[i].depth < num)
				{
					num = componentsInChildren[i].depth;
				}
			}
			return num;
		}

		public int DecreasePanelDepth(int depth = 1)
		{
			UIPanel[] componentsInChildren = base.gameObject.GetComponentsInChildren<UIPanel>(includeInactive: true);
			// Works like IncreasePanelDepth but subtracts; the result is again the lowest depth.
			int num = int.MaxValue;
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				componentsInChildren[i].depth -= depth;
				if (componentsInChildren[i].depth < num)
				{
					num = componentsInChildren[i].depth;
				}
			}
			return num;
		}

		protected override void _Open(UIParameter orgParam)
		{
			BuilderFactory.Instance.Register(popupType, BuilderFactory.UIType.popup);
			base._Open(orgParam);
		}

		protected override void _Close(UIParameter orgParam)
		{
			BuilderFactory.Instance.Unregister(popupType, BuilderFactory.UIType.popup);
			base._Close(orgParam);
		}

		public override void OnClose(UIParameter orgParam)
		{
			base.OnClose(orgParam);
			if (onPriorityClose != null)
			{
				onPriorityClose(this);
			}
		}
	}
}
