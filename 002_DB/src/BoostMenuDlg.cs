/*
 * Boost menu dialog that builds one BoostContainer per boost category: battle, economy and
 * general, or only the category passed in its parameter. Each container reports once when its grid
 * is laid out. After the expected number of reports, the outer table is repositioned and the
 * scroll view reset. Containers and their data are torn down both on open and on close.
 */
using System;
using UnityEngine;
using UI;

public class BoostMenuDlg : UI.Dialog {

	public  BoostContainer containerPrefab;
	public  UIScrollView scrollView;
	public  UITable container;

	public class BoostMenuDlgParameter : UI.Dialog.DialogParameter
	{
		public  BoostCategory DisplayCategory =  BoostCategory.none;
		public  bool IsResetPosition = true;
	}

	private BoostMenuDlgParameter param;
	private int index = 0;
	private BetterList<BoostContainer> _containers = new BetterList<BoostContainer> ();
	private BetterList<BoostContainerData> _totalData = new BetterList<BoostContainerData> ();

	private BoostCategory DisplayCategory = BoostCategory.none;
	/// <summary>
	/// The number of container reports expected before the table is laid out. It is set in UpdateUI
	/// and lowered for each empty category.
	/// </summary>
	private int count = 3;

	public void OnBackBtPress()
	{
		UIManager.inst.BackToPreDlg ();
	}

	void OnBoostContainerClick(BoostCategory category, BoostType type)
	{
		BoostsItemsDlg.BoostListDialogParameter param = new BoostsItemsDlg.BoostListDialogParameter ();
		param.Type = category;
		param.SubType = type;
		UIManager.inst.OpenDlg ("Boost/Boosts_Items",param,true);
	}

	public override void OnOpen (UIControler.UIParameter orgParam = null)
	{
		base.OnShow (orgParam);

		param = orgParam as BoostMenuDlgParameter;
		Clear ();

		if (param != null) {
			DisplayCategory = param.DisplayCategory;
		} else {
			DisplayCategory = BoostCategory.none;
		}
		
		UpdateUI();
	}

	private void RestScrollView()
	{
		if(param == null)
		{
			scrollView.ResetPosition();
		}
		if (param != null && param.IsResetPosition) {
			scrollView.ResetPosition ();
		}
	}

	public override void OnClose (UIControler.UIParameter orgParam = null)
	{
		base.OnClose (orgParam);
		Clear ();
	}

	private void UpdateUI()
	{
		if (DisplayCategory == BoostCategory.none) {
			count = 3;
			AddBoostContainer (BoostCategory.battle);
			AddBoostContainer (BoostCategory.economy);
			AddBoostContainer (BoostCategory.general);
		}else {
			count = 1;
			AddBoostContainer (DisplayCategory);
		} 

	}

	void OnRePositionHandler ()
	{
		// For example, if economy has no boosts, count is 2, so the table repositions on the
		// second report and index restarts at 0.
		index++;
		if (index == count) {
			index = 0;
			container.repositionNow = true;
			container.Reposition ();
			RestScrollView ();
		}
	}

	private void OnRestComplete()
	{
		container.onReposition -= OnRestComplete;
		NGUITools.AddWidgetCollider (container.gameObject, true);

	}

	private void AddBoostContainer(BoostCategory category)
	{
		BoostContainerData data = new BoostContainerData (category);
		if (data.IsEmpty()) {
			count--;
			return;
		}
		containerPrefab.gameObject.SetActive (true);
		GameObject go = NGUITools.AddChild(container.gameObject,containerPrefab.gameObject);
		BoostContainer item = go.AddMissingComponent<BoostContainer> ();
		// Assigned before SetData, because SetData builds the rows and hooks the grid reposition
		// that later calls this handler.
		item.OnRepositionHandler = OnRePositionHandler;
		item.SetData (data);
		item.OnBoostContainerClick = OnBoostContainerClick;
		_totalData.Add (data);
		_containers.Add (item);
		containerPrefab.gameObject.SetActive (false);
	}

	private void Clear()
	{
		foreach (BoostContainer container in _containers) {
			container.gameObject.SetActive (false);
			NGUITools.Destroy (container.gameObject);
		}
		// Clearing each data object unsubscribes it from JobManager events.
		foreach (BoostContainerData data in _totalData) {
			data.Clear ();
		}
		_totalData.Clear ();
		_containers.Clear ();
	}
		
}
