/*
 * Fills a help text describing fallen knight rewards. For each main config entry it writes one
 * line made of the NPC's localized name, "--" and the entry's score, then places all lines into
 * the localized help string as {0}. After that it lays out the table and resets the scroll view.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;

public class FallenKnightRewardsHelpPopup : Popup
{
    public UIScrollView scrollView;
    public UITable table;
    public UILabel helpInfoLable;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        ShowRewardsHelpInfo();
    }

    public void ShowRewardsHelpInfo()
    {
        List<FallenKnightMainInfo> mainInfoList = ConfigManager.inst.DB_FallenKnightMain.GetFallenKnightMainList();
        string npcId = string.Empty;
        string showHelpInfo = string.Empty;

        for (int i = 0; i < mainInfoList.Count; i++)
        {
            NPC_Info npcinfo = ConfigManager.inst.DB_NPC.GetData(int.Parse(mainInfoList[i].NpcId));
            if (npcinfo != null)
            {
                // When no NPC is found, npcId keeps the previous entry's name, or stays empty for
                // the first entry. For example, entries for NPC A with score 100 and a missing NPC
                // with score 200 give "A--100" and "A--200".
                npcId = Utils.XLAT(npcinfo.name);
            }

            showHelpInfo += string.Format("{0}--{1}", npcId, mainInfoList[i].Score);
            showHelpInfo += "\n";
        }

        helpInfoLable.text = string.Format(Utils.XLAT("help_event_fallen_knight_rewards_description"), showHelpInfo);
        
        Reposition();
    }

    public void OnCloseBtnPressed()
    {
        UIManager.inst.ClosePopup(ID, null);
    }

    private void Reposition()
    {
        // Lays out the table, resets the scroll view to its start, and toggles its object so its
        // enable handling runs again.
        table.repositionNow = true;
        table.Reposition();
        scrollView.ResetPosition();
        scrollView.gameObject.SetActive(false);
        scrollView.gameObject.SetActive(true);
    }
}
