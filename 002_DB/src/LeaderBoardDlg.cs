/*
 * Shows the leaderboard category menu: six pooled OptionItem rows, each given its index through
 * SetInfo, laid out in a grid with the scroll view reset to its start. The pool is initialized on
 * the first OnShow, and rows are released on hide, close, back, and before every rebuild.
 */
using UnityEngine;
using UI;
using DB;
using I2.Loc;
using System.Collections.Generic;

public class LeaderBoardDlg : UI.Dialog
{
    public GameObject itemTemplate;
    public GameObject itemRoot;
    public UILabel title;
    public UIGrid grid;
    public UIScrollView scroll;

    private bool m_Initialized = false;
    
    private GameObjectPool m_ItemPool = new GameObjectPool();
    private List<OptionItem> optItemUI = new List<OptionItem>();

    void Clear()
    {
        for (int i = 0; i < optItemUI.Count; ++i)
        {
            optItemUI[i].Clear();
            m_ItemPool.Release(optItemUI[i].gameObject);
        }

        optItemUI.Clear();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        Clear();
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        if (!m_Initialized)
        {
            m_ItemPool.Initialize(itemTemplate, grid.gameObject);
            m_Initialized = true;
        }
        Refresh();
    }

    private void Refresh()
    {
        // Releasing first keeps repeated shows from stacking extra rows.
        Clear();

        title.text = ScriptLocalization.Get("leaderboards_uppercase_title", false);

        // Fixed number of categories; SetInfo receives indices 0 to 5.
        int count = 6;

        for (int i = 0; i < count; i++)
        {
            GameObject go = m_ItemPool.AddChild(grid.gameObject);
            go.SetActive(true);
            OptionItem item = go.GetComponent<OptionItem>();
            optItemUI.Add(item);
            item.SetInfo(i);
        }

        // Layout and scroll reset happen only after every row is added, so the grid places all
        // six.
        grid.Reposition();
        scroll.ResetPosition();
    }

    public void OnCloseBtnClicked()
    {
        Clear();
        UIManager.inst.CloseDlg();
    }

    public void OnBckBtnClicked()
    {
        Clear();
        UIManager.inst.BackToPreDlg();
    }
}
