/*
 * Shows one leaderboard's ranked entries, fetched from the server with the action name and request
 * body passed in the dialog parameter. OnShow stores the title, action and body, and the request
 * is sent either there, once Start has run, or from Start itself, so the first show still sends
 * after the component starts. ResultHandler parses the returned "ranks" list and optional "mine"
 * entry, sorts them by rank, and UpdateUI rebuilds the pooled LeaderDetailItem rows and resets the
 * draggable scroll camera. Rows go back to the pool on close, back, or before each rebuild.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UI;
using DB;
using I2.Loc;

public class LeaderBoardDetailDlg : UI.Dialog
{
    /// <summary>
    /// optItemID 3 selects the dragon title header; method is the server action name and param the
    /// request body sent with it.
    /// </summary>
    public class LeaderBoardDetailDlgParamer : UI.Dialog.DialogParameter
    {
        public int optItemID;
        public List<RankData> datas;
        public RankData current;
        public string title;
        public string method;
        public Hashtable param;
    }

    private const string UP_ARROW_PATH = "Texture/LeaderboardIcons/icon_green_up";
    private const string DOWN_ARROW_PATH = "Texture/LeaderboardIcons/icon_red_down";

    public GameObject itemTemplate;
    public GameObject itemRoot;
    public UILabel titleLabel;
	public UITable tabel;
    public UILabel updownNum;
    public UITexture updownArrow;
    public UITexture IconTexture;
    public UILabel Name;
    public UILabel Fighting;
    public GameObject noJoinAllian;
    public UIDraggableCamera m_DraggableCamera;
    public UIDragCamera m_DragCamera;
    public UIViewport m_Viewport;
    public UIWidget bar;
    public UIWidget backBt;
    public UIWidget closeBt;
    public UILabel tip;
    public UILabel myRank;
    public GameObject rankTip;

    public GameObject normalTitle;
    public GameObject dragonTitle;

    private bool m_Initialized = false;
    
    /// <summary>
    /// Initialized on the first OnShow that carries a parameter, with rows parented under the
    /// table.
    /// </summary>
    private GameObjectPool m_ItemPool = new GameObjectPool();
    private List<LeaderDetailItem> leaderItem = new List<LeaderDetailItem>();

    private static Vector3 SCROLL_RESET_POSITION = new Vector3(-0.004882813f, -24, 0);

    private int lastRank;
    private int currentRank;

    private List<RankData> _datas;
    private RankData currentData;
    private string title;

    private string method = string.Empty;
    private int totalNum = int.Parse("10");
    /// <summary>
    /// sendRequest records that a request has gone out since the last OnShow; init records that
    /// Start has run. Together they make the request go out once per show, whichever of Start and
    /// OnShow comes first.
    /// </summary>
    private bool sendRequest;
    private bool init;
    private Hashtable reqParam;
    void Start()
    {
        // The scroll camera stays hidden until a result arrives; UpdateUI turns it back on when
        // there are entries.
        m_DraggableCamera.gameObject.SetActive(false);
        init = true;
        if (!sendRequest)
        {
            SendRequest(method, reqParam);
        }
    }

    void InitItemHandler(GameObject go, int wrapIndex, int realIndex)
    {
        LeaderDetailItem item = go.GetComponent<LeaderDetailItem>();

        // Mathf.Abs maps a negative index to the entry of the same magnitude, e.g. -2 reads entry
        // 2.
        RankData itemData = _datas[Mathf.Abs(realIndex)];
        item.SetData(itemData);
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        m_DraggableCamera.gameObject.SetActive(false);
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        LeaderBoardDetailDlgParamer param = orgParam as LeaderBoardDetailDlgParamer;
        // Without a leaderboard parameter, only the scroll camera visibility is restored from the
        // entries already loaded, so _datas must have been set by an earlier result.
        if (param == null)
        {
            m_DraggableCamera.gameObject.SetActive(_datas.Count>0);
            return;
        }
		
		if(!m_Initialized)
        {
            m_ItemPool.Initialize(itemTemplate, tabel.gameObject);

			m_Initialized = true;
		}

        m_Viewport.sourceCamera = UIManager.inst.ui2DCamera;
        m_DraggableCamera.gameObject.SetActive(false);
        title = param.title;
        // Cleared so the new request can go out, either below or from Start.
        sendRequest = false;
        reqParam = param.param;
        method = param.method;

        if(param.optItemID == 3)
        {
            NGUITools.SetActive(normalTitle.gameObject, false);
            NGUITools.SetActive(dragonTitle.gameObject, true);
        }
        else
        {
            NGUITools.SetActive(normalTitle.gameObject, true);
            NGUITools.SetActive(dragonTitle.gameObject, false);
        }

        NGUITools.SetActive(noJoinAllian, false);
        if(init)
        {
            SendRequest(method, reqParam);
        }
    }

    void SendRequest(string method, Hashtable param)
    {
        sendRequest = true;
        // The reply arrives in ResultHandler.
        MessageHub.inst.GetPortByAction(method).SendRequest(param, ResultHandler,true);
    }

    void ResultHandler(bool success, object result)
    {
        // On failure nothing is changed and the rows already shown stay.
        if (success)
        {
            _datas = ParseData(result as Hashtable);
            // Must follow ParseData, because GetCurrentRankData edits the list ParseData just
            // built.
            currentData = GetCurrentRankData(result as Hashtable);

            // Sorting after the player's own entry is appended puts it at its rank position; with
            // ranks 1 to 10 and own rank 57 it ends up last. List.Sort is not stable, so entries
            // with equal ranks may come out in any order.
            _datas.Sort(CompareData);

            UpdateUI();
        }
    }

    private int CompareData(RankData a, RankData b)
    {
        return a.Rank.CompareTo(b.Rank);
    }

    /// <summary>
    /// Returns null when the reply has no "mine" entry, which UpdateUI shows as the no-rank notice.
    /// </summary>
    private RankData GetCurrentRankData(Hashtable sources)
    {
        if (!sources.ContainsKey("mine"))
            return null;

        RankData rank = RankData.Parse(sources["mine"] as Hashtable);

        // Drops any listed entry matching the player's on rank, UID and name before appending the
        // parsed one, so the player appears once whether or not they were already in the list.
        _datas.RemoveAll(d => d.Rank == rank.Rank && d.UID == rank.UID && d.Name == rank.Name);
        _datas.Add(rank);
        myRank.text = rank.Rank.ToString();
        return rank;
    }

    /// <summary>
    /// A reply without "ranks" yields an empty list.
    /// </summary>
    private List<RankData> ParseData(Hashtable sources)
    {
        List<RankData> datas = new List<RankData>();
        if (sources.ContainsKey("ranks"))
        {
            ArrayList list = (sources["ranks"] as ArrayList);
            for (int i = 0; i < list.Count; i++)
            {
                RankData sample = RankData.Parse(list[i] as Hashtable);
                datas.Add(sample);
                // The own-rank label is set from the entry of the player's alliance on alliance
                // boards, or from the entry with the player's uid otherwise.
                if (sample is AllianceRankData)
                {
                    AllianceRankData tmp = sample as AllianceRankData;
                    if (tmp.AllianceId == PlayerData.inst.allianceId)
                    {
                        myRank.text = sample.Rank.ToString();
                    }
                }
                else if (sample.UID == PlayerData.inst.hostPlayer.uid.ToString())
                {
                    myRank.text = sample.Rank.ToString();
                }
            }
        }

        return datas;
    }

    private RankData CreateRankData(Hashtable source)
    {
        RankData data = null;
        if (source.ContainsKey("alliance_id"))
        {
            AllianceRankData rank = new AllianceRankData();
            rank.AllianceId = int.Parse(source["alliance_id"].ToString());
            rank.Lang = source["lang"].ToString();
            rank.Member = int.Parse(source["member"].ToString());
            rank.Rank = int.Parse(source["rank"].ToString());
            data = rank;
            if (rank.AllianceId == PlayerData.inst.allianceId)
            {
                myRank.text = data.Rank.ToString();
            }
        }
        else
        {
            PlayerRankData player = new PlayerRankData();
            if (source.ContainsKey("portrait") && source["portrait"] != null)
            {
                player.Portrait = int.Parse(source["portrait"].ToString());
            }
            data = player;
        }

        if (source.ContainsKey("name") && source["name"]!=null)
            data.Name = source["name"].ToString();

        data.Score = long.Parse(source["score"].ToString());
        data.Rank = int.Parse(source["rank"].ToString());
        if (source.ContainsKey("uid")) data.UID = source["uid"].ToString();

        if (data.UID == PlayerData.inst.uid.ToString())
        {
            myRank.text = data.Rank.ToString();
        }

        if (source.ContainsKey("tag"))
        {
            data.Tag = source["tag"].ToString();
            data.Symbol = int.Parse(source["symbol_code"].ToString());
        }
        return data;
    }

    void Clear()
    {
        // Each row's textures are released before the row goes back to the pool, then the tracking
        // list is emptied.
        for (int i = 0; i < leaderItem.Count; ++i)
        {
            leaderItem[i].Clear();
            m_ItemPool.Release(leaderItem[i].gameObject);
        }
        leaderItem.Clear();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        Clear();
        m_DraggableCamera.gameObject.SetActive(false);
    }

    void UpdateUI()
    {
        titleLabel.text = title;
        // No own entry: show the no-rank notice and hide the rank tip.
        if(currentData == null)
        {
            NGUITools.SetActive(noJoinAllian, true);
            tip.text = ScriptLocalization.Get("leaderboards_no_rank_notice", false);
            NGUITools.SetActive(rankTip.gameObject, false);
        }else
        {
            NGUITools.SetActive(noJoinAllian, false);
            NGUITools.SetActive(rankTip.gameObject, true);
        }

        CreateLegendItems();
        
        // The scroll position is reset before the table lays out the new rows.
        m_DraggableCamera.transform.localPosition = SCROLL_RESET_POSITION;
        tabel.Reposition();
        m_DraggableCamera.gameObject.SetActive(_datas.Count>0);
        // Dragging is enabled only with four or more entries; three rows cannot be dragged.
        m_DragCamera.enabled = _datas.Count >= 4;
    }

    void CreateLegendItems()
    {
        Clear();
        // Rebuilds from scratch; totalNum takes the current entry count.
        totalNum = _datas.Count;

        for (int i = 0; i < totalNum; ++i)
        {
            GameObject item = m_ItemPool.AddChild(tabel.gameObject);

            item.name = "index=" + i;
            item.SetActive(true);
            LeaderDetailItem comp = item.GetComponent<LeaderDetailItem>();

            Vector3 pos = comp.transform.localPosition;
            // Rows are spaced 269 units apart downward: row 0 at 0, row 2 at -538, keeping the
            // template's x and z.
            pos.y = -269 * i;
            item.transform.localPosition = pos;

            InitItemHandler(item, 0, i);
            leaderItem.Add(comp);
        }
    }

    public void OnCloseBtnClicked()
    {
        Clear();
        UIManager.inst.CloseDlg(null);
    }

    public void OnBckBtnClicked()
    {
        Clear();
        UIManager.inst.BackToPreDlg();
    }
}
