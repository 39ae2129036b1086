/*
 * Shows another alliance's members grouped by rank. On the first show it requests member info for
 * the alliance given in the parameter. When the reply arrives it builds five collapsible rank
 * headers in a table, and clicking a header lays the table out again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UI;
using DB;

public class AllianceOtherMemberDialog : Dialog
{
    public UIViewport m_Viewport;
    public UIScrollView m_ScrollView;
    public UITable m_Table;
    public GameObject m_HeaderPrefab;

    private AllianceData m_AllianceData;
    private List<IAllianceRankHeader> m_HeaderList = new List<IAllianceRankHeader>();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // Only the first show reads the parameter and sends the request; later shows keep the page
        // already built.
        if (m_AllianceData == null)
        {
            Parameter param = orgParam as Parameter;
            m_AllianceData = param.allianceData;
            Hashtable postData = new Hashtable();
            postData["alliance_id"] = m_AllianceData.allianceId;
            MessageHub.inst.GetPortByAction("Alliance:getAllianceMemberInfo").SendRequest(postData,
                delegate (bool ret, object orgData)
                {
                    // The callback ignores the success flag, so the page is built whether or not
                    // the request succeeded.
                    InitializePage();
                }, true);
        }
    }

    private void ClearData()
    {
        foreach (IAllianceRankHeader header in m_HeaderList)
        {
            header.gameObject.transform.parent = null;
            Destroy(header.gameObject);
        }
        m_HeaderList.Clear();
    }

    private void InitializePage()
    {
        // Any headers from an earlier build are destroyed first, so they are not duplicated.
        ClearData();

        m_Viewport.sourceCamera = UIManager.inst.ui2DCamera;
        m_Viewport.gameObject.SetActive(true);
        // Headers are added in rank order 6, 4, 3, 2, 1, and only the first starts expanded.
        AddRankHeader(m_AllianceData, 6, true);
        AddRankHeader(m_AllianceData, 4, false);
        AddRankHeader(m_AllianceData, 3, false);
        AddRankHeader(m_AllianceData, 2, false);
        AddRankHeader(m_AllianceData, 1, false);

        m_Table.Reposition();
        m_ScrollView.ResetPosition();
    }

    private void AddRankHeader(AllianceData allianceData, int title, bool expand)
    {
        GameObject go = Utils.DuplicateGOB(m_HeaderPrefab, m_Table.transform);
        go.SetActive(true);
        // The header is looked up through its interface, so the prefab may carry any component
        // that implements it.
        IAllianceRankHeader header = go.GetComponent(typeof(IAllianceRankHeader)) as IAllianceRankHeader;
        header.SetData(allianceData, title, expand, OnHeaderClicked);
        m_HeaderList.Add(header);
    }

    private void OnHeaderClicked()
    {
        // Expanding or collapsing a header changes its height, so the table is laid out again.
        m_Table.Reposition();
    }

    public class Parameter : DialogParameter
    {
        public AllianceData allianceData;
    }
}
