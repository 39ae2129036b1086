/*
 * Shows the alliance activity feed in a recycled scroll list. Show requests the feed for the
 * player's uid through a HubPort that is created once and then reused. It adds the current
 * alliance announcement as one more entry, reverses the list and sizes the UIWrapContent to it,
 * and the wrap content then calls InitItem for each visible slot. Hide removes the InitItem
 * handler and deactivates the object.
 */
using System.Collections;
using UnityEngine;

public class AllianceNewsfeed : MonoBehaviour
{
    public UIScrollView scrollView;
    public UIWrapContent wc;

    private HubPort loadAllianceDynamic;

    private ArrayList displayList;

    public void Show()
    {
        if (loadAllianceDynamic == null)
        {
            loadAllianceDynamic = new HubPort("Alliance:loadAllianceDynamic");
        }

        wc.onInitializeItem += InitItem;

        Hashtable postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);
        // The object becomes visible only when the request succeeds; a missing or non-list payload
        // yields an empty list.
        loadAllianceDynamic.SendRequest(postData, delegate (bool success, object obj) {
            if (success)
            {
                gameObject.SetActive(true);

                displayList = obj as ArrayList;
                if (displayList == null)
                {
                    displayList = new ArrayList();
                }

                DB.AllianceData allianceData = DB.DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);
                if (allianceData != null)
                {
                    // The announcement is shaped like a server entry: a type, a data list holding
                    // the text, and the current server time as a string.
                    Hashtable hashtable = new Hashtable();
                    hashtable.Add("type", "announcement");
                    ArrayList arrayList = new ArrayList();
                    arrayList.Add(allianceData.announcement);
                    hashtable.Add("data", arrayList);
                    hashtable.Add("time", NetServerTime.inst.ServerTimestamp.ToString());
                    displayList.Add(hashtable);
                }

                // Reversing puts the appended announcement at index 0.
                displayList.Reverse();
                wc.maxIndex = 0;
                // The wrap content counts downward, so indices run from 0 to -Count, and InitItem
                // negates them.
                wc.minIndex = -displayList.Count;
                scrollView.ResetPosition();
            }
        },true);
    }

    private void InitItem(GameObject go, int wrapIndex, int realIndex)
    {
        // With 3 entries, realIndex 0, -1 and -2 become 0, 1 and 2 and fill a slot; -3 becomes 3,
        // fails realIndex < Count, and that slot is hidden.
        realIndex = -realIndex;
        if (displayList != null && displayList.Count > 0 && realIndex < displayList.Count && realIndex <= -wc.minIndex && realIndex > -1)
        {
            go.SetActive(true);

            AllianceFeedComponent component = go.GetComponent<AllianceFeedComponent>();
            component.FeedData<AllianceFeedComponentData>(displayList[realIndex] as Hashtable);
        }
        else
        {
            go.SetActive(false);
        }
    }

    public void Hide()
    {
        wc.onInitializeItem -= InitItem;
        gameObject.SetActive(false);
    }
}
