/*
 * Drives a radial action menu for a selected map tile or troop march, kept as one lazily created
 * instance. The first access to Instance loads the prefab, and Init clones the button template
 * into a fixed pool and hides the menu. Callers fill Para and call Open. UpdateData binds the
 * buttons to Para.tList, lays them out on a half circle and fills the tile or troop labels. The
 * open tween then drives CircleAnimation on every update. While the menu is shown, Update
 * refreshes the gather estimate and the bookmark buttons each frame. Close resets the pool, clears
 * Para.tList and hides the map highlight.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KingdomTouchCircle : SceneUI {

    #region Define

    /// <summary>
    /// Backing field for the lazy singleton. IsAvailable reads it so callers can test for the menu
    /// without loading the prefab.
    /// </summary>
    private static KingdomTouchCircle _instance;

    public UILabel lblCoord;

    public UILabel lblResCount;
    public UISprite usResType;
    public UILabel lblAllianceName;
    public UILabel lblType;
    public UILabel lblTargetPos;

    public KingdomTouchCircleBtn btnTemplate;

    public GameObject titleGroup;
    public GameObject tileG;
    public GameObject ownerG;
    public UILabel owner;

    public GameObject troopG;

    public UISprite bookmarkIcon;
    public GameObject addButton;
    public GameObject editButton;

    /// <summary>
    /// Distance of every button from the centre in local units. The title group is also moved this
    /// far below the centre.
    /// </summary>
    public float radius = 200;
    /// <summary>
    /// Duration in seconds of the open tween.
    /// </summary>
    public float openTime = 1;

    /// <summary>
    /// Size of the button pool. UpdateData binds at most this many entries of Para.tList and
    /// ignores the rest.
    /// </summary>
    private int maxBtn = 5;
    private KingdomCirclePara para = new KingdomCirclePara();

    private List<KingdomTouchCircleBtn> btnList;
    /// <summary>
    /// Target positions for the first N pooled buttons, where N is the smaller of Para.tList.Count
    /// and the pool size. CircleAnimation and ForceToTargetPlace index btnList with this list's
    /// count.
    /// </summary>
    private List<Vector3> btnTarPos;

    /// <summary>
    /// Original local position of the coordinate label, captured in Init. UpdateResourceData either
    /// restores it or raises the label 10 units above it.
    /// </summary>
    private Vector3 corOldPos;

    #endregion

    #region Properties

    /// <summary>
    /// On first access this loads and instantiates the prefab and throws ArgumentException if it
    /// lacks this component. It then runs Init, which leaves the object inactive until Open.
    /// </summary>
    public static KingdomTouchCircle Instance {
        get {
            if (_instance == null) {
                Object o = AssetManager.Instance.HandyLoad("Prefab/Kingdom/KingdomTouchCircle", null);
                GameObject go = Instantiate(o) as GameObject;
                _instance = go.GetComponent<KingdomTouchCircle>();
                if (null == _instance) {
                    throw new System.ArgumentException("lost of KingdomTouchCircle");
                }
                _instance.Init();
            }
            return _instance;
        }
    }

    public static bool IsAvailable {
        get {
            return _instance != null;
        }
    }

    public KingdomCirclePara Para {
        get { return para; }
        set { para = value; }
    }

    #endregion

    #region Method

    /// <summary>
    /// Each clone goes under the template's parent with the template's scale. Reset runs while
    /// btnTarPos is still null, so it only parks the clones and clears Para.tList. The template is
    /// hidden afterwards, so it never shows as a button.
    /// </summary>
    public void Init() {
        btnList = new List<KingdomTouchCircleBtn>(maxBtn);
        for (int i = 0; i < maxBtn; i++) {
            KingdomTouchCircleBtn btn = Instantiate(btnTemplate) as KingdomTouchCircleBtn;
            btn.transform.parent = btnTemplate.transform.parent;
            btn.transform.localScale = btnTemplate.transform.localScale;
            btnList.Add(btn);
        }
        Reset();
        btnTemplate.gameObject.SetActive(false);
        corOldPos = lblCoord.transform.localPosition;

        gameObject.SetActive(false);

        KingdomCircleBtnCollection.Instance.Create();
    }

    private void UpdateTileBookmarkButton() {
        // Returns early while the game engine is missing, shutting down or not ready, because the
        // bookmark DB lookup runs every frame from Update.
        if (!GameEngine.IsAvailable || GameEngine.IsShuttingDown || !GameEngine.IsReady() )
            return;
        if (Para.mode == CircleMode.Tile) {
            var bookmark = DB.DBManager.inst.DB_Bookmark.Get(Para.tData.Location);
            if (bookmark == null) {
                bookmarkIcon.spriteName = "icon_bookmark";
            }
            else {
                bookmarkIcon.spriteName = Utils.GetIconSpriteName(bookmark.type);
            }
            // Exactly one of the two buttons is shown: add when the tile has no bookmark, edit
            // when it has one.
            addButton.SetActive(bookmark == null);
            editButton.SetActive(bookmark != null);
        }
    }

    /// <summary>
    /// 更新界面
    /// </summary>
    private bool UpdateData() {
        // Tile mode with no actions closes the menu and returns false, so Open skips the
        // animation. Troop mode still continues with an empty list and shows only the labels.
        if (Para == null || (Para.mode == CircleMode.Tile && Para.tList.Count == 0)) {
            Close();
            return false;
        }

        // The current positions added here are placeholders. CalcBtnPosition overwrites every
        // entry before the tween reads them.
        btnTarPos = new List<Vector3>(Para.tList.Count);
        for (int i = 0; i < Para.tList.Count && i < btnList.Count; i++) {
            btnTarPos.Add(btnList[i].transform.localPosition);
            btnList[i].GetComponent<KingdomTouchCircleBtn>().Init(Para.tList[i]);
        }
        if (Para.tList.Count > 0) {
            CalcBtnPosition();
        }

        if (Para.mode == CircleMode.Tile) {
            UpdateTileBookmarkButton();

            tileG.SetActive(true);
            troopG.SetActive(false);

            string strTile = "X:" + Para.tData.Location.X + ",Y:" + Para.tData.Location.Y;
            lblCoord.text = strTile;

            UpdateResourceData();
        }
        else if (Para.mode == CircleMode.Troop) {
            tileG.SetActive(false);
            troopG.SetActive(true);

            var allianceInfo = DB.DBManager.inst.DB_Alliance.Get(Para.marchData.ownerAllianceId);
            System.Text.StringBuilder strBld = new System.Text.StringBuilder();
            if (allianceInfo != null) {
                strBld.Append("(" + allianceInfo.allianceAcronym + ")");
            }
            strBld.Append(Para.marchData.ownerUserName);

            lblAllianceName.text = strBld.ToString();
            // These checks are independent, so when several flags are set the last one wins:
            // returning over encamping over marching. If none is set, lblType keeps whatever text
            // it had before.
            if (Para.marchData.IsAttack) {
                lblType.text = I2.Loc.ScriptLocalization.Get("time_bar_marching", false);
            }
            if (Para.marchData.IsEncamp) {
                lblType.text = I2.Loc.ScriptLocalization.Get("time_bar_uppercase_encamping", false);
            }
            if (Para.marchData.IsReturn) {
                lblType.text = I2.Loc.ScriptLocalization.Get("time_bar_uppercase_returning", false);
            }
            var coor = Para.marchData.targetLocation;
            // Produces text such as "To X:12, Y:34".
            lblTargetPos.text = "To X:" + coor.X + ", Y:" + coor.Y;

        }
        return true;
    }

    private void UpdateResourceData() {
        // Every TileType value from Resource1 through Resource4 is treated as a gatherable
        // resource tile, and its amount is shown with a matching icon.
        if (para.tData.TileType >= TileType.Resource1 && para.tData.TileType <= TileType.Resource4) {
            usResType.gameObject.SetActive(true);
            lblResCount.gameObject.SetActive(true);

            switch (para.tData.TileType) {
                case TileType.Resource1:
                    usResType.spriteName = "food_icon";
                    break;
                case TileType.Resource2:
                    usResType.spriteName = "wood_icon";
                    break;
                case TileType.Resource3:
                    usResType.spriteName = "ore_icon";
                    break;
                case TileType.Resource4:
                    usResType.spriteName = "silver_icon";
                    break;
            }
            lblResCount.text = Utils.FormatThousands(para.tData.Value.ToString());
            lblCoord.transform.localPosition = corOldPos;
            // The owner row appears only when the tile has a nonzero owner other than the local
            // player.
            if (para.tData.OwnerID != PlayerData.inst.uid && para.tData.OwnerID != 0) {
                ownerG.SetActive(true);
                // The owner may be missing from the user DB; then the owner text stays blank.
                DB.UserData occupant = DB.DBManager.inst.DB_User.Get(para.tData.OwnerID);
                string allianceName = null;
                if (occupant != null && occupant.allianceId != 0) {
                    var occupantAlliance = DB.DBManager.inst.DB_Alliance.Get(occupant.allianceId);
                    if (occupantAlliance != null) {
                        allianceName = occupantAlliance.allianceAcronym;
                    }
                }

                // The result is "(ACR)name" when the owner's alliance is found, else just the
                // owner's name. When allianceName is set, occupant is known to be non-null,
                // because the acronym is only read for a found user.
                string strOccupant = " ";
                if (allianceName == null) {
                    strOccupant = occupant != null ? occupant.userName : " ";
                }
                else {
                    strOccupant = "(" + allianceName + ")" + occupant.userName;
                }

                owner.text = strOccupant;
            }
            else {
                ownerG.SetActive(false);
            }
        }
        else if (para.tData.TileType == TileType.AllianceFortress) {
            usResType.gameObject.SetActive(true);
            lblResCount.gameObject.SetActive(true);
            usResType.spriteName = "icon_fort_guard";
            // Fortress tiles show durability in place of a resource amount.
            lblResCount.text = Utils.FormatThousands(para.tData.FortressData.Durability.ToString());
            lblCoord.transform.localPosition = corOldPos;
            ownerG.SetActive(false);
        }
        else {
            usResType.gameObject.SetActive(false);
            lblResCount.gameObject.SetActive(false);
            // Tiles with no amount line hide the icon and count and raise the coordinate label 10
            // units to fill the gap.
            lblCoord.transform.localPosition = corOldPos + new Vector3(0, 10, 0);
            ownerG.SetActive(false);
        }

    }

    /// <summary>
    /// Runs every frame and overwrites the static amount with a live estimate while a gather job is
    /// running. The troop load is capped at the tile's stock. For example, stock 10000, load 4000,
    /// duration 100 and 25 seconds left give progress 0.75 and 10000 - 3000 = 7000 shown.
    /// </summary>
    private void UpdateGatherProgress() {
        if (para.mode == CircleMode.Tile) {
            if (para.tData.TileType >= TileType.Resource1 && para.tData.TileType <= TileType.Resource4) {
                var marchData = DB.DBManager.inst.DB_March.Get(para.tData.MarchID);
                if (marchData != null) {

                    JobHandle job = JobManager.Instance.GetJob(marchData.jobId);
                    if (job != null && !job.IsFinished()) {
                        int gatherAmount = marchData.CalculateTroopLoad();
                        gatherAmount = Mathf.Min(gatherAmount, para.tData.Value);
                        int duration = job.Duration();
                        int leftTime = job.LeftTime();
                        float progress = 1 - (float)leftTime / duration;
                        int stockpile = (int)(para.tData.Value - gatherAmount * progress);
                        lblResCount.text = Utils.FormatThousands(stockpile.ToString());
                    }
                }
            }
        }
    }

    /// <summary>
    /// 计算布局
    /// </summary>
    private void CalcBtnPosition() {
        // Only called with at least one entry. A single button sits straight above the centre.
        // Otherwise the buttons are spaced evenly over the upper half circle, from (-radius, 0) to
        // (radius, 0), with step angle π/(n-1). For n = 5 the step is π/4, so button 1 lands near
        // (-141.4, 141.4) at radius 200.
        int btnCount = btnTarPos.Count;
        if (btnCount == 1) {
            btnTarPos[0] = new Vector3(0, radius);
        }
        else {
            btnTarPos[0] = new Vector3(-radius, 0);
            btnTarPos[btnCount - 1] = new Vector3(radius, 0);
            float ang = 180f / (btnCount - 1) / 360f * 2 * Mathf.PI;
            for (int i = 1; i < btnCount - 1; i++) {
                float posX = -Mathf.Cos(ang * i) * radius;
                float posY = Mathf.Sin(ang * i) * radius;
                btnTarPos[i] = new Vector3(posX, posY);
            }
        }
    }

    /// <summary>
    /// 打开动画
    /// </summary>
    private void PlayBtnAnimation() {
        // Tweens a value from 0 to 1 over openTime and calls CircleAnimation by name on each
        // update. easeOutBack overshoots past 1 before settling, so the buttons briefly go beyond
        // the radius.
        Hashtable ht = iTween.Hash("from", 0, "to", 1, "time", openTime, "easetype", iTween.EaseType.easeOutBack, "onupdate", "CircleAnimation");
        iTween.ValueTo(gameObject, ht);
    }

    /// <summary>
    /// 动画过程中
    /// </summary>
    private void CircleAnimation(float value) {
        // Scales each target position by the tween value so the buttons fan out from the centre.
        // The title group slides down in step to -radius at z 1.
        for (int i = btnTarPos.Count - 1; i >= 0; i--) {
            GameObject btnObj = btnList[i].gameObject;
            btnObj.SetActive(true);
            btnObj.transform.localPosition = btnTarPos[i] * value;
        }
        titleGroup.transform.localPosition = new Vector3(0, -radius * value, 1);
    }

    /// <summary>
    /// 强制按钮置于目标位置
    /// </summary>
    private void ForceToTargetPlace() {
        // Snaps the buttons and title straight to their final positions without the tween. The
        // title's z is 0 here, not the 1 used by CircleAnimation.
        for (int i = 0; i < btnTarPos.Count; i++) {
            GameObject btnObj = btnList[i].gameObject;
            btnObj.transform.localPosition = btnTarPos[i];
        }
        titleGroup.transform.localPosition = new Vector3(0, -radius);
    }

    /// <summary>
    /// 重置到原始状态
    /// </summary>
    private void Reset() {
        // Parks every pooled button at the centre and hides it. It also clears Para.tList, so
        // callers must refill the list before each Open.
        for (int i = 0; i < btnList.Count; i++) {
            btnList[i].transform.localPosition = Vector3.zero;
            btnList[i].gameObject.SetActive(false);
        }
        titleGroup.transform.localPosition = Vector3.zero;
        if (btnTarPos != null) {
            btnTarPos.Clear();
        }
        if (Para != null) {
            Para.tList.Clear();
        }
    }

    public void OnBookmarkButtonPressed() {
        // Resolves the map's reference tile for the selected location. The update popup opens if
        // that tile already has a bookmark, otherwise the create popup.
        var tile = PVPMapData.Instance.GetReferenceAt(Para.tData.Location);
        var bookmark = DB.DBManager.inst.DB_Bookmark.Get(tile.Location);
        if (bookmark != null) {
            UI.UIManager.inst.OpenPopup("Bookmark/BookmarkUpdatePopup", new BookmarkUpdatePopup.Parameter {
                bookmark = bookmark
            });
        }
        else {
            UI.UIManager.inst.OpenPopup("Bookmark/BookmarkCreatePopup", new BookmarkCreatePopup.Parameter {
                tileData = tile
            });
        }
    }

    #endregion

    #region Callback

    /// <summary>
    /// 打开UI
    /// </summary>
    public override void Open(Transform parent) {
        base.Open(parent);
        // UpdateData already closes the menu when there is nothing to show, so the tween only
        // starts on success.
        if (UpdateData()) {
            PlayBtnAnimation();
        }
    }

    /// <summary>
    /// 关闭UI
    /// </summary>
    public override void Close() {
        base.Close();
        Reset();

        // The highlight is hidden only when the PVP system and its map both exist.
        if (PVPSystem.inst != null && PVPSystem.inst.Map != null) {
            PVPSystem.inst.Map.HideHighlight();
        }
    }

    #endregion

    #region Unity lifecycle

    void Start() {

    }

    void Update() {
        // In troop mode the tile camera is pointed at this menu's position every frame. The gather
        // estimate then runs after ScaleInKingdom, so it replaces the amount text set by
        // UpdateData.
        if(Para.mode == CircleMode.Troop) {
            UI.UIManager.inst.tileCamera.SetTargetLookPosition(transform.position, false);
        }
        ScaleInKingdom();
        UpdateGatherProgress();
        UpdateTileBookmarkButton();
    }

    #endregion
}
