/*
 * Honor tab of the alliance store. Show empties the local store table, subscribes to its create,
 * change and remove events and to user changes, and asks the server for the store items; the reply
 * rebuilds all rows from GetMyAllianceStoreDataList. After that, the events add, refresh and
 * remove single rows, and the empty tip tracks whether any row remains. Hide destroys the rows and
 * removes the subscriptions, so Show and Hide must alternate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DB;

public class AllianceStoreHonorPanel : MonoBehaviour
{
    public UILabel m_Honor;
    public UIScrollView m_ScrollView;
    public UIGrid m_Grid;
    public GameObject m_ItemPrefab;
    public UITexture m_HonorIcon;
    public GameObject m_EmptyTip;
    private Dictionary<AllianceStoreDataKey, AllianceStoreHonorItem> m_ItemDict = new Dictionary<AllianceStoreDataKey, AllianceStoreHonorItem>();

    public void Show()
    {
        gameObject.SetActive(true);
        // Rows from a previous show are removed before any new data arrives.
        ClearData();
        UpdateHonor();
        BuilderFactory.Instance.HandyBuild(m_HonorIcon, "Texture/Alliance/alliance_honor");

        DB.DBManager.inst.DB_User.onDataChanged += OnUserDataChanged;
        DB.DBManager.inst.DB_AllianceStore.onDataCreate += OnAllianceStoreCreate;
        DB.DBManager.inst.DB_AllianceStore.onDataChanged += OnAllianceStoreChanged;
        DB.DBManager.inst.DB_AllianceStore.onDataRemove += OnAllianceStoreRemove;

        // Emptying the local table means the rows built later reflect what the request below
        // loads.
        DB.DBManager.inst.DB_AllianceStore.Clear();
        MessageHub.inst.GetPortByAction("AllianceStore:getAllianceStoreItems").SendRequest(null, OnGetStoreItems, true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        ClearData();

        DB.DBManager.inst.DB_User.onDataChanged -= OnUserDataChanged;
        DB.DBManager.inst.DB_AllianceStore.onDataCreate -= OnAllianceStoreCreate;
        DB.DBManager.inst.DB_AllianceStore.onDataChanged -= OnAllianceStoreChanged;
        DB.DBManager.inst.DB_AllianceStore.onDataRemove -= OnAllianceStoreRemove;
    }

    private void OnGetStoreItems(bool ret, object data)
    {
        if (ret)
        {
            ArrayList array = data as ArrayList;
            UpdateData(array);
        }
    }

    private void UpdateData(ArrayList payload)
    {
        // Clearing first drops any rows OnAllianceStoreCreate added before the reply, so no entry
        // appears twice.
        ClearData();
        List<AllianceStoreData> list = DB.DBManager.inst.DB_AllianceStore.GetMyAllianceStoreDataList();
        for (int i = 0; i < list.Count; i++)
        {
            var data = list[i];
            var renderer = CreateItemRenderer(data);
            m_ItemDict.Add(data.dataKey, renderer);
        }
        m_Grid.Reposition();
        // The empty tip shows only when no store entries are listed.
        m_EmptyTip.SetActive(m_ItemDict.Count == 0);
        m_ScrollView.ResetPosition();
    }

    private void ClearData()
    {
        foreach (var kvp in m_ItemDict)
        {
            var renderer = kvp.Value;
            renderer.transform.parent = null;
            GameObject.Destroy(renderer.gameObject);
        }
        m_ItemDict.Clear();
    }

    private AllianceStoreHonorItem CreateItemRenderer(AllianceStoreData allianceStoreData)
    {
        var itemRenderer = GameObject.Instantiate(m_ItemPrefab) as GameObject;
        // The local transform is reset after parenting so only the grid decides the row's
        // position.
        itemRenderer.SetActive(true);
        itemRenderer.transform.parent = m_Grid.transform;
        itemRenderer.transform.localPosition = Vector3.zero;
        itemRenderer.transform.localRotation = Quaternion.identity;
        itemRenderer.transform.localScale = Vector3.one;

        var itemRendererComp = itemRenderer.GetComponent<AllianceStoreHonorItem>();
        itemRendererComp.SetData(allianceStoreData);

        return itemRendererComp;
    }

    private void OnUserDataChanged(long uid)
    {
        // Only the current player's updates change the shown honor.
        if (uid == PlayerData.inst.uid)
        {
            UpdateHonor();
        }
    }

    private void OnAllianceStoreCreate(AllianceStoreDataKey dataKey)
    {
        var data = DB.DBManager.inst.DB_AllianceStore.Get(dataKey);
        var renderer = CreateItemRenderer(data);
        // Dictionary.Add throws if a row for this key already exists.
        m_ItemDict.Add(data.dataKey, renderer);
        m_Grid.Reposition();
        m_EmptyTip.SetActive(m_ItemDict.Count == 0);
    }

    private void OnAllianceStoreChanged(AllianceStoreDataKey dataKey)
    {
        // Every row is refreshed, whatever key changed.
        foreach (var kvp in m_ItemDict)
        {
            var itemRender = kvp.Value;
            itemRender.UpdateUI();
        }
    }

    private void OnAllianceStoreRemove(AllianceStoreDataKey dataKey)
    {
        AllianceStoreHonorItem itemRender = null;
        // Keys without a row are ignored; otherwise the row is detached before Destroy so the
        // Reposition in the same frame skips it.
        m_ItemDict.TryGetValue(dataKey, out itemRender);
        if (itemRender != null)
        {
            itemRender.transform.parent = null;
            GameObject.Destroy(itemRender.gameObject);
            m_ItemDict.Remove(dataKey);
            m_Grid.Reposition();
            m_EmptyTip.SetActive(m_ItemDict.Count==0);
        }
    }

    private void UpdateHonor()
    {
        m_Honor.text = Utils.FormatThousands(PlayerData.inst.userData.currency.honor.ToString());
    }
}
