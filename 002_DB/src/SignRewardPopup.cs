/*
 * Shows a scrolling list of the rewards for one sign-in day. OnShow takes the drop list from its
 * Parameter, sorts it by numeric ID and builds one SignRewardItemRenderer per entry under the
 * grid. Hiding the popup destroys those rows.
 */
using System.Collections.Generic;
using System.Collections.Generic;
using UI;
using UnityEngine;

/// <summary>
/// SignRewardPopup.
/// </summary>
public class SignRewardPopup : Popup
{
    public UIScrollView m_ScrollView;
    public UIGrid m_Grid;
    public GameObject m_ItemPrefab;

    private List<DropMainData> m_Items;
    private List<SignRewardItemRenderer> m_ItemList = new List<SignRewardItemRenderer>();

    public class Parameter : PopupParameter
    {
        public List<DropMainData> items;
    }


    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Parameter parameter = orgParam as Parameter;
        m_Items = parameter.items;

        // Sorts the passed list itself, so the caller's list object is reordered too.
        m_Items.Sort(OnCustomSort);
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        ClearData();
    }

    private void UpdateUI()
    {
        ClearData();

        int count = m_Items.Count;
        for (int i = 0; i < count; i++)
        {
            DropMainData dropMainData = m_Items[i];
            GameObject obj = (GameObject)Object.Instantiate(m_ItemPrefab);
            obj.SetActive(true);
            obj.transform.parent = m_Grid.transform;
            obj.transform.localScale = Vector3.one;
            SignRewardItemRenderer renderer = obj.GetComponent<SignRewardItemRenderer>();
            renderer.SetData(dropMainData);
            m_ItemList.Add(renderer);
        }

        m_Grid.Reposition();
        m_ScrollView.ResetPosition();
    }

    /// <summary>
    /// IDs are compared as integers, so "9" comes before "10"; an ID that is not an integer makes
    /// int.Parse throw.
    /// </summary>
    private int OnCustomSort(DropMainData x, DropMainData y)
    {
        int xInt = int.Parse(x.ID);
        int yInt = int.Parse(y.ID);

        return xInt - yInt;
    }

    private void ClearData()
    {
        int count = m_ItemList.Count;
        for (int i = 0; i < count; i++)
        {
            SignRewardItemRenderer renderer = m_ItemList[i];
            // Unparented before Destroy, which takes effect at the end of the frame, so the grid
            // no longer counts the row if it is repositioned in the same frame.
            renderer.gameObject.transform.parent = null;
            Destroy(renderer.gameObject);
        }
        m_ItemList.Clear();
    }

    public void OnClosePopupPressed()
    {
        UIManager.inst.ClosePopup(ID);
    }
}
