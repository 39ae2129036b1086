/*
 * Shows one ranking entry: a date and a list of ranked names, each in its own pre-placed pair of
 * labels. SetData stores the list, type and time, then redraws at once.
 */
using UnityEngine;
using System.Collections;

public class FallenKnightRankListItemRenderer : MonoBehaviour {
    [System.Serializable]
    public class ItemInfo
    {
        public UILabel rankNumberLabel;
        public UILabel displayedNameLabel;
    }

    public UILabel rankedTimeLabel;
    public ItemInfo[] subItemInfos;
    private ArrayList rankedList;
    private int rankType;
    private string rankedTime;
    
    public void SetData (int type, ArrayList rankList, string rankedTime)
    {
        this.rankedList = rankList;
        this.rankType = type;
        this.rankedTime = rankedTime;
        UpdateUI();
    }

    private void UpdateUI()
    {
        // rankedTime must be a numeric string. long.Parse throws on anything else, before any name
        // is written.
        this.rankedTimeLabel.text = Utils.FormatTimeYYYYMMDD(long.Parse(this.rankedTime));
        // Names are written only if every one has a slot. With 4 names and 3 slots, nothing is
        // updated and the old text stays.
        if(this.subItemInfos.Length >= this.rankedList.Count)
        {
            string rankedName = string.Empty;
            for (int i = 0; i < this.rankedList.Count; i++)
            {
                this.subItemInfos[i].displayedNameLabel.text = string.Empty;
                rankedName = this.rankedList[i].ToString();

                // An empty name shows "~", so every processed slot has text when checked below.
                // Slot i is numbered "NO." plus i+1, e.g. the first name gets "NO.1", and the
                // label's parent is shown.
                if (string.IsNullOrEmpty(rankedName))
                    this.subItemInfos[i].displayedNameLabel.text = "~";
                else
                    this.subItemInfos[i].displayedNameLabel.text = rankedName;

                if (!string.IsNullOrEmpty(this.subItemInfos[i].displayedNameLabel.text))
                {
                    this.subItemInfos[i].rankNumberLabel.text = "NO." + (i + 1);
                    this.subItemInfos[i].rankNumberLabel.transform.parent.gameObject.SetActive(true);
                }
            }
        }
    }
}
