using UnityEngine;
using DB;

namespace March
{
	/// <summary>
	/// One march on the kingdom map: its row in DB_March and, in PVP mode, the troop view that
	/// shows it. The view comes from PVPSystem's troop view pool and goes back to it on DeleteView.
	/// </summary>
	public class March
	{
		private long _marchId;
		private MarchData _marchData;
		private MarchViewControler _troopsView;

		public March(long marchId)
		{
			_marchId = marchId;
			_marchData = DBManager.inst.DB_March.Get(marchId);
		}

		/// <summary>
		/// The row read when the march was made or last reloaded. It stays set after the row leaves
		/// DB_March, so a removed march still answers with its last data.
		/// </summary>
		public MarchData marchData
		{
			get
			{
				return _marchData;
			}
		}

		public MarchViewControler troopsView
		{
			get
			{
				return _troopsView;
			}
		}

		/// <summary>
		/// Rereads the row and, in PVP mode only, takes a troop view if there is none yet and
		/// rebuilds its states from the row. Outside PVP mode only the row is refreshed.
		/// </summary>
		public void ReloadControler()
		{
			MarchData data = DBManager.inst.DB_March.Get(_marchId);
			if (data != null)
				_marchData = data;
			if (_marchData == null || GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
				return;
			if (_troopsView == null)
			{
				_troopsView = PVPSystem.inst.troopViewManager.GetTroopView(_marchId);
				_troopsView.owner = this;
			}
			_troopsView.marchData = _marchData;
			_troopsView.ReloadControler();
		}

		/// <summary>
		/// Hands the troop view back to the pool. The march itself stays, so ReloadControler can
		/// show it again.
		/// </summary>
		public void DeleteView()
		{
			if (_troopsView != null)
			{
				MarchViewControler view = _troopsView;
				_troopsView = null;
				view.ReleaseTroops();
			}
		}

		public void Recall()
		{
			if (_troopsView != null)
				_troopsView.RecallHandler();
		}

		public void RallyAttackDone()
		{
			if (_troopsView != null)
				_troopsView.SetRallyAttackDone();
		}

		public void FortressAttackDone()
		{
			if (_troopsView != null)
				_troopsView.SetFortressAttackDone();
		}

		/// <summary>
		/// Drops the view and takes the march out of the march system.
		/// </summary>
		public void Dispose()
		{
			DeleteView();
			GameEngine.Instance.marchSystem.DisposeMarch(_marchId);
		}
	}
}
