/*
 * Drives the kingdom tile map view and turns taps on it into context menus. Each frame Update
 * projects the screen centre onto the z = 0 plane. When that point has moved more than half a
 * tile, or a refresh is forced, it pushes a new centre and clipped viewport into PVPMapData, then
 * has it cull and show tiles. Taps and drags are routed by mode. In Normal mode the tapped tile's
 * type and ownership choose the touch-circle buttons and set the shared m_SelectedTile that the
 * later button handlers act on. In Teleport mode a spawned TeleportHighlight takes the gestures
 * instead. InitData must run before InitCamera, because the camera boundary is scaled by the
 * transform scale InitData sets, and Update does nothing until InitCamera has stored the camera
 * and UI manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DB;
using UI;
using I2.Loc;
public class PVPMap : MonoBehaviour
{
    /// <summary>
    /// Snapshot of the camera position that FocusTile saves and BackToOriStats restores; isreord is
    /// true while a snapshot is waiting to be restored, and blocks further FocusTile calls.
    /// </summary>
    private class CameraPara
    {
        public Vector3 cwpos;
        public float zoom;
        public bool isreord;
    }

    /// <summary>
    /// Route key for the fortress prefab, registered in RegisterRouteMapping alongside the
    /// stronghold names.
    /// </summary>
    public const string FortressName = "tiles_alliance_fortress";

    [Tooltip("All possible tile prefabs goes here for reference")]
    public Transform Resources;
    public Transform Cities;
    public Transform Monsters;
    public Transform Wonders;
    public Transform Terrains;
    public Transform Water;
    public Transform Fortress;
    public Transform Bannar;
    /// <summary>
    /// Makes the next Update that gets past the cloud check rebuild the centre and viewport even if
    /// the camera has not moved; Update clears it once consumed.
    /// </summary>
    public bool ForceUpdate = false;

    /// <summary>
    /// Thirty stronghold prefab names, levels 1 to 30 in order; RegisterRouteMapping maps each to
    /// "Prefab/Tiles/" plus the same name.
    /// </summary>
    public readonly static string[] CityPrefabNames = new string[] {
        "tiles_stronghold_lv1",  "tiles_stronghold_lv2",  "tiles_stronghold_lv3", 
        "tiles_stronghold_lv4",  "tiles_stronghold_lv5",  "tiles_stronghold_lv6",
        "tiles_stronghold_lv7",  "tiles_stronghold_lv8",  "tiles_stronghold_lv9",
        "tiles_stronghold_lv10", "tiles_stronghold_lv11", "tiles_stronghold_lv12", 
        "tiles_stronghold_lv13", "tiles_stronghold_lv14", "tiles_stronghold_lv15",
        "tiles_stronghold_lv16", "tiles_stronghold_lv17", "tiles_stronghold_lv18",
        "tiles_stronghold_lv19", "tiles_stronghold_lv20", "tiles_stronghold_lv21",
        "tiles_stronghold_lv22", "tiles_stronghold_lv23", "tiles_stronghold_lv24",
        "tiles_stronghold_lv25", "tiles_stronghold_lv26", "tiles_stronghold_lv27",
        "tiles_stronghold_lv28", "tiles_stronghold_lv29", "tiles_stronghold_lv30"        
    };

    private UIManager m_UIManager = null;
    private TileCamera m_TileCamera = null;
    /// <summary>
    /// Plane through the origin with normal Vector3.back, i.e. the z = 0 plane; every screen or
    /// viewport ray in this class is intersected with it, and the tile camera is given the same
    /// plane.
    /// </summary>
    private Plane m_XYPlane = new Plane(Vector3.back, Vector3.zero);
    private GameObject m_Highlight = null;
    private GameObject m_CircleNode = null;
    private TileData m_SelectedTile = null;
    /// <summary>
    /// Tile coordinate under the screen centre, refreshed only when Update passes its movement
    /// tolerance or ForceUpdate is set.
    /// </summary>
    private Coordinate m_CurrentKXY;
    /// <summary>
    /// Unscaled pixel position of the screen centre at the last refresh, already clamped to x &gt;=
    /// 0 and y &lt;= 0; used both for the movement tolerance and to locate the current block in
    /// OnEnterKingdomBlock.
    /// </summary>
    private Vector3 m_LastTarget = Vector3.zero;
    private PVPMapMode m_PVPMapMode = PVPMapMode.Normal;
    private TeleportHighlight m_TeleportHighlight;
    private CameraPara m_CameraPara = new CameraPara();
    /// <summary>
    /// Static so any code can queue a jump before or without a map reference; Update treats K &gt;
    /// 0 as pending, jumps without smoothing, then zeroes all three fields, so K = 0 means nothing
    /// is queued.
    /// </summary>
    public static Coordinate PendingGotoRequest = default(Coordinate);

    /// <summary>
    /// On regaining focus the cached map data is disposed and a full refresh is forced; if the
    /// cloud is up at that moment the flag simply waits until Update gets past the cloud check.
    /// </summary>
    void OnApplicationFocus(bool state)
    {
        if (state)
        {
            PVPMapData.Instance.Dispose();
            ForceUpdate = true;
        }
    }

    public TileData SelectedTile
    {
        get
        {
            return m_SelectedTile;
        }
    }

    public Coordinate CurrentKXY
    {
        get
        {
            return m_CurrentKXY;
        }
    }

    /// <summary>
    /// SetPVPMapMode must run first because it is what instantiates m_TeleportHighlight; Setup then
    /// gets the target as a world coordinate plus a data object chosen by mode: the player's city
    /// for DRAG and any unlisted mode, the player's alliance for PLACE_FORTRESS.
    /// </summary>
    public void EnterTeleportMode(Coordinate target, TeleportMode teleportMode = TeleportMode.DRAG)
    {
        SetPVPMapMode(PVPMapMode.Teleport);
        object data = null;
        switch (teleportMode)
        {
            case TeleportMode.DRAG:
            default:
                data = PlayerData.inst.playerCityData;
                break;

            case TeleportMode.PLACE_FORTRESS:
                data = PlayerData.inst.allianceData;
                break;
        }
        m_TeleportHighlight.Setup(PVPMapData.ConvertTileKXYToWorldCoordinate(target), teleportMode, data);
    }

    public void EnterNormalMode()
    {
        SetPVPMapMode(PVPMapMode.Normal);
    }

    /// <summary>
    /// First tears down the mode being left, then sets up the new one. Leaving Teleport destroys
    /// the highlight object and gives dragging back to the camera and touch and mouse back to the
    /// 2D UI. Entering Teleport with Teleport already active therefore replaces the highlight with
    /// a fresh one; Normal to Normal does nothing.
    /// </summary>
    private void SetPVPMapMode(PVPMapMode pvpMapMode)
    {
        switch (m_PVPMapMode)
        {
            case PVPMapMode.Teleport:
                if (m_TeleportHighlight.gameObject)
                {
                    GameObject.Destroy(m_TeleportHighlight.gameObject);
                }
                m_TileCamera.EnableDragging = true;
                UIManager.inst.EnableUI2DTouchAndMouse();
                break;

            case PVPMapMode.Normal:
                break;
        }

        m_PVPMapMode = pvpMapMode;

        switch (m_PVPMapMode)
        {
            case PVPMapMode.Teleport:
                // The highlight prefab is loaded and instantiated anew on every entry into
                // Teleport mode, since leaving the mode destroys it.
                object prefab = AssetManager.Instance.HandyLoad("Prefab/Kingdom/TELEPORT_HIGHLIGHT", typeof(GameObject)) as GameObject;
                GameObject go = Instantiate<GameObject>(prefab as GameObject);
                m_TeleportHighlight = go.GetComponent<TeleportHighlight>();
                m_TeleportHighlight.InitCamera(m_TileCamera);
                m_TeleportHighlight.transform.parent = gameObject.transform;
                // Camera panning is switched off while the highlight is active, so drag gestures
                // reach the highlight through OnDrag instead of moving the map.
                m_TileCamera.EnableDragging = false;
                m_TeleportHighlight.StopDragging();
                // Both callbacks return the map to Normal mode, which destroys this highlight
                // again.
                m_TeleportHighlight.OnCancel = OnCancelTeleport;
                m_TeleportHighlight.OnConfirm = OnConfirmTeleport;
                // 2D UI touch is disabled for the duration of the mode and re-enabled only by the
                // teardown branch above; the tile selection box is hidden so it does not compete
                // with the teleport highlight.
                UIManager.inst.DisableUI2DTouchAndMouse();
                HideHighlight();
                break;

            case PVPMapMode.Normal:
                break;
        }
    }

    private void OnCancelTeleport()
    {
        EnterNormalMode();
    }

    /// <summary>
    /// The confirmed target is not used here; confirming only returns the map to Normal mode.
    /// </summary>
    private void OnConfirmTeleport(Coordinate target)
    {
        EnterNormalMode();
    }

    void Start()
    {
        RegisterListeners();
    }

    /// <summary>
    /// The alliance, user and city tables all feed the same handler, so a change in any of them
    /// refreshes the map UI.
    /// </summary>
    private void RegisterListeners()
    {
        DBManager.inst.DB_Alliance.onDataChanged += OnAllianceDataChanged;
        DBManager.inst.DB_User.onDataChanged += OnAllianceDataChanged;
        DBManager.inst.DB_City.onDataChanged += OnAllianceDataChanged;
        PVPMapData.Instance.onEnterKingdomBlock += OnEnterKingdomBlock;
    }

    private void UnregisterListeners()
    {
        DBManager.inst.DB_Alliance.onDataChanged -= OnAllianceDataChanged;
        DBManager.inst.DB_User.onDataChanged -= OnAllianceDataChanged;
        DBManager.inst.DB_City.onDataChanged -= OnAllianceDataChanged;
        PVPMapData.Instance.onEnterKingdomBlock -= OnEnterKingdomBlock;
    }

    /// <summary>
    /// Finds the block containing the last refreshed centre: m_LastTarget is converted to a tile
    /// coordinate, then reduced to its block origin, and marches listed for that block are cleared
    /// when the DB manager exists.
    /// </summary>
    private void OnEnterKingdomBlock()
    {
        Coordinate kxy = PVPMapData.ConvertPixelPositionToTileKXY(m_LastTarget);
        Coordinate blockCoordinate = BlockData.CalculateBlockOrigin(kxy);

        if (DBManager.inst != null)
        {
            DBManager.inst.DB_March.ClearThirdPartMarch(blockCoordinate.X, blockCoordinate.Y);
        }
    }

    /// <summary>
    /// The changed id is ignored; any change triggers a full UI update.
    /// </summary>
    private void OnAllianceDataChanged(long allianceId)
    {
        PVPMapData.Instance.UpdateUI();
    }

    /// <summary>
    /// Static registration of short prefab names to resource paths so PrefabManager can resolve
    /// them by name; the thirty stronghold names go through the loop, the rest are listed by hand.
    /// </summary>
    public static void RegisterRouteMapping()
    {
        for (int i = 0; i < CityPrefabNames.Length; i++)
        {
            PrefabManager.Instance.AddRouteMapping(CityPrefabNames[i], "Prefab/Tiles/" + CityPrefabNames[i]);
        }
        PrefabManager.Instance.AddRouteMapping(PVPMap.FortressName, "Prefab/Tiles/tiles_alliance_fortress");
        PrefabManager.Instance.AddRouteMapping("tiles_gve_camp", "Prefab/Tiles/tiles_gve_camp");
        PrefabManager.Instance.AddRouteMapping("MONSTER_TEST_0", "Prefab/Kingdom/MONSTER_TEST_0");
        PrefabManager.Instance.AddRouteMapping("PVPCityBanner", "Prefab/Kingdom/PVPCityBanner");
        PrefabManager.Instance.AddRouteMapping("PVPEncounterBanner", "Prefab/Kingdom/PVPEncounterBanner");
        PrefabManager.Instance.AddRouteMapping("PVPResourceBanner", "Prefab/Kingdom/PVPResourceBanner");
        PrefabManager.Instance.AddRouteMapping("PVPFortressBanner", "Prefab/Kingdom/PVPFortressBanner");
        PrefabManager.Instance.AddRouteMapping("PVPSpriteIndicator", "Prefab/Kingdom/PVPSpriteIndicator");

        PrefabManager.Instance.AddRouteMapping("GROUND_GREEN", "Prefab/Kingdom/Map/GROUND_GREEN");
        PrefabManager.Instance.AddRouteMapping("tiles_blank", "Prefab/Tiles/tiles_blank");
    }

    /// <summary>
    /// Loads the tile set, initializes the shared map data, then detaches the map from its parent
    /// so its local scale is also its world scale, and sets that scale uniformly to tileMapScale.
    /// </summary>
    public void InitData()
    {
        PVPMapData.LoadTileSet();
        PVPMapData.Instance.Initialize();

        transform.parent = null;
        transform.localScale = new Vector3(GameEngine.Instance.tileMapScale, GameEngine.Instance.tileMapScale, GameEngine.Instance.tileMapScale);
    }

    /// <summary>
    /// Needs both UIManager.inst and its tileCamera; otherwise the fields stay null and Update
    /// returns at once. Each successful call adds the zoom, tap and drag handlers again, so calling
    /// it twice doubles the callbacks.
    /// </summary>
    public void InitCamera()
    {
        if (UIManager.inst != null && UIManager.inst.tileCamera != null)
        {
            m_UIManager = UIManager.inst;
            m_TileCamera = UIManager.inst.tileCamera;
            if (m_TileCamera != null)
            {
                // The map lies at x >= 0 and y <= 0 in pixel space, so the bounds run from 0 to
                // the world width on x and from 0 down to minus the world height on y, each
                // widened by two tiles. Example: PixelsPerTile (100, 50), WorldSize (2, 2),
                // PixelsPerKingdom (1000, 500) and scale 1 give xMin -200, xMax 2200, yMin -1100,
                // yMax 100.
                float expand = transform.localScale.x;
                Rect rect = new Rect();
                rect.xMin = -2 * PVPMapData.PixelsPerTile.x;
                rect.xMax = (PVPMapData.WorldSize.x * PVPMapData.PixelsPerKingdom.x + 2 * PVPMapData.PixelsPerTile.x);
                rect.yMin = -(PVPMapData.WorldSize.y * PVPMapData.PixelsPerKingdom.y + 2 * PVPMapData.PixelsPerTile.y);
                rect.yMax = (2 * PVPMapData.PixelsPerTile.y);
                // The bounds are computed in unscaled pixels and then multiplied by the map's
                // scale, since the camera moves in scaled world units.
                rect.xMin *= expand;
                rect.xMax *= expand;
                rect.yMin *= expand;
                rect.yMax *= expand;

                m_TileCamera.Boundary = rect;
                m_TileCamera.SetXYPlane(m_XYPlane);
                m_TileCamera.Size = m_TileCamera.NormalSize;
                m_TileCamera.OnZoomCallback += OnZoom;
                m_TileCamera.OnTapCallback += OnTap;
                m_TileCamera.OnDragCallback += OnDrag;
            }
        }
    }

    /// <summary>
    /// Zooming changes the visible area without moving the centre, so Update's movement check would
    /// miss it; the viewport is recomputed here instead.
    /// </summary>
    private void OnZoom()
    {
        Viewport = GetClipViewport();
        PVPMapData.Instance.UpdateViewport(Viewport);
    }

    /// <summary>
    /// Divides the camera's world-space rect by the map scale to get unscaled pixels, and swaps the
    /// y ends so the result has y at the top and a negative height. Example: xMin 0, xMax 10, yMin
    /// -4, yMax 6 at scale 2 gives x 0, width 5, y 3, height -5.
    /// </summary>
    public Rect ConvertCameraViewport2MapArea(Rect viewport)
    {
        Rect area = new Rect();
        float inverseScale = 1f / transform.localScale.x;

        area.xMin = viewport.xMin * inverseScale;
        area.xMax = viewport.xMax * inverseScale;
        area.yMin = viewport.yMax * inverseScale;
        area.yMax = viewport.yMin * inverseScale;

        return area;
    }

    /// <summary>
    /// Last clipped, expanded viewport handed to PVPMapData, written by both Update and OnZoom.
    /// </summary>
    public Rect Viewport = new Rect();
    void Update()
    {
        // Nothing runs until InitCamera has stored the camera and UI manager, or while the engine
        // is unavailable or shutting down.
        if (m_TileCamera == null || m_UIManager == null || !GameEngine.IsAvailable || GameEngine.IsShuttingDown)
        {
            return;
        }

        if (PendingGotoRequest.K > 0)
        {
            // A queued jump is applied without smoothing, and the request is then cleared so it
            // runs once.
            GotoLocation(PendingGotoRequest, false);
            PendingGotoRequest.K = 0;
            PendingGotoRequest.Y = 0;
            PendingGotoRequest.X = 0;
        }

        // While the UI manager's cloud reports HadCloud, the rest of the frame is skipped,
        // including culling.
        if (UIManager.inst.cloud.HadCloud == true)
            return;

        Vector2 screenPosition = new Vector2(0.5f * Screen.width, 0.5f * Screen.height);
        var target = ConvertScreenPositionToPixelPosition(screenPosition);
        // The location marker gets the unclamped centre, before the clamping below.
        UIManager.inst.publicHUD.CityLocationMarker.SetPosition(target);

        float tolerance = GetUpateTolerance();
        // Refreshes only when the centre has moved more than half a tile height since the last
        // refresh. Example: with PixelsPerTile.y = 50 the tolerance is 25, so a 20-pixel pan does
        // not refresh and a 30-pixel pan does.
        if ((Vector3.Distance(target, m_LastTarget) > tolerance) || ForceUpdate)
        {
            ForceUpdate = false;

            // Clamps the centre into the map's quadrant, x >= 0 and y <= 0, matching the camera
            // boundary; for example (-30, 12) becomes (0, 0).
            target.x = Mathf.Max(0, target.x);
            target.y = Mathf.Min(0, target.y);

            var target1 = PVPMapData.ConvertPixelPositionToWorldCoordinate(target);
            PVPMapData.Instance.UpdateCenter(target1);

            Viewport = GetClipViewport();

            PVPMapData.Instance.UpdateViewport(Viewport);
            // The same world coordinate also yields the kingdom coordinate shown on the HUD.
            m_CurrentKXY = PVPMapData.ConvertWorldCoordinateToKXY(target1);

            UIManager.inst.publicHUD.UpdateKingdomCoordinate(m_CurrentKXY);
            m_LastTarget = target;
        }

        // Culling runs every frame that passes the checks above, whether or not the centre or
        // viewport changed.
        PVPMapData.Instance.CullAndShow();
    }

    /// <summary>
    /// Half of one tile's pixel height; see the movement check in Update.
    /// </summary>
    private static float GetUpateTolerance()
    {
        return 0.5f * PVPMapData.PixelsPerTile.y;
    }

    /// <summary>
    /// Camera world rect, then map pixels with a negative height (ConvertCameraViewport2MapArea),
    /// then two extra tiles on every side (ExpandViewport).
    /// </summary>
    public Rect GetClipViewport()
    {
        Rect viewport = m_TileCamera.GetViewport();
        viewport = ConvertCameraViewport2MapArea(viewport);
        viewport = ExpandViewport(viewport);
        return viewport;
    }

    /// <summary>
    /// Grows the rect by two tiles on each side. Because the input has y at the top and a negative
    /// height, y is raised and the height made more negative. Example: PixelsPerTile (100, 50)
    /// turns x 0, y 3, width 5, height -5 into x -200, y 103, width 405, height -205, so the bottom
    /// moves from -2 to -102.
    /// </summary>
    static private Rect ExpandViewport(Rect viewport)
    {
        float x = viewport.x;
        float y = viewport.y;
        float width = viewport.width;
        float height = viewport.height;

        x -= 2 * PVPMapData.PixelsPerTile.x;
        y += 2 * PVPMapData.PixelsPerTile.y;
        width += 4 * PVPMapData.PixelsPerTile.x;
        height -= 4 * PVPMapData.PixelsPerTile.y;

        viewport.x = x;
        viewport.y = y;
        viewport.width = width;
        viewport.height = height;

        return viewport;
    }

    /// <summary>
    /// Does nothing before InitCamera. Otherwise it hides the selection and closes the touch circle
    /// before moving, then retargets the camera; the move is smooth unless the caller passes false,
    /// as the pending-request path in Update does.
    /// </summary>
    public void GotoLocation(Coordinate location, bool smoothTranslation = true)
    {
        if (m_TileCamera != null)
        {
            HideHighlight(); 
            UIManager.inst.CloseKingdomTouchCircle();
            m_TileCamera.SetTargetLookLocation(location, smoothTranslation);
        }
    }

    private Coordinate ConvertScreenPointToKXY(Vector2 screenPosition)
    {
        Vector3 wpos = ConvertScreenPositionToWorldPosition(screenPosition);
        var kxy = PVPMapData.ConvertWorldPositionToTileKXY(wpos);
        return kxy;
    }

    /// <summary>
    /// Intersects the screen ray with the z = 0 plane; when the ray misses the plane the result is
    /// Vector3.zero, the same value as a real hit at the origin.
    /// </summary>
    private Vector3 ConvertScreenPositionToWorldPosition(Vector2 point)
    {
        Camera cam = m_TileCamera.GetComponent<Camera>();
        Ray ray = cam.ScreenPointToRay(point);

        float distance = 0;
        if (m_XYPlane.Raycast(ray, out distance))
        {
            return ray.GetPoint(distance);
        }
        else
        {
            return Vector3.zero;
        }    
    }

    /// <summary>
    /// Same plane intersection as above, but from a normalized viewport point (0 to 1 on each axis)
    /// of the tile camera.
    /// </summary>
    private Vector3 ConvertViewportPositionToWorldPosition(Vector3 vp)
    {
        Camera cam = m_TileCamera.GetComponent<Camera>();
        Ray ray = cam.ViewportPointToRay(vp);
        float distance = 0;
        if (m_XYPlane.Raycast(ray, out distance)) 
        {
            return ray.GetPoint(distance);
        }
        else 
        {
            return Vector3.zero;
        }
    }

    /// <summary>
    /// Divides the world hit point by tileMapScale to return to unscaled pixel units, matching the
    /// scale InitData gave the map.
    /// </summary>
    private Vector3 ConvertScreenPositionToPixelPosition(Vector2 screenPosition)
    {
        float inverseScale = 1f / GameEngine.Instance.tileMapScale;
        Vector3 position = ConvertScreenPositionToWorldPosition(screenPosition);
        return inverseScale * position;
    }

    /// <summary>
    /// The highlight is created once under the map and reused. For a multi-tile footprint tapped
    /// off its centre tile, it is moved down by half of (tileWidth - 1) tile heights and stretched
    /// to the footprint. Example: width 2 with PixelsPerTile.y 50 shifts it 25 down. Otherwise it
    /// sits on the tile, scaled by whatever size GetMultiTileSize reported.
    /// </summary>
    private void ShowHighlight(TileData tile)
    {
        if (m_Highlight == null)
        {
            m_Highlight = Instantiate(PVPSystem.inst.TileHight) as GameObject;
            m_Highlight.transform.parent = this.gameObject.transform;
            m_Highlight.transform.rotation = Quaternion.identity;
            m_Highlight.transform.localScale = Vector3.one;
        }

        int tileLongth = 1;
        int tileWidth = 1;
        if (tile.GetMultiTileSize(out tileLongth, out tileWidth) && !tile.IsCenter)
        {
            m_Highlight.transform.localPosition = new Vector3(tile.Position.x, tile.Position.y - (tileWidth - 1) * PVPMapData.PixelsPerTile.y * 0.5f, tile.Position.z);
            m_Highlight.transform.localScale = new Vector3(tileLongth, tileWidth, 1);
        }
        else
        {
            m_Highlight.transform.localPosition = tile.Position;
            m_Highlight.transform.localScale = new Vector3(tileLongth, tileWidth, 1);
        }

        m_Highlight.SetActive(true);
    }

    /// <summary>
    /// Does nothing if the highlight has never been created.
    /// </summary>
    public void HideHighlight()
    {
        if(m_Highlight)
        {
            m_Highlight.SetActive(false);
        }
    }

    /// <summary>
    /// Drags matter only in Teleport mode: Started begins, Updated moves, and any other phase, such
    /// as an end or cancel, stops the highlight drag.
    /// </summary>
    private void OnDrag(DragGesture gesture)
    {
        switch (m_PVPMapMode)
        {
            case PVPMapMode.Teleport:
                if (gesture.Phase == ContinuousGesturePhase.Started)
                {
                    m_TeleportHighlight.StartDragging(gesture);
                }
                else if (gesture.Phase == ContinuousGesturePhase.Updated)
                {
                    m_TeleportHighlight.UpdateDragging(gesture);
                }
                else
                {
                    m_TeleportHighlight.StopDragging();
                }

                break;

            case PVPMapMode.Normal:
                break;
        }
    }

    public void OnTap(TapGesture inGesture)
    {
        switch (m_PVPMapMode)
        {
            case PVPMapMode.Normal:
                TapInNormalMode(inGesture);
                break;

            case PVPMapMode.Teleport:
                TapInTeleportMode(inGesture);
                break;
        }
    }

    /// <summary>
    /// Taps on the teleport highlight are left to it; a tap anywhere outside leaves Teleport mode.
    /// </summary>
    private void TapInTeleportMode(TapGesture inGesture)
    {
        WorldCoordinate worldCoordinate = PVPMapData.ConvertWorldPositionToWorldCoordinate(m_TileCamera.GetWorldHitPoint(inGesture.Position));
        bool teleportZOne = m_TeleportHighlight.IsCollide(worldCoordinate);

        if (!teleportZOne)
        {
            EnterNormalMode();
        }
    }

    /// <summary>
    /// Requires the tile camera and its Camera component. The raycast mask combines the actor layer
    /// and the PVP UI layer; shift binds tighter than |, so both bits are set. If anything on those
    /// layers is hit, the tile under the tap is never used.
    /// </summary>
    private void TapInNormalMode(TapGesture inGesture)
    {
        if (m_TileCamera == null || m_TileCamera.GetComponent<Camera>() == null)
        {
            return;
        }

        Ray ray = m_TileCamera.GetComponent<Camera>().ScreenPointToRay(inGesture.Position);
        RaycastHit hitInfo;
        if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity, 1 << GameEngine.Instance.ActorLayer | 1 << GameEngine.Instance.PVPUILayer))
        {
            UIEventTrigger tgr = hitInfo.collider.gameObject.GetComponent<UIEventTrigger>();
            // The trigger fires only when no other trigger is mid-execution. current is set during
            // the call so handlers can read it, and cleared afterwards.
            if (null != tgr && null != tgr.onClick && UIEventTrigger.current == null)
            {
                UIEventTrigger.current = tgr;
                EventDelegate.Execute(tgr.onClick);
                UIEventTrigger.current = null;
            }

			PVEMonsterTile monster = hitInfo.collider.gameObject.GetComponentInParent<PVEMonsterTile>();
			if (monster != null) 
			{
				// A hit under a monster tile opens the circle at the monster's tile, taking its
				// local position as a pixel position.
				Coordinate kxy = PVPMapData.ConvertPixelPositionToTileKXY(monster.transform.localPosition);
				ShowCircleAt(kxy);
			}

            return;
        }
        else
        {
            // Nothing on the actor or UI layers was hit, so the tap goes to the map tile under the
            // finger.
            ShowCircleAt(inGesture.Position);
        }
    }

    /// <summary>
    /// Converts a screen point to a tile coordinate through the z = 0 plane; the z component of the
    /// argument is dropped.
    /// </summary>
    public void ShowCircleAt(Vector3 screenPosition)
    {
        Coordinate kxy = ConvertScreenPointToKXY(screenPosition);
        ShowCircleAt(kxy);
    }

    /// <summary>
    /// Reads the player's title from their alliance member entry; with no alliance or no entry the
    /// rank stays 0. Only titles 6 and 3 return true.
    /// </summary>
    private static bool CanYouInviteTeleport()
    {
        int allianceRank = 0;
        AllianceData allianceData = PlayerData.inst.allianceData;
        if (null != allianceData)
        {
            AllianceMemberData memberData = allianceData.members.Get(PlayerData.inst.uid);
            if (null != memberData)
            {
                allianceRank = memberData.title;
            }
        }
        return allianceRank == 6 || allianceRank == 3;
    }

    /// <summary>
    /// Does nothing for a missing or teleporting tile. If the touch circle is already open, this
    /// tap only closes it and clears the highlight, so a second tap dismisses the circle rather
    /// than moving it. Invalid tiles are also ignored. Otherwise the tile becomes m_SelectedTile,
    /// and buttons chosen by tile type and ownership are added to the shared circle parameters.
    /// Every key looked up in CircleBtnPair must exist, since the dictionary indexer throws on a
    /// missing key.
    /// </summary>
    public void ShowCircleAt(Coordinate location)
    {
        var tile = PVPMapData.Instance.GetReferenceAt(location);
        if (tile != null && !tile.Teleporting)
        {
            if (KingdomTouchCircle.Instance.gameObject.activeInHierarchy)
            {
                HideHighlight();
                UIManager.inst.CloseKingdomTouchCircle();
                return;
            }

            if (!tile.IsValid())
            {
                return;
            }

            m_SelectedTile = tile;
            ShowHighlight(tile);

            if (null == m_CircleNode)
            {
                m_CircleNode = new GameObject("KingdomCircleMenu");
                m_CircleNode.transform.parent = gameObject.transform;
            }

            // The circle anchor follows the highlight's position, so ShowHighlight must run first.
            m_CircleNode.transform.localPosition = m_Highlight.transform.localPosition;
            m_CircleNode.transform.localScale = Vector3.one;

            KingdomCirclePara para = KingdomTouchCircle.Instance.Para;
            para.mode = CircleMode.Tile;
            para.tData = tile;
            Dictionary<string, CityCircleBtnPara> paraTable = KingdomCircleBtnCollection.Instance.CircleBtnPair;

            // Plays a click sound only for the four resource types; the other types choose their
            // sound in the switch below, and some play none.
            PlaySound(tile.TileType);

            switch (tile.TileType)
            {
                // Only the alliance creator gets the extra place button, which opens the alliance
                // city dialog at this tile; teleport and occupy are always offered, with invite
                // teleport between them when CanYouInviteTeleport allows it.
                case TileType.Terrain:
                    AudioManager.Instance.StopAndPlaySound("sfx_kingdom_map_click_space");
                    AllianceData data = DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);
                    if ((data != null) && (data.creatorId == PlayerData.inst.uid))
                    {
                        CityCircleBtnPara mPara = new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_alliance_fort", "id_uppercase_place",
                            new EventDelegate(() =>
                            {
                                AllianceCityDlg.Parameter parameter = new AllianceCityDlg.Parameter();
                                parameter.targetLocation = tile.Location;
                                UIManager.inst.OpenDlg("Alliance/AllianceCityDlg",
                                    (UIControler.UIParameter)parameter, true, true, true);
                            }), true);
                        para.tList.Add(mPara);
                    }

                    para.tList.Add(paraTable["teleport"]);
                    if (CanYouInviteTeleport())
                    {
                        para.tList.Add(paraTable["inviteTeleport"]);
                    }
                    para.tList.Add(paraTable["occupyTile"]);
                    break;
                case TileType.Mountain:
                    AudioManager.Instance.StopAndPlaySound("sfx_kingdom_map_click_rock");
                    para.tList.Add(paraTable["teleport2Mountain"]);
                    para.tList.Add(paraTable["occupyMountain"]);
                    break;
                case TileType.Water:
                    AudioManager.Instance.StopAndPlaySound("sfx_kingdom_map_click_water");
                    para.tList.Add(paraTable["teleport2Water"]);
                    para.tList.Add(paraTable["occupyWater"]);
                    break;
                case TileType.WonderTree:
                    para.tList.Add(paraTable["teleport"]);
                    if (CanYouInviteTeleport())
                    {
                        para.tList.Add(paraTable["inviteTeleport"]);
                    }
                    para.tList.Add(paraTable["occupyWonder"]);
                    break;
                case TileType.City:
                    AudioManager.Instance.StopAndPlaySound("sfx_kingdom_map_click_city");
                    // Own city: profile, boost and enter. An allied city, which needs a nonzero
                    // alliance id matching the player's, gets profile, reinforce and trade. Any
                    // other city gets profile, scout, optional rally and attack.
                    if ((tile.OwnerID == PlayerData.inst.uid))
                    {
                        para.tList.Add(paraTable["ownerProfile"]);
                        para.tList.Add(paraTable["ownerBoost"]);
                        para.tList.Add(paraTable["enter_city"]);
                    }
                    else if ((tile.AllianceID > 0) && (tile.AllianceID == PlayerData.inst.allianceId))
                    {
                        CityCircleBtnPara gPara = new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_profile", "kingdom_city_player_profile",
                            new EventDelegate(() =>
                            {
                                UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileDlgDetail", new PlayerProfileDlgDetail.Parameter()
                                {
                                    uid = tile.OwnerID
                                }, true, true, true);

                            }), true);

                        para.tList.Add(gPara);
                        para.tList.Add(paraTable["allyReinforce"]);
                        para.tList.Add(paraTable["allyTradeKingdom"]);
                    }
                    else
                    {
                        CityCircleBtnPara gPara = new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_profile", "kingdom_city_player_profile",
                            new EventDelegate(() =>
                            {
                                UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileDlgDetail", new PlayerProfileDlgDetail.Parameter()
                                {
                                    uid = tile.OwnerID
                                }, true, true, true);
                            }), true);

                        para.tList.Add(gPara);
                        para.tList.Add(paraTable["enemyScout"]);

						int strongholdLevel = 0;
						DB.CityData data1 = DBManager.inst.DB_City.Get(tile.CityID);
						if (data1 != null)
						{
							strongholdLevel = data1.buildings.level_stronghold;
						}

						// Rally is hidden only when the target has no alliance and its stronghold
						// is below the configured minimum; an unloaded city counts as level 0.
						// Example: with a minimum of 6, an alliance-less level 5 city shows no
						// rally, while a level 6 one, or any city in an alliance, shows it.
						int min_level = (int)ConfigManager.inst.DB_GameConfig.GetData("no_alliance_be_rally_target_min_level").Value;
						bool condition1 = (tile.AllianceID == 0 && min_level > strongholdLevel);

						if (!condition1)
						{
							para.tList.Add(paraTable["enemyRally"]);
						}

						para.tList.Add(paraTable["enemyAttack"]);
                    }
                    break;
                case TileType.Camp:
                    // Camps follow the same three-way split as cities: owner, same nonzero
                    // alliance, or anyone else.
                    if ((tile.OwnerID == PlayerData.inst.uid))
                    {
                        para.tList.Add(paraTable["encampInfo"]);
                        para.tList.Add(paraTable["encampRecall"]);
                    }
                    else if (tile.AllianceID > 0 && tile.AllianceID == PlayerData.inst.allianceId)
                    {
                        para.tList.Add(paraTable["allyEncampInfo"]);
                    }
                    else
                    {
                        CityCircleBtnPara gPara = new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_profile", "kingdom_city_player_profile",
                           new EventDelegate(() =>
                           {
                               UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileDlgDetail", new PlayerProfileDlgDetail.Parameter()
                               {
                                   uid = tile.OwnerID
                               }, true, true, true);

                           }),
                           true);

                        para.tList.Add(gPara);
                        para.tList.Add(paraTable["enemyEncampScout"]);
                        para.tList.Add(paraTable["enemyEncampAttack"]);
                    }

                    break;
                case TileType.Encounter:
                    // Encounters add no circle buttons; when ResourceId > 0 they play a sound
                    // matched to the encounter's type, if the type is listed, and open the monster
                    // detail dialog directly.
                    if (tile.ResourceId > 0)
                    {
                        var encounterData = ConfigManager.inst.DB_WorldEncount.GetData(tile.ResourceId);

                        if(encounterData != null)
                        {
                            switch(encounterData.type)
                            {
                                case "cyclops":
                                    AudioManager.Instance.PlaySound("sfx_monster_click_cyclops"); 
                                    break;
                                case "dragon":
                                    AudioManager.Instance.PlaySound("sfx_monster_click_dragon");
                                    break;
                                case "goblin":
                                    AudioManager.Instance.PlaySound("sfx_monster_click_goblin");
                                    break;
                                case "lizard":
                                    AudioManager.Instance.PlaySound("sfx_monster_click_lizard");
                                    break;
                                case "dog":
                                    AudioManager.Instance.PlaySound("sfx_monster_click_dog");
                                    break;
                                case "wolf":
                                    AudioManager.Instance.PlaySound("sfx_monster_click_wolf");
                                    break;
                            }
                        }

                        UIManager.inst.OpenDlg("PVEMonsterDetailDialog", new PVEMonsterDetailDialog.Parameter()
                        {
                            coordinate = tile.Location,
                        }, true, true, true);
                    }
                    break;
                case TileType.Resource1:
                case TileType.Resource2:
                case TileType.Resource3:
                case TileType.Resource4:
                    // The player's stronghold level is compared with a per-resource unlock level
                    // from game config; below it, only a toast naming the required level is shown
                    // and no buttons are added.
                    int level = CityManager.inst.mStronghold.mLevel;
                    int requireLevel = 0;
                    if (tile.TileType == TileType.Resource1)
                    {
                        requireLevel = (int)ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_food").Value;
                    }
                    else if (tile.TileType == TileType.Resource2)
                    {
                        requireLevel = (int)ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_wood").Value;
                    }
                    else if (tile.TileType == TileType.Resource3)
                    {
                        requireLevel = (int)ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_ore").Value;
                    }
                    else if (tile.TileType == TileType.Resource4)
                    {
                        requireLevel = (int)ConfigManager.inst.DB_GameConfig.GetData("stronghold_level_unlock_silver").Value;
                    }

                    if (level < requireLevel)
                    {
                        Dictionary<string, string> para1 = new Dictionary<string, string>();
                        para1["1"] = requireLevel.ToString();
                        string _description = ScriptLocalization.GetWithPara("toast_resource_not_available_gather_description", para1);
                        UIManager.inst.toast.Show(_description);
                    }
                    else
                    {
                        // With the level met, the owner check runs first: own tile gets info and
                        // recall, an unowned tile (OwnerID 0) gets info and gather, an allied
                        // owner gets profile and info, and anyone else gets profile, scout, info
                        // and attack.
                        if ((tile.OwnerID == PlayerData.inst.uid))
                        {
                            para.tList.Add(paraTable["resTileInfo"]);
                            para.tList.Add(paraTable["troopcallback"]);
                        }
                        else if ((tile.OwnerID == 0))
                        {
                            para.tList.Add(paraTable["resTileInfo"]);
                            para.tList.Add(paraTable["gatherresource"]);
                        }
                        else if (tile.AllianceID > 0 && tile.AllianceID == PlayerData.inst.allianceId)
                        {
                            CityCircleBtnPara gPara = new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_profile", "kingdom_city_player_profile",
                                new EventDelegate(() =>
                                {
                                    UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileDlgDetail", new PlayerProfileDlgDetail.Parameter()
                                    {
                                        uid = tile.OwnerID
                                    }, true, true, true);

                                }), true);

                            para.tList.Add(gPara);
                            para.tList.Add(paraTable["resTileInfo"]);
                        }
                        else
                        {
                            CityCircleBtnPara gPara = new CityCircleBtnPara(AtlasType.Gui_2, "icon_kingdom_profile", "kingdom_city_player_profile",
                                new EventDelegate(() =>
                                {
                                    UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileDlgDetail", new PlayerProfileDlgDetail.Parameter()
                                    {
                                        uid = tile.OwnerID
                                    }, true, true, true);

                                }), true);
                            para.tList.Add(gPara);
                            para.tList.Add(paraTable["enemyScout"]);
                            para.tList.Add(paraTable["resTileInfo"]);
                            para.tList.Add(paraTable["enemyAttack"]);
                        }
                    }
                    break;
                case TileType.GveCamp:
                    para.tList.Add(paraTable["gveCampInfo"]);
                    para.tList.Add(paraTable["gveFallenKnight"]);
                    para.tList.Add(paraTable["gveCampAttack"]);
                    AudioManager.Instance.StopAndPlaySound("sfx_gve_camp_click");
                    break;
                case TileType.AllianceFortress:
                    // A fortress with no record at this coordinate gets no buttons. Otherwise the
                    // details button is always first, and the rest depends on whether the
                    // fortress's allianceId is the player's alliance and on OwnerAllianceID.
                    AllianceFortressData afdata = DBManager.inst.DB_AllianceFortress.GetDataByCoordinate(tile.Location);
                    if(null != afdata)
                    {
                        CityCircleBtnPara gPara = new CityCircleBtnPara(AtlasType.Gui_2, "icon_fort_view", "id_view_details",
                             new EventDelegate(() =>
                             {
                                 UIManager.inst.OpenDlg("Alliance/AllianceFortressDetailDlg", new AllianceFortressDetailDlg.Parameter()
                                 {
                                     cor = tile.Location
                                 }, true, true, true);
                             }), true);
                        para.tList.Add(gPara);

                        if (afdata.allianceId == PlayerData.inst.allianceId)
                        {
                            CityCircleBtnPara gPara1 = new CityCircleBtnPara(AtlasType.Gui_2, "icon_fort_info", "id_view_features",
                             new EventDelegate(() =>
                             {
                                 AllianceFortressViewPopup.Parameter _parameter = new AllianceFortressViewPopup.Parameter();
                                 _parameter.allianceId = tile.AllianceID;
                                 UIManager.inst.OpenPopup("Alliance/AllianceFortViewFunction", _parameter);
                             }), true);
                            para.tList.Add(gPara1);

                            // With OwnerAllianceID 0 the checks run in order, so full durability
                            // wins over any state string: guard, then build for "building" or
                            // "unComplete", repair for "repairing" or "broken", rally and attack
                            // for "demolishing", and no extra button for any other state.
                            if (afdata.OwnerAllianceID == 0)
                            {
                                if (AllianceBuildUtils.IsFullDurability(afdata))
                                {
                                    para.tList.Add(paraTable["guardfortress"]);
                                }
                                else if ("building" == afdata.State || "unComplete" == afdata.State)
                                {
                                    para.tList.Add(paraTable["buildfortress"]);
                                }
                                else if ("repairing" == afdata.State || "broken" == afdata.State)
                                {
                                    para.tList.Add(paraTable["repairfortress"]);
                                }
                                else if ("demolishing" == afdata.State)
                                {
                                    para.tList.Add(paraTable["enemyRally"]);
                                    para.tList.Add(paraTable["enemyAttack"]);
                                }
                            }
                            else if (afdata.allianceId == afdata.OwnerAllianceID)
                            {
                                if ("unComplete" == afdata.State)
                                {
                                    para.tList.Add(paraTable["buildfortress"]);
                                }
                                else if (AllianceBuildUtils.IsFullDurability(afdata))
                                {
                                    CityCircleBtnPara gPara2 = new CityCircleBtnPara(AtlasType.Gui_2, "icon_fort_guard", "id_garrison",
                                        new EventDelegate(() =>
                                        {
                                            PVPSystem.inst.ReinforceCurTile();
                                        }), true);
                                    para.tList.Add(gPara2);
                                }
                                else if (afdata.IsComplete)
                                {
                                    para.tList.Add(paraTable["repairfortress"]);
                                }
                                else
                                {
                                    para.tList.Add(paraTable["buildfortress"]);
                                }

                                if (AllianceBuildUtils.HasMyTroop(afdata))
                                {
                                    para.tList.Add(paraTable["fortresstroopcallback"]);
                                }
                            }
                            else
                            {
                                para.tList.Add(paraTable["enemyRally"]);
                                para.tList.Add(paraTable["enemyAttack"]);
                            }
                        }
                        else
                        {
                            // For a fortress whose allianceId is not the player's alliance, scout
                            // and rally appear only when none of the player's troops are in it.
                            if (!AllianceBuildUtils.HasMyTroop(afdata))
                            {
                                para.tList.Add(paraTable["enemyScout"]);
                                para.tList.Add(paraTable["enemyRally"]);
                            }

                            // The player's alliance holds it: recall if the player has troops
                            // there, else demolish. Otherwise attack if any troops hold it, else
                            // demolish.
                            if (PlayerData.inst.allianceId == afdata.OwnerAllianceID)
                            {
                                if(AllianceBuildUtils.HasMyTroop(afdata))
                                {
                                    para.tList.Add(paraTable["fortresstroopcallback"]);
                                }
                                else
                                {
                                    para.tList.Add(paraTable["demolishfortress"]);
                                }
                            }
                            else if (AllianceBuildUtils.HasTroop(afdata))
                            {
                                para.tList.Add(paraTable["enemyAttack"]);
                            }
                            else
                            {
                                para.tList.Add(paraTable["demolishfortress"]);
                            }
                        }
                    }
                    break;
                // Unlisted tile types return before the circle opens, though the selection and
                // highlight set above stay as they are.
                default:
                    return;
            }

            UIManager.inst.OpenKingdomTouchCircle(m_CircleNode.transform);
        }
    }


    /// <summary>
    /// Sends the selected tile's k, x and y with no response handler; m_SelectedTile must already
    /// be set by a circle tap.
    /// </summary>
    public void OnTakeBackFortress()
    {
        Hashtable postData = new Hashtable();
        postData["k"] = this.SelectedTile.Location.K;
        postData["x"] = this.SelectedTile.Location.X;
        postData["y"] = this.SelectedTile.Location.Y;
        MessageHub.inst.GetPortByAction("Map:takeBackAllianceFortress").SendRequest(postData, null, true);        
    }


    /// <summary>
    /// Only the four resource tile types have a sound here; all others are silent.
    /// </summary>
    void PlaySound(TileType tileType)
    {
        switch(tileType)
        {
            case TileType.Resource1:
                AudioManager.Instance.PlaySound("sfx_rural_click_farm");
                break;
            case TileType.Resource2:
                AudioManager.Instance.PlaySound("sfx_rural_click_sawmill");
                break;

            case TileType.Resource3:
                AudioManager.Instance.PlaySound("sfx_rural_click_mine");
                break;

            case TileType.Resource4:
                AudioManager.Instance.PlaySound("sfx_rural_click_house");
                break;
        }
    }

    /// <summary>
    /// Shifts the current look position by tilePosition minus offset, so for a camera that only
    /// translates, the point at tilePosition ends up where offset was. Example: look (10, 0), tile
    /// (5, 5) and offset (2, 1) give a new look at (13, 4).
    /// </summary>
    public void Goto(Vector3 tilePosition,Vector3 offset)
    {
        Vector3 pos = UIManager.inst.tileCamera.GetLookPosition() + tilePosition - offset;
        TileCamera camera = UIManager.inst.tileCamera;
        camera.SetTargetLookPosition(pos, true);
    }
    /// <summary>
    /// Ignored while an earlier focus is still waiting to be undone. It finds where the UI widget
    /// sits on the map plane, through the 2D UI camera's viewport and the tile camera's ray,
    /// records the camera position for BackToOriStats, then pans so the tile lands under the
    /// widget.
    /// </summary>
    public void FocusTile(Vector3 tilePosition, UIWidget tar, float zoom=0f)
    {
        if (m_CameraPara.isreord) 
        {
            return;
        }
        TileCamera tileCamera = UIManager.inst.tileCamera;
        Camera cam = tileCamera.GetComponent<Camera>();
        Vector3 camerapos = cam.transform.position;
        Vector3 ui2dViewPortTar = UIManager.inst.ui2DCamera.WorldToViewportPoint(tar.transform.position);
        Vector3 kmWorldTar = ConvertViewportPositionToWorldPosition(ui2dViewPortTar);
        cam.transform.position = camerapos;

        m_CameraPara.cwpos = camerapos;
        m_CameraPara.isreord = true;
        Goto(tilePosition, kmWorldTar);
    }
    /// <summary>
    /// Restores only when no dialogs are on the stack and FocusTile left a snapshot; the flag is
    /// cleared before the smooth move back, so the next FocusTile can record again.
    /// </summary>
    public void BackToOriStats()
    {
        if (UIManager.inst.dialogStackCount != 0)
        {
            return;
        }
        if (!m_CameraPara.isreord) 
        {
            return;
        }
        m_CameraPara.isreord = false;
        TileCamera tileCamera = UIManager.inst.tileCamera;
        tileCamera.SetTargetLookPosition(m_CameraPara.cwpos, true);
    }

    public void OnTrade()
    {
        // Stops when the player's owned marches already fill every march slot.
        if(DBManager.inst.DB_March.marchOwner.Count >= PlayerData.inst.playerCityData.marchSlot)
        {
            GameEngine.Instance.marchSystem.ShowMaxMarchSlotMessage();
            return;
        }

        // Trade needs a marketplace. Its highest level selects the building row: the tax comes
        // from Benefit_Value_2, and the load cap comes from passing Benefit_Value_1, truncated to
        // int, through the trade capacity calculation.
        int marketLevel = CityManager.inst.GetHighestBuildingLevelFor("marketplace");
        if (marketLevel > 0)
        {
            BuildingInfo marketInfo = ConfigManager.inst.DB_Building.GetData("marketplace", marketLevel);

            DB.CityData city = DBManager.inst.DB_City.Get(m_SelectedTile.CityID);
            var paramater = new AllianceSendResources.Parameter();
            paramater.Uid = m_SelectedTile.OwnerID;
            paramater.TaxPercent = marketInfo.Benefit_Value_2;
            paramater.MaxResourceLoad = ConfigManager.inst.DB_BenefitCalc.GetFinalData((int)marketInfo.Benefit_Value_1, "calc_trade_capacity");
            // Without the city's record loaded, the selected tile's own location stands in.
            paramater.TargetLocation = city != null ? city.cityLocation : m_SelectedTile.Location;
            UIManager.inst.OpenPopup("AllianceSendTradePopup", paramater);
        }
        else
        {
            UIManager.inst.OpenDlg("NoMarketplaceDlg", null, true, true, true);
        }
    }


    public void OnShowGveInfo()
    {
        HideHighlight();
        UIManager.inst.OpenPopup("GvE/GveInstructions", null);
    }

    /// <summary>
    /// The activity dialog opens only after the activity state request succeeds; on failure nothing
    /// is shown.
    /// </summary>
    public void OnShowFallenKnight()
    {
        HideHighlight();
        RequestManager.inst.SendRequest("activity:getIntegralActivityState",null,(bool result, object orgSrc)=>
        {
            if(!result)
            {
                return;
            }
            UIManager.inst.OpenDlg("Activity/FallenKnightEntryDlg", 
                new ActivityFallenKnightDlg.Params {internalId = ActivityManager.Intance.knightData.activityId}, 
                true, true, true);
        },true);
    }

    /// <summary>
    /// Requests the selected camp's details and opens the boss dialog only on success.
    /// m_SelectedTile is read when the response arrives, so it reflects the selection at that
    /// moment.
    /// </summary>
    public void OnGveAttack()
    {
        HideHighlight();
        Hashtable postData = new Hashtable();
        postData["k"] = this.SelectedTile.Location.K;
        postData["x"] = this.SelectedTile.Location.X;
        postData["y"] = this.SelectedTile.Location.Y;
        MessageHub.inst.GetPortByAction("Map:loadGveCampInfo").SendRequest(postData, (bool ret, object orgData) =>
        {
            if(ret)
            {
                GveCampData gveCampData = new GveCampData();
                gveCampData.Decode(orgData);
                GveBossDetailDialog.Parameter parameter = new GveBossDetailDialog.Parameter();
                parameter.tileData = m_SelectedTile;
                parameter.gveCampData = gveCampData;

                UIManager.inst.OpenDlg("GvE/GveBossDetailDialog", parameter, true, true, true);
            }
            else
            {
                var data = orgData as Hashtable;
                if (data != null && data.ContainsKey("errno"))
                {
                    int errno = 0;
                    // A missing or unparsable errno stays 0 and matches no case; only the listed
                    // code refreshes the selected tile's block.
                    int.TryParse(data["errno"].ToString(), out errno);

                    switch(errno)
                    {
                        case 1200110:                           
                            Utils.RefreshBlock(m_SelectedTile.Location);
                            break;
                    }
                }
            }
        }, true);
    }
}
