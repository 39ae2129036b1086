/*
 * Lists the alliance buildings of the selected category as pooled AllianceBuildingItem rows.
 * UpdateUI rebuilds every row and is deferred until Start has run. It runs again on a category
 * change, when fortress data is removed from DB_AllianceFortress, and on a delFortress message,
 * which first deletes the player's cached fortress. OnClose returns the rows to the pool, clears
 * the pool and detaches both handlers.
 */
using System.Collections.Generic;

public class AllianceCityDlg : UI.Dialog {



    public class Parameter : UI.Dialog.DialogParameter {
        public Coordinate targetLocation;
    }

	public UILabel title;
	public UIButtonBar buttonBar;
	public UIGrid grid;
	public AllianceBuildingItem itemPrefab;
	public UIScrollView scrollView;
	public UnityEngine.GameObject itemRoot;
	private bool init;
	private bool needRefresh;
	private bool isStart;
	private GameObjectPool pools = new GameObjectPool();
	private List<AllianceBuildingItem> items = new List<AllianceBuildingItem>();
	private HubPort cancelRall = MessageHub.inst.GetPortByAction("delFortress");
	private AllianceCityDlg.Parameter m_Parameter;
	/// <summary>
	/// Maps the button index straight to a category number; only indices 0 to 5 are covered.
	/// </summary>
	private int[] BUILDING_CATEGORIES = new int[] { 0, 1, 2, 3, 4, 5 };
	public override void OnOpen(UI.UIControler.UIParameter orgParam) {
		base.OnOpen(orgParam);
		m_Parameter = orgParam as Parameter;
		UpdateUI();
		addEventHandler();
	}

	public override void OnClose(UI.UIControler.UIParameter orgParam) {
		base.OnClose(orgParam);
		Clear();
		pools.Clear();
		removeEventHandler();
	}

	/// <summary>
	/// If OnOpen asked for a refresh before Start, the deferred rebuild happens here.
	/// </summary>
	void Start() {
		isStart = true;
		if (needRefresh) {
			UpdateUI();
		}
	}
	
	void UpdateUI()
    {
		if(!isStart)
        {
			needRefresh = true;
			return;
		}
		 title.text = I2.Loc.ScriptLocalization.Get("alliance_city_uppercase_title", false);
		needRefresh = false;
		Init();
		Clear();
		List<AllianceBuildingStaticInfo> arr = ConfigManager.inst.DB_AllianceBuildings.GetTotalBuildings(BUILDING_CATEGORIES[buttonBar.SelectedIndex]);
		for (int i = 0; i < arr.Count; i++) {
			AllianceBuildingItem item = GetItem();
			item.SetData(arr[i].internalId, m_Parameter);
			items.Add(item);
		}
		grid.repositionNow = true;
		grid.Reposition();
		scrollView.ResetPosition();
	}

	void OnMarchCollitionHandler(object orgSrc)
    {
		DB.DBManager.inst.DB_AllianceFortress.DelMyFortressData();
		UpdateUI();
	}
	/// <summary>
	/// Runs once per dialog instance: it selects category 0, hooks the button bar and sets up the
	/// pool from the item prefab.
	/// </summary>
	void Init()
    {
		if (!init) {
			init = true;
			buttonBar.SelectedIndex = 0;
			buttonBar.OnSelectedHandler = OnSelectedHandler;
			pools.Initialize(itemPrefab.gameObject, itemRoot);
		}
	}

	void addEventHandler() {
		DB.DBManager.inst.DB_AllianceFortress.onDataRemoved += OnRemove;
		cancelRall.AddEvent(OnMarchCollitionHandler);
	}

	void OnRemove(DB.AllianceFortressData data) {
		UpdateUI();
	}

	void removeEventHandler() {
		DB.DBManager.inst.DB_AllianceFortress.onDataRemoved -= OnRemove;
		cancelRall.RemoveEvent(OnMarchCollitionHandler);
	}

	void OnSelectedHandler(int index) {
		UpdateUI();
	}

	/// <summary>
	/// Each row's Clear unhooks its per-second refresh before the object goes back to the pool, so
	/// released rows stop refreshing.
	/// </summary>
	void Clear()
    {
		for (int i = 0; i < items.Count; i++) {
			items[i].Clear();
			pools.Release(items[i].gameObject);
		}
		items.Clear();
	}

	AllianceBuildingItem GetItem()
    {
		UnityEngine.GameObject obj = pools.AddChild(grid.gameObject);
		AllianceBuildingItem script = obj.GetComponent<AllianceBuildingItem>();
		NGUITools.SetActive(obj, true);
		return script;
	}


}
