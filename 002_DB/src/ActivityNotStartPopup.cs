/*
 * Shows a popup for the current time-limited activity. OnOpen takes the activity id from its
 * parameter and then calls UpdateUI, which sets the title, fills the activity entry from the
 * current round's data and fills three reward icons from a rank reward row. The entry's start
 * event closes the popup. OnClose undoes UpdateUI's setup: it disposes the entry, unhooks the
 * start handler and releases the texture built onto moreItems.
 */
using UnityEngine;
using I2.Loc;
using UI;

public class ActivityNotStartPopup : Popup {
    public ActivityItemRenderer item;
    public Icon[] icons;
    public UILabel title;
    public UITexture moreItems;

    private long activity_id;

    public class Parameter : UIControler.UIParameter
    {
        public long activity_id;
    }
    
    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        // A parameter of another type, or null, leaves activity_id at its earlier value, and the
        // UI is still built.
        Parameter parameter = orgParam as Parameter;
        if (parameter != null)
        {
            activity_id = parameter.activity_id;
        }
        
        UpdateUI();
    }

    IconData GetActivityIconData()
    {
        // Looks up the sub info of the current round of the current time-limit activity, then the
        // main info it points to through ActivityMainID.
        DB.TimeLimitActivityData activityData = ActivityManager.Intance.CurrentTimeLimitActivity;
        ActivityMainSubInfo subInfo = ConfigManager.inst.DB_ActivityMainSub.GetData(activityData.CurrentRound.ActivitySubID);
        ActivityMainInfo mainInfo = ConfigManager.inst.DB_ActivityMain.GetData(subInfo.ActivityMainID);

        // The format string is "{0}" followed by the translated text. Argument 0 is empty, and
        // argument 1, the sub's localized name, appears only where the translated text places it.
        string name = string.Format("{0}" + Utils.XLAT("event_stage_num"), string.Empty, subInfo.LocName);
        IconData data= new IconData("Texture/GUI_Textures/mail_report_winner", new string[]{name});
        ActivityManager.ActivityData ad = new ActivityManager.ActivityData();
        // Tags the entry's payload as a time-limit activity with id 0.
        ad.type = ActivityManager.ActivityData.Type.timeLimit;
        ad.timeLimitId = 0;
        data.Data = ad;
        return data;
    }

    void UpdateUI()
    {
        title.text = ScriptLocalization.Get("event_points_event_name", false);
        
        item.FeedData(GetActivityIconData());
        // Hooked here and unhooked in RemoveEventHandler during OnClose, so the two must stay
        // paired.
        item.OnStartHandler += OnStartActivityHandler;

        // Reads the reward row for arguments 0 and 1. Its first three item/value pairs fill icons
        // 0 to 2, so icons needs at least three entries.
        ActivityRankRewardInfo rewardInfo = ConfigManager.inst.DB_ActivityRankReward.GetRewardInfo(0, 1);
        BuilderFactory.Instance.HandyBuild(moreItems, Utils.GetUITextPath()+"item_mystery_box");
        icons[0].FeedData(GetIconData(rewardInfo.ItemRewardID_1, rewardInfo.ItemRewardValue_1));
        icons[1].FeedData(GetIconData(rewardInfo.ItemRewardID_2, rewardInfo.ItemRewardValue_2));
        icons[2].FeedData(GetIconData(rewardInfo.ItemRewardID_3, rewardInfo.ItemRewardValue_3));

    }

    IconData GetItemIconData()
    {
        IconData data = new IconData();
        data.image = Utils.GetUITextPath() + "gatherspeed";
        data.contents = new string[2];
        data.contents[0] = "Test";
        data.contents[1] = "Test";
        data.Data = 0L;
        return data;
    }

    void OnStartActivityHandler()
    {
        OnCloseHandler();
    }

    /// <summary>
    /// Builds a two-line icon from the item's localized name and the count as plain text, e.g.
    /// count 5 gives "5".
    /// </summary>
    IconData GetIconData(int item_id, int count)
    {
        ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(item_id);
        IconData data = new IconData();
        data.image = itemInfo.ImagePath;
        data.contents = new string[2];
        data.contents[0] = itemInfo.LocName;
        data.contents[1] = count.ToString();
        return data;
    }

    void AddEventHandler()
    {
    }

    void RemoveEventHandler()
    {
        item.OnStartHandler -= OnStartActivityHandler;
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        // The entry is disposed before its handler is removed. The release of moreItems matches
        // the HandyBuild call in UpdateUI.
        item.Dispose();
        RemoveEventHandler();
        BuilderFactory.Instance.Release(moreItems);
    }

    public void OnCloseHandler()
    {
        UIManager.inst.ClosePopup(ID);
    }
}
