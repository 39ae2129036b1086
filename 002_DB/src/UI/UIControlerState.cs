namespace UI
{
	/// <summary>
	/// The last step of its life (UIControler) that UIManager ran on a view, for views whose
	/// callbacks can arrive after they were hidden or closed.
	/// </summary>
	public class UIControlerState
	{
		public enum Step
		{
			None,
			Created,
			Opened,
			Shown,
			Hidden,
			Closed,
			Finalized
		}

		private UIControler _owner;
		private Step _step = Step.None;

		public Step step
		{
			get { return _step; }
		}

		/// <summary>
		/// Not open: not opened yet, or closed already.
		/// </summary>
		public bool isStatesInvalid
		{
			get { return _step < Step.Opened || _step >= Step.Closed; }
		}

		/// <summary>
		/// Shown and not hidden since: the view came to the top of its stack and has not gone under
		/// another view.
		/// </summary>
		public bool isStatesFocused
		{
			get { return _step == Step.Shown; }
		}

		/// <summary>
		/// Open and its object active, shown by UIManager or turned on by its owner.
		/// </summary>
		public bool isStatesDisplayed
		{
			get { return !isStatesInvalid && _owner != null && _owner.gameObject.activeInHierarchy; }
		}

		/// <summary>
		/// The step as a PopupState number.
		/// </summary>
		public int currentState
		{
			get { return (int)(_step == Step.Shown ? PopupState.SHOWING : PopupState.HIDDEN); }
		}

		public void Enter(UIControler owner, Step step)
		{
			_owner = owner;
			_step = step;
		}
	}
}
