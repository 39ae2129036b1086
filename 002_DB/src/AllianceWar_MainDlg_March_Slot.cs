/*
 * Base row for one march in the alliance war dialog. Setup fetches the march and draws the sender
 * on the left and the target on the right, each as a portrait, alliance-tagged name and
 * coordinate. It stores the march id and both coordinates in data. While the slot is enabled,
 * Oscillator's per-second event refreshes the progress bar and remaining time, and clicks on the
 * location containers send the map to the stored tiles. Subclasses replace Setup or one side to
 * show fortresses instead of players. Reset finds every widget by child path and wires the click
 * handlers.
 */
using UnityEngine;
using DB;

public class AllianceWar_MainDlg_March_Slot : AllianceWar_MainDlg_Slot
{
    /// <summary>
    /// State read later by OnSecond and the click handlers; marchId is the key for every later
    /// lookup of the march.
    /// </summary>
    protected class Data
    {
        public long marchId;
        public Coordinate leftLocation;
        public Coordinate rightLocation;
    }

    /// <summary>
    /// Widget references, set in the inspector or by Reset.
    /// </summary>
    [System.Serializable]
    protected class Panel
    {
        public UITexture leftIcon;
        public UILabel leftName;
        public UILabel leftLocation;


        public UITexture rightIcon;
        public UILabel rightName;
        public UILabel rightLocation;

        public UISlider marchProgress;
        public UILabel marchTime;
    }

    [SerializeField]
    protected Panel panel;

    protected Data data = new Data();
    
	/// <summary>
	/// An unknown march id changes nothing, so the slot keeps its earlier contents and marchId.
	/// </summary>
	public override void Setup(long marchId)
    {
        MarchData marchData = DBManager.inst.DB_March.Get(marchId);
        if (marchData != null)
        {
            data.marchId = marchId;
            // A null user still gets its coordinate shown; only the portrait and the name are
            // skipped.
            SetLeftItems(marchData, DBManager.inst.DB_User.Get(marchData.ownerUid), marchData.ownerLocation);
            SetRightItems(marchData, DBManager.inst.DB_User.Get(marchData.targetUid), marchData.targetLocation);
            OnSecond(NetServerTime.inst.ServerTimestamp);

           

        }
    }

    /// <summary>
    /// The portrait path is the fixed prefix plus the portrait number, so 12 gives
    /// player_portrait_icon_12. The name is the acronym in brackets with no space, as in [ABC]Bob,
    /// or the bare name when there is no alliance.
    /// </summary>
    protected virtual void SetLeftItems(MarchData marchData, UserData userData, Coordinate location)
    {
        if (userData != null)
        {
            BuilderFactory.Instance.HandyBuild(panel.leftIcon, "Texture/Hero/Portrait_Icon/player_portrait_icon_" + userData.portrait, null);

            AllianceData alliance = DBManager.inst.DB_Alliance.Get(userData.allianceId);
            if (alliance != null)
            {
                panel.leftName.text = string.Format("[{0}]{1}", alliance.allianceAcronym, userData.userName);
            }
            else
            {
                panel.leftName.text = userData.userName;
            }
        }

        panel.leftLocation.text = string.Format("X:{0}, Y:{1}", location.X, location.Y);
        data.leftLocation = location;
    }

    protected virtual void SetRightItems(MarchData marchData, UserData userData, Coordinate location)
    {
        if (userData != null)
        {
            BuilderFactory.Instance.HandyBuild(panel.rightIcon, "Texture/Hero/Portrait_Icon/player_portrait_icon_" + userData.portrait, null);

            AllianceData alliance = DBManager.inst.DB_Alliance.Get(userData.allianceId);
            if (alliance != null)
            {
                panel.rightName.text = string.Format("[{0}]{1}", alliance.allianceAcronym, userData.userName);
            }
            else
            {
                panel.rightName.text = userData.userName;
            }
        }

        panel.rightLocation.text = string.Format("X:{0}, Y:{1}", location.X, location.Y);
        data.rightLocation = location;
    }

    /// <summary>
    /// Runs once from Setup, then on each Oscillator second tick while the slot is enabled. The
    /// remaining time is endTime minus timeStamp. The progress is the elapsed time times
    /// oneOverTimeDuration, so a factor of 1/200 after 50 s gives 0.25.
    /// </summary>
    public void OnSecond(int timeStamp)
    {
        MarchData marchData = DBManager.inst.DB_March.Get(data.marchId);
        if (marchData != null && marchData.IsExpedition)
        {
            panel.marchProgress.gameObject.SetActive(true);
            panel.marchTime.text = string.Format("{0} {1}", Utils.XLAT("war_rally_marching"), Utils.FormatTime1(marchData.endTime - timeStamp));
            panel.marchProgress.value = (timeStamp - marchData.startTime) * marchData.timeDuration.oneOverTimeDuration;
        }
        else
        {
            // Once the march is gone or no longer an expedition, the bar hides and LoadDatas runs.
            // This repeats on every tick while the slot stays enabled.
            panel.marchProgress.gameObject.SetActive(false);
            PlayerData.inst.allianceWarManager.LoadDatas();
        }
    }

    /// <summary>
    /// Does nothing once the march record is gone; otherwise it copies the stored left coordinate's
    /// K, X and Y into an LPTile and jumps there.
    /// </summary>
    public void OnLeftLocationClick()
    {
        if (DBManager.inst.DB_March.Get(data.marchId) == null)
            return;

        LPTile tile = new LPTile();
        tile.k = data.leftLocation.K;
        tile.x = data.leftLocation.X;
        tile.y = data.leftLocation.Y;

        LinkerHub.Instance.LHGotoTile(tile);
    }

    /// <summary>
    /// Same as the left handler, using the coordinate saved by SetRightItems.
    /// </summary>
    public void OnRightLocationClick()
    {
        if (DBManager.inst.DB_March.Get(data.marchId) == null)
            return;

        LPTile tile = new LPTile();
        tile.k = data.rightLocation.K;
        tile.x = data.rightLocation.X;
        tile.y = data.rightLocation.Y;

        LinkerHub.Instance.LHGotoTile(tile);
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable limits ticks to enabled slots. The pair must
    /// stay matched, or Oscillator's event keeps a delegate pointing at this slot.
    /// </summary>
    public void OnEnable()
    {
        Oscillator.Instance.secondEvent += OnSecond;
    }

    public void OnDisable()
    {
        Oscillator.Instance.secondEvent -= OnSecond;
    }

    /// <summary>
    /// Unity calls Reset when the component is added or reset in the editor. Each widget is found
    /// by a fixed child path, so a renamed child makes Find return null and the following
    /// .gameObject throws. Both portrait textures are cleared.
    /// </summary>
    public void Reset()
    {
        GameObject obj = null;

        // left portrait.
        obj = transform.Find("LeftContainer/Portrait").gameObject;
        panel.leftIcon = obj.GetComponent<UITexture>();
        panel.leftIcon.mainTexture = null;

        // left name.
        obj = transform.Find("LeftContainer/Name").gameObject;
        panel.leftName = obj.GetComponent<UILabel>();


        // left position.
        obj = transform.Find("LeftContainer/LocationText").gameObject;
        panel.leftLocation = obj.GetComponent<UILabel>();


        // right portrait.
        obj = transform.Find("RightContainer/Portrait").gameObject;
        panel.rightIcon = obj.GetComponent<UITexture>();
        panel.rightIcon.mainTexture = null;

        // right name.
        obj = transform.Find("RightContainer/Name").gameObject;
        panel.rightName = obj.GetComponent<UILabel>();


        // right position.
        obj = transform.Find("RightContainer/LocationText").gameObject;
        panel.rightLocation = obj.GetComponent<UILabel>();


        // time progress.
        obj = transform.Find("Background/MarchTimer").gameObject;
        panel.marchProgress = obj.GetComponent<UISlider>();

        // time.
        obj = transform.Find("Background/MarchTimer/Exp").gameObject;
        panel.marchTime = obj.GetComponent<UILabel>();


        // left & right location.
        {
            obj = transform.Find("LeftContainer").gameObject;
            UIEventTrigger ent = obj.GetComponent<UIEventTrigger>();
            // Cleared first so that repeated resets do not stack duplicate click handlers.
            ent.onClick.Clear();
            ent.onClick.Add(new EventDelegate(OnLeftLocationClick));

            obj = transform.Find("RightContainer").gameObject;
            ent = obj.GetComponent<UIEventTrigger>();
            ent.onClick.Clear();
            ent.onClick.Add(new EventDelegate(OnRightLocationClick));
        }


    }
}
