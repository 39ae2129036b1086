/*
 * Builds the scrollable list of slots for one rally and keeps it current. SetData destroys the old
 * items and rebuilds the list. For attack rallies it adds joined marches by id, then empty
 * unlocked slots, then one locked slot; for defense it adds reinforcement marches by start time. A
 * per-second tick refreshes every item. Rally changes set needRefresh so Update rebuilds on the
 * next frame, and removal of the rally leaves the view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DB;
using UI;

public class AllianceRallySlotContainer : MonoBehaviour {
	public AllianceRallySlotItem itemPrefab;
	public UIScrollView scroll;
	public UITable tabel;

	long rally_id;
	bool isDestroy = false;
	List<AllianceRallySlotItem> items = new List<AllianceRallySlotItem> ();
	/// <summary>
	/// Maps march id to its item; it is filled only in the attack layout.
	/// </summary>
	Dictionary<long, AllianceRallySlotItem> itemsDic = new Dictionary<long, AllianceRallySlotItem> ();
	/// <summary>
	/// Empty unlocked slots in display order, handed out one by one by GetEmptyItem.
	/// </summary>
	Queue<AllianceRallySlotItem> emptyItems = new Queue<AllianceRallySlotItem> ();
	/// <summary>
	/// Set by rally changes and cleared by SetData, so several changes in one frame cause one
	/// rebuild in Update.
	/// </summary>
	bool needRefresh = false;
	void OnDestroy()
	{
		isDestroy = true;
	}
	public void SetData(long rally_id)
	{
		needRefresh = false;
		// Ignored once destroyed, since Update or a pending event may still call in.
		if (isDestroy)
			return;
		this.rally_id = rally_id;
		Clear ();
		RallyData rally = DBManager.inst.DB_Rally.Get (rally_id);
        if (rally == null)
        {
            UIManager.inst.CloseDlg();
            return;
        }

        if (!rally.IsDefense()) {
			List<long> marchId = new List<long> ();
			foreach(var key in rally.slotsInfo_joined.Keys) {
				RallySlotInfo  slot = rally.slotsInfo_joined [key];
				marchId.Add(slot.marchId);
			}
			// Ascending march id gives a stable order, and slot numbering starts at 1.
			marchId.Sort ();
			int slotIndex = 0;
			for (int i = 0; i < marchId.Count; i++) {
				slotIndex++;
				AllianceRallySlotItem item = GetItem ();
				item.OnOpenCallBackDelegate = OnOpenHandler;
				item.SetData (slotIndex,marchId [i], rally_id);
				items.Add (item);
				itemsDic.Add (marchId [i], item);
			}
			// E.g. 5 unlocked and 3 joined give marches in slots 1-3, empty slots 4-5 and a locked
			// slot 6. A negative count adds no empty slots.
			int emptyCount = rally.unlockSlotNumber - marchId.Count;
			for (int i = 0; i < emptyCount; i++) {
				slotIndex++;
				AllianceRallySlotItem item = GetItem ();
				item.Empty (slotIndex,rally_id);
				items.Add (item);
				emptyItems.Enqueue (item);
			}
			AllianceRallySlotItem itemLock = GetItem ();
			slotIndex++;
			itemLock.Lock (slotIndex,rally_id);
			items.Add (itemLock);
		} else {
			List<MarchData> marchList = DBManager.inst.DB_March.GetReinforceByUid (rally.targetUid);
			// Earliest start time first, numbered from 1.
			marchList.Sort (CompareByTime);
			for (int i = 0; i < marchList.Count; i++) {
				AllianceRallySlotItem item = GetItem ();
				items.Add (item);
				item.SetData (i + 1, marchList[i].marchId, rally_id);
			}
		}

		tabel.Reposition ();
		// The scroll reset waits 0.01 s for the table layout to settle.
		Utils.ExecuteInSecs (0.01f, () => {
			scroll.ResetPosition ();
		});
		AddEventHandler ();
	}

	int CompareByTime (MarchData a, MarchData b)
	{
		return a.startTime.CompareTo(b.startTime);
	}


	#region event

	void AddEventHandler()
	{
		Oscillator.Instance.secondEvent += RefreshUI;

		DBManager.inst.DB_Rally.onRallyDataChanged += OnMarchDataChanged;
		DBManager.inst.DB_Rally.onRallyTargetDataRemove += OnRallyDataRemove;
	}
	void OnRallyDataRemove(long rallyId)
	{
		if (rallyId == rally_id) {
			RemoveEventHandler ();
			UIManager.inst.BackToPreDlg ();
		}
	}
	void RallyMarchCancel(long rallyId, long marchId)
	{
		if (rallyId == rally_id)
		{
			SetData(rally_id);
		}
	}

	void Update()
	{
		if (needRefresh) {
			SetData (rally_id);
		}
	}

	void RallyDataChanged(long rallyId)
	{
		if (rallyId == rally_id)
		{
			SetData(rally_id);
		}
	}


	void OnMarchDataChanged(long rally_id){
		if (this.rally_id == rally_id) {
			needRefresh = true;
		}
	}

	void RallyMarchChange(long rallyId, long marchId)
	{
		if (rallyId == rally_id)
		{
			AllianceRallySlotItem item =  GetEmptyItem();
			item.SetData(marchId, rallyId);
		}
	}
	void RefreshUI(int time)
	{
		for(int i=0; i<items.Count;++i){
			items [i].Refresh ();
		}
	}


	#endregion
	void OnDisable()
	{
		RemoveEventHandler ();
	}
	void RemoveEventHandler()
	{
		// Handlers are detached only when GameEngine.IsReady() is true, so the singletons are not
		// touched otherwise.
		if (GameEngine.IsReady ()) {
			Oscillator.Instance.secondEvent -= RefreshUI;
			DBManager.inst.DB_Rally.onRallyDataChanged -= OnMarchDataChanged;
			DBManager.inst.DB_Rally.onRallyTargetDataRemove -= OnRallyDataRemove;
		}
	}

	void OnOpenHandler()
	{
		tabel.repositionNow = true;
		tabel.Reposition ();
	}

	AllianceRallySlotItem GetEmptyItem()
	{
		// Returns null when no empty slot is queued.
		if (emptyItems.Count > 0)
			return emptyItems.Dequeue ();
		return null;
	}

	AllianceRallySlotItem GetItem()
	{
		GameObject go = Utils.DuplicateGOB (itemPrefab.gameObject, tabel.transform);
		AllianceRallySlotItem script = go.GetComponent<AllianceRallySlotItem> ();
		NGUITools.SetActive (go, true);
		return script;
	}

	public void Clear()
	{
		itemsDic.Clear ();
		RemoveEventHandler ();
		for(int i=0; i<items.Count;++i)
		{
			items [i].Clear ();
			NGUITools.SetActive(items[i].gameObject, false);
			items [i].transform.parent = this.transform;
			// Destroy is deferred to the end of the frame, so deactivating first hides the item at
			// once.
			Destroy (items [i].gameObject);
		}
		items.Clear ();
	}
}
