/*
 * Shows the alliance donation ranking as a popup with tabs. Showing the popup or picking a tab
 * sends "Alliance:getRank" with the player's uid and the tab index. The reply gives a countdown
 * and a rank list; the list is decoded, ranked by its position, sorted and laid out as pooled rows
 * under a table. A serial counter drops replies that arrive after a newer request or after the
 * popup hides. A once-a-second event counts the remaining time down, and rows move between the
 * table and a stack pool through Clear and GetItem.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;

public class AllianceDonateRankPopUp : Popup{
	const int DAY_SECOND = 60 * 60 * 24;
	public GameObject rankItemTemplate;
	public UIWrapContent container;
	public UITable tableContainer;
	public UIScrollView scrollView;
	public GameObject refreshContent;
	public UILabel remainTime;
	public UIButtonBar bar;
	/// <summary>
	/// Seconds remaining, taken from the server's "countdown" and reduced by one on each Process
	/// tick.
	/// </summary>
	int time;
	public UILabel title;

	/// <summary>
	/// Row views not currently shown, reused by GetItem before the template is duplicated again.
	/// </summary>
	private Stack<AllianceDonateRankItem> pools = new Stack<AllianceDonateRankItem>();
	List<AllianceDonateRankItemData> totals = new List<AllianceDonateRankItemData>();
	/// <summary>
	/// Rows currently parented under the table; Clear moves each one back to the pool.
	/// </summary>
	List<GameObject> items = new List<GameObject>();
	/// <summary>
	/// Bumped on every request and on hide; a reply is handled only if the serial it captured still
	/// matches.
	/// </summary>
	int requestSerial;

	public override void OnShow(UIControler.UIParameter orgParam){
		base.OnShow (orgParam);
		ToLoadData();
		AddEventHandler();
	}
	public override void OnHide (UIControler.UIParameter orgParam)
	{
		base.OnHide (orgParam);
		// Invalidates any pending reply so it cannot rebuild rows after the popup has hidden.
		requestSerial++;
		Clear ();
		RemoveEventHandler ();
	}

	private void CreateFakeData(){
		totals.Clear ();
		for (int i = 0; i < 10; i++) {
			AllianceDonateRankItemData item = new AllianceDonateRankItemData();
			item.Rank = i + 1;
			item.Name = "Test" + i;
			item.Alliance_EXP = i;
			item.Donation = i;
			item.Honor = i;

			totals.Add(item);
		}
	}

	/// <summary>
	/// A negative realIndex is made positive, so -3 shows totals[3] when there are at least four
	/// entries; an index past the end leaves the row as it was.
	/// </summary>
	private void InitItem(GameObject go,int wrapIndex, int realIndex){
		realIndex = Mathf.Abs(realIndex);
		AllianceDonateRankItem rankView = go.GetComponent<AllianceDonateRankItem>();
		AllianceDonateRankItemData rankData = null;
		if (totals.Count > realIndex) {
			rankData = totals [realIndex];
		}
		if (rankData != null) {
			rankView.SetData (rankData,realIndex);
		}
	}
	public void ToLoadData(int index = 0){
		//reload data
		Clear ();
		Hashtable postData = new Hashtable();
		postData.Add(AllianceDonateRankItemData.Params.UID, PlayerData.inst.uid);
		postData.Add ("index", index);
		// Captured per request, so a reply from an earlier tab is ignored once a newer tab has
		// been requested.
		int serial = ++requestSerial;
		RequestManager.inst.SendRequest("Alliance:getRank", postData, (ok, res) => { if (serial == requestSerial) LoadDataCallBack(ok, res); },true);
		bar.SelectedIndex = index;
	}
    private void Refresh()
    {
		// With an empty list UpdateUI is skipped, so the table stays empty and the countdown label
		// is not updated.
		totals.Sort (CompareItem);
		if (totals.Count > 0) {
			UpdateUI ();
		}
    }
	private void LoadDataCallBack(bool success, object result){
		
		if (success)
		{
			Hashtable data = result as Hashtable;
			if (data != null)
			{
				if (data.ContainsKey("countdown"))
				{
					string countDown = data["countdown"].ToString();
					int intCountDown = 0;
					// A countdown that is not numeric keeps the previous time.
					if(int.TryParse(countDown, out intCountDown))
					{
						time = intCountDown;

					}
				}
                if (data.ContainsKey("rank"))
                {
                    //排名数据
                    ArrayList rankList = data["rank"] as ArrayList;
                    if (rankList != null)
                    {
                        Clear();
                        totals.Clear();
                        for (int i = 0; i < rankList.Count; i++)
                        {
                            object itemData = rankList[i];
							AllianceDonateRankItemData item = new AllianceDonateRankItemData();
							item.Decode(itemData);
							// The decoded rank is replaced by the list position, so the server's
							// order alone sets the rank; the third entry gets Rank 3.
							item.Rank = i + 1;
							totals.Add(item);
                        }
                        //更新ui
                        Refresh();
                    }
                }
			}
		}
	}

	public void OnCloseHandler(){
		UIManager.inst.ClosePopup (ID);
	}
    private int CompareItem(AllianceDonateRankItemData itemA, AllianceDonateRankItemData itemB)
    {
		return itemA.Rank.CompareTo(itemB.Rank);
    }
	private void UpdateUI(){
		title.text = I2.Loc.ScriptLocalization.Get ("alliance_knowledge_donation_rankings_title", false);
		scrollView.gameObject.SetActive (false);
		// The refresh countdown is hidden on the third tab (index 2).
		NGUITools.SetActive (refreshContent, bar.SelectedIndex != 2);
		// FormatTime's second argument is true for every tab except the first.
		remainTime.text = Utils.FormatTime (time, bar.SelectedIndex > 0);
		GenerateCard ();
		scrollView.gameObject.SetActive (true);
		tableContainer.repositionNow = true;
		tableContainer.Reposition ();
		scrollView.ResetPosition ();
	}

	private void GenerateCard()
	{
		int maxCount = 6;
		for (int i = 0; i < totals.Count; i++) {
			AllianceDonateRankItem item = GetItem();
			item.transform.parent = tableContainer.transform;
			// After the rank sort, i + 1 equals each entry's Rank.
			item.SetData(totals[i], i+1);
			NGUITools.SetActive (item.gameObject, true);
			items.Add (item.gameObject);
		}

		// Example: 5 rows give true, so dragging is disabled when the rows fit; 6 or more keep
		// dragging on.
		scrollView.disableDragIfFits = totals.Count < maxCount;

	}
		
	private void Process(int timed){
		time--;
		remainTime.text = Utils.FormatTime (time, bar.SelectedIndex > 0);
	}

	private void AddEventHandler(){
		// Added in OnShow and removed in OnHide; these two calls must stay paired, or Process
		// would run twice per second.
		Oscillator.Instance.secondEvent += Process;
		bar.OnSelectedHandler += ButtonBarClickHandler;
	}
	private void ButtonBarClickHandler(int index){
		ToLoadData (index);
	}
	private void RemoveEventHandler(){
		bar.OnSelectedHandler -= ButtonBarClickHandler;
		Oscillator.Instance.secondEvent -= Process;
	}

	private AllianceDonateRankItem GetItem(){
		if (pools.Count > 0) {
			return pools.Pop();
		} else {
			GameObject go = Utils.DuplicateGOB(rankItemTemplate.gameObject);
			AllianceDonateRankItem st = go.GetComponent<AllianceDonateRankItem> ();
			return st;
		}
	}
	private void Clear(){
		container.gameObject.SetActive (false);
		for (int i = 0 ; i < items.Count; i++) {
			GameObject go = items[i];
			AllianceDonateRankItem item = go.GetComponent<AllianceDonateRankItem> ();
			item.Clear ();
			NGUITools.SetActive (item.gameObject, false);
			// Reparenting to the popup takes the row out of the table, so later repositioning
			// ignores pooled rows.
			item.transform.parent = this.transform;
			pools.Push (item);
		}
		items.Clear ();
	}
}
