/*
 * Fills one tech tier page with slot views. Setup gets the tier's tech ids from the alliance tech
 * DB, clones the slot template when more slots are needed, sets up and shows one slot per id,
 * hides the rest, and scrolls to the alliance's marked tech. Slot clicks open a donate popup or
 * send mark or research requests, and each request's reply rebuilds the page for the same tier.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UI;
using DB;

public class AllianceTechDlgPanel : MonoBehaviour
{
    [Serializable]
    protected class Panel
    {
        public Transform panelTrans;

        public UILabel title;
        public UIScrollView scorllView;

        public UIGrid allianceGrid;
        public AllianceTechSlot allianceSlotOrg;
        public List<AllianceTechSlot> slots = new List<AllianceTechSlot>();
    }

    /// <summary>
    /// Kept so that request replies rebuild the same tier.
    /// </summary>
    private int _tier;


    [SerializeField]
    private Panel panel;

    public void Setup(int tier)
    {
        _tier = tier;

        List<int> havead = DBManager.inst.DB_AllianceTech.GetAllianceTechIdListByTier(_tier);

        Dictionary<string, string> titlePara = new Dictionary<string, string>();
        titlePara.Add("num", _tier.ToString());
        panel.title.text = I2.Loc.ScriptLocalization.GetWithPara("alliance_knowledge_level_num", titlePara);
        // A null id list returns with only the title updated, leaving the slots as they were.
        if (havead == null)
        {
            return;
        }

        // Slots are only ever added and are reused by later calls. Example: with 4 slots and 6
        // ids, it creates tech_104 and tech_105 at y = -1240 and -1550.
        for (int i = panel.slots.Count; i < havead.Count; i++)
        {
            GameObject newgo = NGUITools.AddChild(panel.allianceGrid.gameObject, panel.allianceSlotOrg.gameObject);
            newgo.name = string.Format("tech_{0}", 100 + i);
            AllianceTechSlot gv = newgo.GetComponent<AllianceTechSlot>();
            gv.onSlotClick = OnDonateClick;
            gv.onMarkClick = OnMarkButtonClick;
            gv.transform.localPosition = new Vector3(0, -310 * i, 0);
            gv.onResearchClick = OnResearchButtonClick;
            panel.slots.Add(gv);
        }

        int scrollPos = 0;

        for (int i = 0; i < havead.Count; i++)
        {
            panel.slots[i].gameObject.SetActive(true);
            panel.slots[i].Setup(havead[i]);
            if (PlayerData.inst.allianceData.techMark == havead[i])
            {
                // If several ids match, the last one wins; if none match, the page scrolls to the
                // top.
                scrollPos = i;//因为值是从小到大排序的
            }
        }

        for (int i = havead.Count; i < panel.slots.Count; i++)
        {
            panel.slots[i].gameObject.SetActive(false);
        }

        panel.scorllView.ResetPosition();
        // Each slot is 310 units tall, so a marked tech at index 2 moves the view 620 units.
        panel.scorllView.MoveRelative(new Vector3(0,310 * scrollPos,0));

        gameObject.SetActive (false);
        gameObject.SetActive (true);
    }

    #region button event
    public void OnDonateClick(int researchId)
    {
        // A tech already at max level opens no donate popup.
        if (ConfigManager.inst.DB_AllianceTech.IsMaxLevel(researchId))
        {
            return;
        }
        AllianceTechDonateDlg.AllianceTechDonateParam param = new AllianceTechDonateDlg.AllianceTechDonateParam();
        param.researchId = researchId;
        UIManager.inst.OpenPopup("AllianceTech/AllianceTechDonatePopUp", param);
    }

    public void OnMarkButtonClick(int researchId)
    {
        RequestManager.inst.SendRequest("AllianceTech:mark", Utils.Hash("research_id", researchId), (bool result, object orgData) =>
        {
            // The page is rebuilt whether or not the request succeeded.
            Setup(_tier);
        }, true);
    }

    public void OnResearchButtonClick(int researchId)
    {
        RequestManager.inst.SendRequest("AllianceTech:research", Utils.Hash("research_id", researchId), (bool result, object orgData) =>
        {
            Setup(_tier);
        }, true);
    }
    #endregion
}
