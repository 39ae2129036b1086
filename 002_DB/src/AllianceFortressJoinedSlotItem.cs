/*
 * Fills and maintains one row for a march that has joined an alliance fortress. SetData reads the
 * march and its owner from DBManager, fills the labels and portrait, then decides whether the
 * recall or send-back button is shown and enabled, and how it is labelled. The button rules and
 * RecallMarch both look up the fortress under PVPSystem's currently selected tile, so that tile
 * must still be the fortress while the row is in use. OnClickHandler toggles the expanded view
 * and, after a short delay, resizes the background to the measured content and notifies
 * OnOpenCallBackDelegate. Refresh rewrites the status hint each time it is called.
 */
using UnityEngine;
using DB;
using I2.Loc;
using UI;

public class AllianceFortressJoinedSlotItem : MonoBehaviour
{
    public UITexture playerIcon;
    public UILabel playerName;
    public UILabel memberCount;
    public UILabel troopsCount;
    public UIProgressBar progressBar;
    public UILabel progressLabel;
    public UIButton speedUpBt;
    public UILabel btnsts;
    public UILabel tip;
    public GameObject OpenContent;
    public GameObject dragonContent;
    public UISprite openBg;
    public UISprite normalBg;
    public UISprite arrow;
    public DragonUIInfo dragonInfo;
    public MarchTroopsUIInfo marchInfo;
    public UITable childContainer;
    public UIButton disband;   

    /// <summary>
    /// Zero or negative until SetData runs, and OnClickHandler ignores clicks while it is.
    /// </summary>
    private long march_id;
    /// <summary>
    /// Holds the rally_id passed to SetData, and GetHintByState maps it to the status hint text.
    /// </summary>
    private string state = null;
    private bool isOpen;
    public bool isLock = true;
    public System.Action OnOpenCallBackDelegate = null;
    /// <summary>
    /// True until the first expansion measures the content; later expansions add extra padding to
    /// the background height.
    /// </summary>
    private bool firstTime = true;
    /// <summary>
    /// If the march or its owner is missing from the local DB, the method returns early and the
    /// labels keep what they showed before. RefreshUI must run before UpdateCallBackBtnState,
    /// because RefreshUI shows speedUpBt and UpdateCallBackBtnState may then hide it.
    /// </summary>
    public void SetData(long march_id, string rally_id)
    {
        this.march_id = march_id;
        this.state = rally_id;
        DB.MarchData marchData = DBManager.inst.DB_March.Get(march_id);
        if (marchData == null) return;
        troopsCount.text = marchData.troopsInfo.totalCount.ToString();
        DB.UserData joinUser = DBManager.inst.DB_User.Get(marchData.ownerUid);
        if (joinUser == null) return;
        playerName.text = joinUser.userName;
        string PortraitIconPath = DB.UserData.GetPortraitIconPath(joinUser.portrait);
        BuilderFactory.Instance.HandyBuild(playerIcon, PortraitIconPath, null, true);
        RefreshUI();
        RefreshTroops();
        RefreshDragon();
        NGUITools.SetActive(disband.gameObject, false);
        // Forces the table to lay out its children again after the activation changes above.
        childContainer.repositionNow = true;
        childContainer.Reposition();
        UpdateCallBackBtnState();        
    }

    /// <summary>
    /// The viewer's title p1 and the march owner's title p2 both stay 0 when that player is not
    /// found among the alliance members.
    /// </summary>
    void UpdateCallBackBtnState()
    {
        int p1 = 0;
        int p2 = 0;
        DB.AllianceData ally = PlayerData.inst.allianceData;
        DB.MarchData marchData = DBManager.inst.DB_March.Get(march_id);
        TileData tile = PVPSystem.inst.Map.SelectedTile;
        var data = DBManager.inst.DB_AllianceFortress.GetDataByCoordinate(tile.Location);
        // The viewer's alliance owns the fortress and the march belongs to another alliance, so
        // the label offers to send the reinforcement home and the button stays as RefreshUI left
        // it.
        if (ally != null && data.OwnerAllianceID == ally.allianceId && marchData.ownerAllianceId != ally.allianceId)
        {
            btnsts.text = ScriptLocalization.Get("watchtower_march_send_back_reinforcements_button", false);
        }
        else
        {
            // When the viewer has no alliance, or the march or the fortress's allianceId belongs
            // to another alliance, only the march owner keeps the button, labelled as a recall;
            // everyone else loses it.
            if (ally == null || marchData.ownerAllianceId != ally.allianceId || data.allianceId != ally.allianceId)
            {
                if (marchData.ownerUid == PlayerData.inst.uid)
                {
                    btnsts.text = ScriptLocalization.Get("march_callback", false);
                }
                else
                {
                    NGUITools.SetActive(speedUpBt.gameObject, false);
                }
                return;
            }

            if (ally != null)
            {
                DB.AllianceMemberData da = ally.members.Get(PlayerData.inst.uid);
                if(da != null)
                {
                    p1 = da.title;
                }
                DB.AllianceMemberData db = ally.members.Get(marchData.ownerUid);
                if (db != null)
                {
                    p2 = db.title;
                }
            }
            // Title 5 or above may always act, title 4 only on marches whose owner ranks lower,
            // and anyone else only on their own march. Example: viewer 4 with owner 4 gives
            // disabled, viewer 4 with owner 3 gives enabled.
            if (5 <= p1)
            {
                speedUpBt.isEnabled = true;
            }
            else if (4 == p1)
            {
                if (p2 < p1)
                {
                    speedUpBt.isEnabled = true;
                }
                else
                {
                    speedUpBt.isEnabled = false;
                }
            }
            else if (marchData.ownerUid == PlayerData.inst.uid)
            {
                speedUpBt.isEnabled = true;
            }
            else
            {
                speedUpBt.isEnabled = false;
            }
            // The owner of the march always gets the button, whatever the rank checks above
            // decided.
            if (marchData.ownerUid == PlayerData.inst.uid)
            {
                speedUpBt.isEnabled = true;
            }
            // An enabled button reads as a recall for the owner and as send back for others; a
            // disabled one is hidden entirely rather than greyed out.
            if (speedUpBt.isEnabled)
            {
                if (marchData.ownerUid == PlayerData.inst.uid)
                {
                    btnsts.text = ScriptLocalization.Get("march_callback", false);
                }
                else
                {
                    btnsts.text = ScriptLocalization.Get("watchtower_march_send_back_reinforcements_button", false);
                }
            }
            else
            {
                NGUITools.SetActive(speedUpBt.gameObject, false);
            }
        }
    }

    /// <summary>
    /// Also called every second through Refresh, which keeps speedUpBt's visibility as
    /// UpdateCallBackBtnState left it.
    /// </summary>
    private void RefreshUI()
    {
        NGUITools.SetActive(this.progressBar.gameObject, false);
        NGUITools.SetActive(this.tip.gameObject, true);
        NGUITools.SetActive(this.speedUpBt.gameObject, true);      
        this.tip.text = GetHintByState();
    }

    /// <summary>
    /// Rotates the arrow -90 degrees around z when opened and back to zero when closed; assigning
    /// the current value does nothing.
    /// </summary>
    public bool IsOpen
    {
        get { return isOpen; }
        set
        {
            if (isOpen != value)
            {
                isOpen = value;
                if (isOpen)
                {
                    arrow.transform.localEulerAngles = new Vector3(0, 0, -90);
                }
                else
                {
                    arrow.transform.localEulerAngles = Vector3.zero;
                }
            }
        }
    }

    /// <summary>
    /// The background is hidden here and shown again only after it has been resized in the delayed
    /// callback.
    /// </summary>
    public void OnClickHandler()
    {
        if (march_id <= 0) return;
        IsOpen = ! IsOpen;
        NGUITools.SetActive(OpenContent, IsOpen);
        NGUITools.SetActive(normalBg.gameObject, false);
        DB.MarchData marchData = DBManager.inst.DB_March.Get(march_id);
        NGUITools.SetActive(disband.transform.parent.gameObject, false);        
        // Measuring and resizing run 0.01 seconds later, after OpenContent's activation above,
        // then the collider and table are updated before OnOpenCallBackDelegate is invoked.
        Utils.ExecuteInSecs(0.01f, () =>
            {
                if (!IsOpen)
                {
                    // A collapsed row always uses a fixed height of 255.
                    normalBg.height = 255;
                }
                else
                {
                    Bounds openViewBound = NGUIMath.CalculateRelativeWidgetBounds(transform, false);
                    if (disband.transform.parent.gameObject.activeSelf)
                    {
                        if(firstTime)
                        {
                            firstTime = false;
                            normalBg.height = (int)openViewBound.size.y + 150;
                        }
                        else
                        {
                            normalBg.height = (int)openViewBound.size.y + 30;
                        }
                    }
                    else
                    {
                        // Example without disband: content bounds 400 tall give a background of
                        // 400 on the first opening and 480 on later ones.
                        if (firstTime)
                        {
                            firstTime = false;
                            normalBg.height = (int)openViewBound.size.y;
                        }
                        else
                        {
                            normalBg.height = (int)openViewBound.size.y + 80;
                        }
                    }
                }
                NGUITools.SetActive(normalBg.gameObject, true);
                normalBg.ResizeCollider();
                // Rebuilds the collider on the parent so its clickable area follows the new
                // background size.
                NGUITools.AddWidgetCollider(transform.parent.gameObject);
                this.childContainer.Reposition();
                if (OnOpenCallBackDelegate != null)
                {
                    OnOpenCallBackDelegate();
                }
            }
        );
    }

    private void RefreshTroops()
    {
        marchInfo.SetData(march_id);
    }

    private void RefreshDragon()
    {
        DB.MarchData marchData = DBManager.inst.DB_March.Get(march_id);
        string type = "attack";
        bool active = false;
        NGUITools.SetActive(dragonInfo.gameObject, active);
        if (active)
        {
            dragonInfo.SetDragon(marchData.dragonId, type, (int)marchData.dragon.tendency, marchData.dragon.level);
        }
    }
    /// <summary>
    /// The player's own march is recalled directly; someone else's march is sent home from the
    /// fortress found at the selected tile.
    /// </summary>
    public void RecallMarch()
    {
        DB.MarchData marchData = DBManager.inst.DB_March.Get(march_id);
        // For player march.
        if (marchData.ownerUid == PlayerData.inst.uid)
        {
            GameEngine.Instance.marchSystem.Recall(march_id);
        }
        else // For fortress march.
        {
            TileData tile = PVPSystem.inst.Map.SelectedTile;
            var data = DBManager.inst.DB_AllianceFortress.GetDataByCoordinate(tile.Location);
            GameEngine.Instance.marchSystem.SendFortressTroopHome(data.fortressId, marchData.ownerUid);
        }
    }

    public void Refresh()
    {
        bool speedUpBtActive = speedUpBt.gameObject.activeSelf;
        RefreshUI();
        NGUITools.SetActive(speedUpBt.gameObject, speedUpBtActive);
    }

    /// <summary>
    /// Opens MarchSpeedUpPopup with the march record looked up at click time.
    /// </summary>
    public void Speeduphandler()
    {
        MarchSpeedUpPopup.Parameter parame = new MarchSpeedUpPopup.Parameter();
        parame.marchData = DBManager.inst.DB_March.Get(march_id);
        UIManager.inst.OpenPopup("MarchSpeedUpPopup", parame);
    }

    /// <summary>
    /// Drops only the open callback; the row's displayed data stays.
    /// </summary>
    public void Clear()
    {
        OnOpenCallBackDelegate = null;
    }

    /// <summary>
    /// "building" and "defending" map to their localization terms; any other state passes an empty
    /// term id to ScriptLocalization.Get.
    /// </summary>
    private string GetHintByState()
    {
        string rst = string.Empty;
        string termId = string.Empty;
        switch (state)
        {
            case "building":
                termId = "alliance_fort_player_status_constructing";
                break;
            case "defending":
                termId = "alliance_fort_player_status_defending";
                break;
        }
        rst = ScriptLocalization.Get(termId, false);
        return rst;
    }
}
