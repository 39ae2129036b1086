/*
 * Builds one editable row per configured alliance fortress slot and renames the alliance's
 * fortresses from it. The alliance's own fortresses, sorted by id, fill the first rows, and any
 * slots left over become placeholder rows with no fortress. In Update the change button is enabled
 * or disabled from the rows' validation state. Pressing the button gathers each fortress row into
 * an id-to-name table and posts it, and a successful reply rebuilds the rows. Collapsing the
 * header destroys the rows and expanding rebuilds them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UI;
using DB;

public class AllianceChangeFortressHeader : AllianceCustomizeHeader
{
    public UIGrid m_Grid;
    public UIButton m_ChangeButton;
    public GameObject m_FortressItemPrefab;

    /// <summary>
    /// Rows currently under the grid, in grid order; ClearData destroys them and empties this list,
    /// and IsOkay and OnChangeFortressNames read it.
    /// </summary>
    private List<AllianceChangeFortressItemRenderer> m_ItemList = new List<AllianceChangeFortressItemRenderer>();

    public void OnChangeFortressNames()
    {
        Hashtable fortressChangeData = new Hashtable();
        for(int i = 0, imax = m_ItemList.Count; i < imax; ++i)
        {
            AllianceChangeFortressItemRenderer renderer = m_ItemList[i];
            // Placeholder rows (FortressId 0) are left out, so only owned fortresses are sent. A
            // fortress row whose input is blank sends the localized default name from Name, not an
            // empty string.
            if (renderer.FortressId != 0)
            {
                fortressChangeData[renderer.FortressId] = renderer.Name;
            }
        }
        Hashtable postData = new Hashtable();
        postData["fortress_names"] = fortressChangeData;
        MessageHub.inst.GetPortByAction("Alliance:changeFortressName").SendRequest(postData, SetupAllianceCallback, true);
    }

    void SetupAllianceCallback(bool ret, object data)
    {
        if (ret)
        {
            // Rebuilding re-reads the fortress data and resets every row's input to empty.
            UpdateUI();
            UIManager.inst.toast.Show("Alliance fortress names have been changed.");
        }
        else
        {
            UIManager.inst.toast.Show("Failed to change alliance fortress names.");
        }
    }

    protected override void UpdatePanel()
    {
        base.UpdatePanel();
        if (IsExpanded)
        {
            UpdateUI();
        }
        else
        {
            ClearData();
        }
    }

    protected override void UpdateUI()
    {
        // Existing rows are destroyed first, so repeated calls don't stack duplicate rows in the
        // grid.
        ClearData();
        List<AllianceBuildingStaticInfo> totalFortresses = ConfigManager.inst.DB_AllianceBuildings.GetTotalBuildings(AllianceBuildingTypes.Alliance_Fortress);
        List<AllianceFortressData> fortressDataList = DBManager.inst.DB_AllianceFortress.GetByAllianceId(PlayerData.inst.allianceId);
        // Sorting gives the rows a stable order; for example, fortresses with ids 12 and 5 appear
        // as rows 5 then 12.
        fortressDataList.Sort(Compare);

        for (int i = 0; i < totalFortresses.Count; ++i)
        {
            GameObject go = Utils.DuplicateGOB(m_FortressItemPrefab, m_Grid.transform);
            go.SetActive(true);
            go.transform.localScale = Vector3.one;
            AllianceChangeFortressItemRenderer renderer = go.GetComponent<AllianceChangeFortressItemRenderer>();
            // With 3 configured fortresses and 1 owned, row 0 gets that fortress's data and rows 1
            // and 2 become placeholders.
            if(i < fortressDataList.Count)
            {
                AllianceFortressData data = fortressDataList[i];
                renderer.SetData(data);
            }
            else
            {
                renderer.SetData(null);
            }

            m_ItemList.Add(renderer);
        }

        m_Grid.onReposition = OnReposition;
        m_Grid.Reposition();
    }

    private void OnReposition()
    {
        // After each grid layout the grid is moved back to a fixed local position.
        m_Grid.transform.localPosition = new Vector3(-470, -358, 0);
    }

    private static int Compare(AllianceFortressData x, AllianceFortressData y)
    {
        // Used by UpdateUI's Sort to order fortresses by ascending fortressId.
        return (int)(x.fortressId - y.fortressId);
    }

    private void ClearData()
    {
        for (int i = 0, imax = m_ItemList.Count; i < imax; ++i)
        {
            AllianceChangeFortressItemRenderer renderer = m_ItemList[i];
            // Destroy only takes effect at the end of the frame, so the row is unparented first to
            // take it out of the grid right away.
            renderer.transform.parent = null;
            Destroy(renderer.gameObject);
        }
        m_ItemList.Clear();
    }

    private bool IsOkay
    {
        get
        {
            // With no rows, or no fortress in the first row (owned fortresses fill the first rows),
            // the button stays disabled. Otherwise every fortress row must pass, and a blank row
            // counts as passing. Placeholder rows with no fortress are skipped.
            if (m_ItemList.Count == 0 || m_ItemList[0].FortressId == 0)
            {
                return false;
            }

            bool result = true;
            for (int i = 0; i < m_ItemList.Count; ++i)
            {
                result &= m_ItemList[i].FortressId == 0 || m_ItemList[i].isOkay;
            }
            return result;
        }
    }

    private void Update()
    {
        // Re-evaluated on every Update, so the button follows each edit without change events.
        m_ChangeButton.isEnabled = IsOkay;
    }
}
