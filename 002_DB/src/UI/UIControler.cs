using UnityEngine;

namespace UI
{
	/// <summary>
	/// Base of every view that UIManager runs: dialogs, popups, HUDs and system blockers. UIManager
	/// drives its life in this order: Create once after the view is loaded, Open when it joins its
	/// stack, Show and Hide as it comes to the top or goes under another view, Close when it leaves
	/// its stack, then Finalize just before the view is destroyed. Each step calls the matching On
	/// hook that the views override.
	/// </summary>
	public class UIControler : MonoBehaviour
	{
		/// <summary>
		/// Base of the parameters handed to the hooks; each view type nests its own.
		/// </summary>
		public class UIParameter
		{
		}

		public virtual void OnCreate(UIParameter orgParam = null)
		{
		}

		public virtual void OnOpen(UIParameter orgParam = null)
		{
		}

		public virtual void OnShow(UIParameter orgParam = null)
		{
		}

		public virtual void OnHide(UIParameter orgParam = null)
		{
		}

		public virtual void OnClose(UIParameter orgParam = null)
		{
		}

		public virtual void OnFinalize(UIParameter orgParam = null)
		{
		}

		protected virtual void _Create(UIParameter orgParam)
		{
			OnCreate(orgParam);
		}

		protected virtual void _Open(UIParameter orgParam)
		{
			OnOpen(orgParam);
		}

		/// <summary>
		/// Activates the view, then runs OnShow, so OnShow sees the view active.
		/// </summary>
		protected virtual void _Show(UIParameter orgParam)
		{
			gameObject.SetActive(true);
			OnShow(orgParam);
		}

		/// <summary>
		/// Runs OnHide while the view is still active, then deactivates it.
		/// </summary>
		protected virtual void _Hide(UIParameter orgParam)
		{
			OnHide(orgParam);
			gameObject.SetActive(false);
		}

		protected virtual void _Close(UIParameter orgParam)
		{
			OnClose(orgParam);
		}

		protected virtual void _Finalize(UIParameter orgParam)
		{
			OnFinalize(orgParam);
		}

		/// <summary>
		/// Each step is entered before its hooks run, so a hook already sees the view in it.
		/// </summary>
		protected UIControlerState _state = new UIControlerState();

		internal void RunCreate(UIParameter orgParam)
		{
			_state.Enter(this, UIControlerState.Step.Created);
			_Create(orgParam);
		}

		internal void RunOpen(UIParameter orgParam)
		{
			_state.Enter(this, UIControlerState.Step.Opened);
			_Open(orgParam);
		}

		internal void RunShow(UIParameter orgParam)
		{
			_state.Enter(this, UIControlerState.Step.Shown);
			_Show(orgParam);
		}

		internal void RunHide(UIParameter orgParam)
		{
			_state.Enter(this, UIControlerState.Step.Hidden);
			_Hide(orgParam);
		}

		internal void RunClose(UIParameter orgParam)
		{
			_state.Enter(this, UIControlerState.Step.Closed);
			_Close(orgParam);
		}

		internal void RunFinalize(UIParameter orgParam)
		{
			_state.Enter(this, UIControlerState.Step.Finalized);
			_Finalize(orgParam);
		}
	}
}
