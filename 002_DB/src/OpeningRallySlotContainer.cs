/*
 * Builds six rally slot rows from a prefab under an NGUI table when it starts, and hooks each
 * row's open callback to re-lay out the table. Clear tears all rows down again. The scroll view is
 * reset a short delay after the first table layout.
 */
using UnityEngine;
using System.Collections.Generic;

public class OpeningRallySlotContainer : MonoBehaviour {

	public OpeningRallySlotItem itemPrefab;
	public UIScrollView scroll;
	public UITable tabel;

	List<OpeningRallySlotItem> items = new List<OpeningRallySlotItem>();

	void Start () {
		for (int i = 0; i < 6; i++) {
			var slot = GetItem();
			items.Add(slot);
			// The callback is set before SetData because SetData copies it into the joined view;
			// in the other order that view would keep a null callback.
			slot.OnOpenCallBackDelegate = OnOpenHandler;
			slot.SetData(i);
		}
		tabel.Reposition ();
		Utils.ExecuteInSecs(0.01f,()=>{
			scroll.ResetPosition();
		});
	}

	/// <summary>
	/// Called when a joined slot opens; it forces the table to re-lay out its rows at once.
	/// </summary>
	void OnOpenHandler()
	{
		tabel.repositionNow = true;
		tabel.Reposition();
	}

	OpeningRallySlotItem GetItem()
	{
		var go = Utils.DuplicateGOB(itemPrefab.gameObject, tabel.transform);
		var item = go.GetComponent<OpeningRallySlotItem>();
		NGUITools.SetActive(go,true);
		return item;
	}

	public void Clear()
	{
		for (int i = 0; i < items.Count; i++) {
			items[i].Clear();
			NGUITools.SetActive(items[i].gameObject,false);
			items[i].transform.parent = this.transform;
			// This destroys the slot's GameObject, deactivated and moved under this container.
			GameObject.Destroy(items[i].gameObject);
		}
		items.Clear();
	}
}
