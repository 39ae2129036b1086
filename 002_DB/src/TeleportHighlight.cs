/*
 * Shows a movable four-tile footprint on the PVP map so the player can pick where to move a city
 * or place an alliance fortress, then sends the chosen spot. Setup stores the mode, places the
 * highlight on a tile and spawns a preview building under CityRoot. InitCamera must come first,
 * because positioning pans m_TileCamera. While dragging, CityRoot follows the cursor and
 * UpdateGrids snaps this transform to the Snap cell under Response. Update recolors the four tiles
 * and sets the buttons every frame. OnConfirmPressed turns the top tile m_T into a Coordinate and
 * starts the request flow for the current mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UI;

public class TeleportHighlight : MonoBehaviour
{
    public delegate void OnConfirmCallback(Coordinate target);
    public delegate void OnCancelCallback();
    public const string SHOPITEM_TELEPORT = "shopitem_targettele";
    public const string ALLIANCE_TELEPORT = "item_alliancetele";
    private const float POSITION_TOLERANCE = 0.001f;
    private const float MOVEMENT_TOLERANCE = 0.001f;
    /// <summary>
    /// Tile markers colored green or red each frame: Row1 holds the top and right tiles, and Row2
    /// holds the left and bottom ones, in that index order.
    /// </summary>
    public SpriteRenderer[] Row1;
    public SpriteRenderer[] Row2;
    /// <summary>
    /// Colliders are tested in order by UpdateGrids, and the first one that contains Response's
    /// position decides where the highlight snaps.
    /// </summary>
    public BoxCollider2D[] Snap;
    /// <summary>
    /// Hit area of the footprint: drags only start on it, and its bounds are what AdjustCamera and
    /// IsWalkCross compare with the viewport.
    /// </summary>
    public BoxCollider2D Response;
    /// <summary>
    /// Parent of the spawned preview building; it moves with the cursor during a drag and is reset
    /// to local zero when the drag ends.
    /// </summary>
    public GameObject CityRoot;
    /// <summary>
    /// Reference point for snapping: the offset from it to the matching Snap collider is added to
    /// this transform's position.
    /// </summary>
    public GameObject CityOrigin;
    public UIButton UseTeleport;
    public UIButton BuyAndUseTeleport;
    public UIButton UseAllianceTeleport;
    public UIButton PlaceFortress;
    public UILabel Price;
    public OnConfirmCallback OnConfirm;
    public OnCancelCallback OnCancel;

    /// <summary>
    /// Share of the cursor movement applied while the footprint touches the viewport margin; at
    /// 0.5, a 2-unit cursor move shifts CityRoot by 1.
    /// </summary>
    public float WALK_CROSS_FACTOR = 0.5f;
    /// <summary>
    /// Footprint tiles derived from the top tile m_T: left is (X-1, Y+1), right is (X+1, Y+1) and
    /// bottom is (X, Y+2).
    /// </summary>
    private WorldCoordinate m_T, m_L, m_R, m_B;
    private bool m_Dragging;
    private Vector3 m_LastCursorPosition;
    private Vector2 m_LastScreenPosition;

    /// <summary>
    /// Margins subtracted from the camera viewport by GetViewport; the footprint is kept inside the
    /// remaining rectangle.
    /// </summary>
    public float VIEWPORT_TOP = 1f;
    public float VIEWPORT_BOTTOM = 2.1f;
    public float VIEWPORT_LEFT = 1.5f;
    public float VIEWPORT_RIGHT = 1.5f;

    private TileCamera m_TileCamera;
    private TeleportMode m_TeleportMode;

    /// <summary>
    /// Toasts still allowed in alliance mode. Setup sets it to 3 and each finished toast lowers it,
    /// so no more than three appear per Setup, and the showing flag keeps them from stacking.
    /// </summary>
    private int m_AllianceTeleportToastCount = 0;
    private bool m_AllianceTeleportToastShowing = false;

    public void InitCamera(TileCamera tileCamera)
    {
        m_TileCamera = tileCamera;
    }

    /// <summary>
    /// The mode is stored before SetLocation and GenerateBuilding because both read it. data is
    /// cast to DB.CityData for city modes and to DB.AllianceData for fortress placement, and a null
    /// or mismatched object leaves no preview.
    /// </summary>
    public void Setup(WorldCoordinate target, TeleportMode teleportMode = TeleportMode.ADVANCE_TELEPORT, object data = null)
    {
        m_TeleportMode = teleportMode;
        if (m_TeleportMode == TeleportMode.ALLIANCE_TELEPORT)
        {
            m_AllianceTeleportToastCount = 3;
            ShowAllianceTeleportToast();
        }
        SetLocation(target);
        GenerateBuilding(data);
    }

    /// <summary>
    /// Places the highlight exactly on the tile's pixel position with identity rotation and unit
    /// scale, then refreshes the four coordinates and pans the camera so the footprint fits the
    /// viewport.
    /// </summary>
    private void SetLocation(WorldCoordinate target)
    {
        transform.localPosition = PVPMapData.ConvertWorldCoordinateToPixelPosition(target);
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;

        UpdateWorldCoords();
        
        AdjustCamera();
    }

    /// <summary>
    /// The request flow opens a confirm popup or sends at once, and OnConfirm is invoked right
    /// after it returns, without waiting for that popup.
    /// </summary>
    public void OnConfirmPressed()
    {
        Coordinate target = PVPMapData.ConvertWorldCoordinateToKXY(m_T);
        TakeAction(target);

        if (OnConfirm != null)
            OnConfirm(target);
    }

    public void OnCancelButtonPressed()
    {
        if (OnCancel != null)
            OnCancel();
    }

    /// <summary>
    /// Converts the coordinate to a world position and tests it against Response only, not against
    /// the Snap colliders.
    /// </summary>
    public bool IsCollide(WorldCoordinate location)
    {
        var v = PVPMapData.ConvertWorldCoordinateToWorldPosition(location);
        return Response.OverlapPoint(new Vector2(v.x, v.y));
    }

    /// <summary>
    /// In alliance mode dragging never starts; the attempt only shows the tip toast, so the
    /// highlight stays where Setup put it.
    /// </summary>
    public void StartDragging(DragGesture gesture)
    {
        if (m_TeleportMode == TeleportMode.ALLIANCE_TELEPORT)
        {
            ShowAllianceTeleportToast();
            return;
        }
        
        m_LastScreenPosition = gesture.Position;
        
        // The hit point is rounded to a tile coordinate before the hit test, so a drag starts when
        // the touched tile's position falls inside Response.
        m_LastCursorPosition = m_TileCamera.GetWorldHitPoint(gesture.Position);
        var location = PVPMapData.ConvertWorldPositionToWorldCoordinate(m_LastCursorPosition);
        m_Dragging = IsCollide(location);
    }

    private void ShowAllianceTeleportToast()
    {
        if (m_AllianceTeleportToastCount > 0 && !m_AllianceTeleportToastShowing)
        {
            m_AllianceTeleportToastShowing = true;
            var title = ScriptLocalization.Get("alliance_teleport_tip");
            UIManager.inst.toast.Show(title, OnAllianceTeleportToastFinished);
        }
    }

    private void OnAllianceTeleportToastFinished()
    {
        m_AllianceTeleportToastShowing = false;
        m_AllianceTeleportToastCount--;
    }

    /// <summary>
    /// Moves CityRoot by the world-space change in the cursor hit point since the last accepted
    /// move. It then clamps to the map, snaps the highlight, recomputes the tiles and pans the
    /// camera, in that order, so each step sees the previous result.
    /// </summary>
    public void UpdateDragging(DragGesture gesture)
    {
        if (m_Dragging)
        {
            var position = m_TileCamera.GetWorldHitPoint(gesture.Position);
            // Screen moves of POSITION_TOLERANCE or less are ignored and do not update the stored
            // positions, so the next larger move is measured from the last accepted point.
            if (Vector2.Distance(m_LastScreenPosition, gesture.Position) > POSITION_TOLERANCE)
            {
                m_LastScreenPosition = gesture.Position;
                var delta = position - m_LastCursorPosition;
                m_LastCursorPosition = position;
                float factor = IsWalkCross ? WALK_CROSS_FACTOR: 1;
                var newPosition = CityRoot.transform.position + factor * delta;
                CityRoot.transform.position = newPosition;

                ClampPosition();
                UpdateGrids();
                UpdateWorldCoords();
                AdjustCamera();
            }
        }
    }

    /// <summary>
    /// Pans the camera by how far the footprint bounds stick out of the margin-reduced viewport.
    /// For example, a port from 1.5 to 8.5 on x with bounds starting at 1.0 gives shift.x = -0.5.
    /// When bounds stick out on both sides of an axis, the max side wins because it is checked
    /// second.
    /// </summary>
    private void AdjustCamera()
    {
        var port = GetViewport();
        var range = CalculateRange();
        var shift = Vector3.zero;
        var portXMin = port.min.x;
        var portXMax = port.max.x;
        var portYMin = port.min.y;
        var portYMax = port.max.y;
        if (range.min.x < portXMin)
        {
            shift.x = range.min.x - portXMin;
        }
        if (range.max.x > portXMax)
        {
            shift.x = range.max.x -portXMax;
        }
        if (range.min.y < portYMin)
        {
            shift.y = range.min.y -portYMin;
        }
        if (range.max.y > portYMax)
        {
            shift.y = range.max.y -portYMax;
        }
        m_TileCamera.Translate(shift);
    }

    /// <summary>
    /// True when any edge of the footprint bounds lies within POSITION_TOLERANCE of the viewport
    /// margin or beyond it, which slows dragging to WALK_CROSS_FACTOR.
    /// </summary>
    private bool IsWalkCross
    {
        get
        {
            var port = GetViewport();
            var range = CalculateRange();
            var portXMin = port.min.x;
            var portXMax = port.max.x;
            var portYMin = port.min.y;
            var portYMax = port.max.y;
            return (range.min.x < portXMin + POSITION_TOLERANCE)
                || (range.max.x > portXMax - POSITION_TOLERANCE)
                || (range.min.y < portYMin + POSITION_TOLERANCE)
                || (range.max.y > portYMax - POSITION_TOLERANCE);
        }
    }

    /// <summary>
    /// Without a camera this returns an empty rectangle at the origin.
    /// </summary>
    private Rect GetViewport()
    {
        Rect port = new Rect();
        if (m_TileCamera != null)
        {
            Rect viewport = m_TileCamera.GetViewport();
            float xMin = viewport.min.x + VIEWPORT_LEFT;
            float xMax = viewport.max.x - VIEWPORT_RIGHT;
            float yMin = viewport.min.y + VIEWPORT_BOTTOM;
            float yMax = viewport.max.y - VIEWPORT_TOP;
            port.min = new Vector2(xMin, yMin);
            port.max = new Vector2(xMax, yMax);    
        }

        return port;
    }

    /// <summary>
    /// Puts CityRoot back on the highlight and re-runs SetLocation from the highlight's current
    /// tile, which aligns it exactly to that tile's pixel position and pans the camera once more.
    /// </summary>
    public void StopDragging()
    {
        if (m_Dragging)
        {
            CityRoot.transform.localPosition = Vector3.zero;
            WorldCoordinate location = PVPMapData.ConvertWorldPositionToWorldCoordinate(transform.position);
            SetLocation(location);
        }
        m_Dragging = false;
    }

    /// <summary>
    /// Snapping and tile colors are refreshed every frame, not only during a drag, so button states
    /// follow item counts and map data as they change.
    /// </summary>
    void Update()
    {   
        UpdateGrids();

        UpdateWorldCoords();
    }

    /// <summary>
    /// A tile is valid only when map data exists for it and neither X nor Y is 0. Terrain and None
    /// tiles pass, and WonderTree tiles pass unless ignoreWonderArea is set.
    /// </summary>
    private static bool CanTeleport(Coordinate location, bool ignoreWonderArea = false)
    {
        var r = PVPMapData.Instance.GetReferenceAt(location);
        if (r != null && location.X != 0 && location.Y != 0)
        {
            return r.TileType == TileType.Terrain || (!ignoreWonderArea && r.TileType == TileType.WonderTree) || r.TileType == TileType.None;   
        }

        return false;
    }

    /// <summary>
    /// Finds the first Snap collider containing Response's world position and moves this transform
    /// by that collider's offset from CityOrigin. CityRoot's world position is read first and
    /// written back afterward, so it keeps the dragged position while the highlight jumps to the
    /// snapped cell. With no match, both are placed at CityRoot's position.
    /// </summary>
    private void UpdateGrids()
    {
        var position = CityRoot.transform.position;
        var location = Response.transform.position;
        BoxCollider2D collider = null;
        bool found = false;
        for (int i = 0; i < Snap.Length; i++)
        {
            collider = Snap[i];
            if (collider.OverlapPoint(new Vector2(location.x, location.y)))
            {
                found = true;
                break;
            }   
        }
        if (found)
        {
            var delta = collider.transform.position - CityOrigin.transform.position;
            var p = transform.position + delta; 
            transform.position = p;
            CityRoot.transform.position = position;
        }
        else
        {
            transform.position = position;
            CityRoot.transform.position = position;
        }
    }

    /// <summary>
    /// m_T comes from this transform's local position read as pixels, so it reflects the latest
    /// snap.
    /// </summary>
    private void UpdateWorldCoords()
    {
        m_T = PVPMapData.ConvertPixelPositionToWorldCoordinate((Vector2)transform.localPosition);
        m_L = new WorldCoordinate(m_T.X - 1, m_T.Y + 1);
        m_R = new WorldCoordinate(m_T.X + 1, m_T.Y + 1);
        m_B = new WorldCoordinate(m_T.X, m_T.Y + 2);

        var c0 = PVPMapData.ConvertWorldCoordinateToKXY(m_T);
        var c1 = PVPMapData.ConvertWorldCoordinateToKXY(m_L);
        var c2 = PVPMapData.ConvertWorldCoordinateToKXY(m_R);
        var c3 = PVPMapData.ConvertWorldCoordinateToKXY(m_B);

        // Tile colors skip WonderTree only when placing a fortress; the other modes show such
        // tiles green.
        bool ignoreWonderArea = m_TeleportMode == TeleportMode.PLACE_FORTRESS;
        
        Row1[0].material.SetColor("_Color", CanTeleport(c0, ignoreWonderArea) ? Color.green : Color.red);
        Row1[1].material.SetColor("_Color", CanTeleport(c2, ignoreWonderArea) ? Color.green : Color.red);
        Row2[0].material.SetColor("_Color", CanTeleport(c1, ignoreWonderArea) ? Color.green : Color.red);
        Row2[1].material.SetColor("_Color", CanTeleport(c3, ignoreWonderArea) ? Color.green : Color.red);

        // Each mode shows just its own button, and a button is enabled only when all four tiles
        // pass CanTeleport. Modes not listed here leave the buttons untouched.
        if (m_TeleportMode == TeleportMode.ADVANCE_TELEPORT)
        {
            UseAllianceTeleport.gameObject.SetActive(false);
            
            UseTeleport.gameObject.SetActive(HasAdvanceTeleport());
            BuyAndUseTeleport.gameObject.SetActive(!HasAdvanceTeleport());
            
            PlaceFortress.gameObject.SetActive(false);

            bool enableButtons = CanTeleport(c0) && CanTeleport(c1) && CanTeleport(c2) && CanTeleport(c3);
            UseTeleport.isEnabled = enableButtons;
            BuyAndUseTeleport.isEnabled = enableButtons;
            // The price label turns red when buying is not possible, but the buy button's enabled
            // state depends on the tiles alone.
            Price.color = CanBuy() ? Color.white : Color.red;
            Price.text = ItemBag.Instance.GetShopItemPrice(SHOPITEM_TELEPORT).ToString();
        }
        else if (m_TeleportMode == TeleportMode.ALLIANCE_TELEPORT)
        {
            UseAllianceTeleport.gameObject.SetActive(true);
            
            UseTeleport.gameObject.SetActive(false);
            
            BuyAndUseTeleport.gameObject.SetActive(false);
            
            PlaceFortress.gameObject.SetActive(false);
            
            bool enableButton = CanTeleport(c0) && CanTeleport(c1) && CanTeleport(c2) && CanTeleport(c3);
            // Alliance teleport also needs at least one alliance teleport item in the bag.
            UseAllianceTeleport.isEnabled = enableButton && HasAllianceTeleport();
        }
        else if (m_TeleportMode == TeleportMode.PLACE_FORTRESS)
        {
            UseAllianceTeleport.gameObject.SetActive(false);
            
            UseTeleport.gameObject.SetActive(false);

            BuyAndUseTeleport.gameObject.SetActive(false);

            PlaceFortress.gameObject.SetActive(true);
            
            // Fortress placement rejects WonderTree tiles, matching the colors drawn above.
            var enableButton = CanTeleport(c0, true) && CanTeleport(c1, true) && CanTeleport(c2, true) && CanTeleport(c3, true);
            PlaceFortress.isEnabled = enableButton;
        }
    }

    public static bool HasAdvanceTeleport()
    {
        var count = ItemBag.Instance.GetItemCountByShopID(SHOPITEM_TELEPORT);
        return count > 0;
    }

    public static bool HasAllianceTeleport()
    {       
        var count = ItemBag.Instance.GetItemCount(ALLIANCE_TELEPORT);
        return count > 0;
    }

    private bool CanBuy()
    {
        return ItemBag.Instance.CheckCanBuyShopItem(SHOPITEM_TELEPORT);
    }

    private Rect CalculateRange()
    {
        var rect = new Rect()
        {
            min = Response.bounds.min,
            max = Response.bounds.max
        };

        return rect;
    }

    /// <summary>
    /// Allowed area for CityRoot in world units: x runs from 0 to scale × WorldSize.x ×
    /// PixelsPerKingdom.x, and y runs from the negative of the matching product up to 0, so the map
    /// extends downward. Scale falls back to 0.01 when GameEngine has no instance; for example,
    /// 0.01 × 4 × 1000 gives xMax 40.
    /// </summary>
    private Rect GetConstraint()
    {
        float gameScale = 0.01f;
        if (GameEngine.Instance)
        {
            gameScale = GameEngine.Instance.tileMapScale;
        }
        var rect = new Rect()
        {
            xMin = 0f,
            xMax = gameScale * PVPMapData.WorldSize.x * PVPMapData.PixelsPerKingdom.x,
            yMin = -gameScale * PVPMapData.WorldSize.y * PVPMapData.PixelsPerKingdom.y,
            yMax = 0
        };

        return rect;
    }

    /// <summary>
    /// Only x and y are clamped; z stays as it was.
    /// </summary>
    private void ClampPosition()
    {
        var rect = GetConstraint();
        var position = CityRoot.transform.position;
        position.x = Mathf.Clamp(position.x, rect.min.x, rect.max.x);
        position.y = Mathf.Clamp(position.y, rect.min.y, rect.max.y);
        CityRoot.transform.position = position;
    }
        
    /// <summary>
    /// In advance mode, a held item leads to a confirm popup; without one, the gold-spend popup
    /// buys and uses the item in one request.
    /// </summary>
    private void TakeAction(Coordinate targetLocation)
    {
        if (m_TeleportMode == TeleportMode.ADVANCE_TELEPORT)
        {
            if (HasAdvanceTeleport())
            {
                AdvanceTeleport(targetLocation);
            }
            else
            {
                BuyAndAdvanceTeleport(targetLocation);
            }
        }
        else if (m_TeleportMode == TeleportMode.ALLIANCE_TELEPORT)
        {
            AllianceTeleport(targetLocation);
        }
        else if (m_TeleportMode == TeleportMode.PLACE_FORTRESS)
        {
            PlaceFortressAt(targetLocation);
        }
    }

    /// <summary>
    /// Sends at once with no confirm popup, using the item by name with the kingdom id and the map
    /// x and y of the top tile.
    /// </summary>
    private void AllianceTeleport(Coordinate targetLocation)
    {
        Hashtable postData = new Hashtable();
        postData["kingdom_id"] = targetLocation.K;
        postData["map_x"] = targetLocation.X;
        postData["map_y"] = targetLocation.Y;
        ItemBag.Instance.UseItem(ALLIANCE_TELEPORT, postData, OnTeleportCallback);
    }

    private void AdvanceTeleport(Coordinate targetLocation)
    {
        var mbp = new MessageBoxWith1Button.Parameter();
        mbp.Title = ScriptLocalization.Get("id_uppercase_teleport");
        mbp.Content = ScriptLocalization.Get("teleport_adv_confirm");
        mbp.Okay = ScriptLocalization.Get("id_uppercase_confirm");
        mbp.OkayCallback = () =>
        {
            Hashtable postData = new Hashtable();
            postData["kingdom_id"] = targetLocation.K;
            postData["map_x"] = targetLocation.X;
            postData["map_y"] = targetLocation.Y;
            ItemBag.Instance.UseItemByShopItemID(SHOPITEM_TELEPORT, postData, OnTeleportCallback);
        };
        UIManager.inst.OpenPopup("MessageBoxWith1Button", mbp);
    }

    /// <summary>
    /// The fortress request uses the keys k, x and y and goes through the message port rather than
    /// the item bag, but it shares the same response handler.
    /// </summary>
    private void PlaceFortressAt(Coordinate targetLocation)
    {
        var mbp = new MessageBoxWith1Button.Parameter();
        mbp.Title = ScriptLocalization.Get("id_uppercase_confirm");
        mbp.Content = ScriptLocalization.Get("alliance_buildings_fort_confirm_placement_description");
        mbp.Okay = ScriptLocalization.Get("id_uppercase_confirm");
        mbp.OkayCallback = () =>
        {
            Hashtable postData = new Hashtable();
            postData["k"] = targetLocation.K;
            postData["x"] = targetLocation.X;
            postData["y"] = targetLocation.Y;
            MessageHub.inst.GetPortByAction("Map:placeAllianceFortress").SendRequest(postData, OnTeleportCallback);
        };
        UIManager.inst.OpenPopup("MessageBoxWith1Button", mbp);
    }

    private void BuyAndAdvanceTeleport(Coordinate targetLocation)
    {
        var price = ItemBag.Instance.GetShopItemPrice(SHOPITEM_TELEPORT);
        var goldConsumePopupParameter = new GoldConsumePopup.Parameter();
        goldConsumePopupParameter.goldNum = price;
        var parameterList = new Dictionary<string, string>();
        parameterList["num"] = price.ToString();
        goldConsumePopupParameter.description = ScriptLocalization.GetWithPara("confirm_gold_spend_advanced_teleport_desc", parameterList);
        
        goldConsumePopupParameter.confirmButtonClickEvent = delegate
        {
            Hashtable postData = new Hashtable();
            postData["kingdom_id"] = targetLocation.K;
            postData["map_x"] = targetLocation.X;
            postData["map_y"] = targetLocation.Y;
            ItemBag.Instance.BuyAndUseShopItem(SHOPITEM_TELEPORT, postData, OnTeleportCallback);
        };
        UIManager.inst.OpenPopup("GoldConsumePopup", goldConsumePopupParameter);
    }

    /// <summary>
    /// Reads only the response data; the ret flag is not checked. An errno that does not parse
    /// leaves retCode at 0 and falls to default. For the one listed code, the block at m_T, as it
    /// is when the response arrives, is refreshed.
    /// </summary>
    private void OnTeleportCallback(bool ret, object orgData)
    {
        var data = orgData as Hashtable;
        if (data == null)
            return;
        
        if (data.ContainsKey("errno"))
        {
            int retCode = 0;
            int.TryParse(data["errno"].ToString(), out retCode);
            switch (retCode)
            {
                case 1400040:
                    {
                        var blockLocation = PVPMapData.ConvertWorldCoordinateToKXY(m_T);
                        Utils.RefreshBlock(blockLocation);
                    }
                    break;
                default:
                    break;
            }   
        }
    }

    /// <summary>
    /// Spawns the preview: a city prefab chosen by stronghold level for the city modes, or an
    /// alliance fortress reset with the alliance data. It is then parented to CityRoot with a reset
    /// transform and drawn above the map.
    /// </summary>
    private void GenerateBuilding(object data)
    {
        GameObject go = null;
        if (m_TeleportMode == TeleportMode.ADVANCE_TELEPORT
            || m_TeleportMode == TeleportMode.ALLIANCE_TELEPORT
            || m_TeleportMode == TeleportMode.BEGINNER_TELEPORT)
        {
            DB.CityData cityData = data as DB.CityData;
            if (cityData != null)
            {
                // The index is stronghold level minus one, clamped to the prefab list: level 1 or
                // 0 gives index 0, and a level above the list count gives the last prefab.
                int level = System.Math.Max(0, cityData.buildings.level_stronghold - 1);
                level = System.Math.Min(level, PVPMap.CityPrefabNames.Length - 1);
                go = PrefabManager.Instance.Spawn(PVPMap.CityPrefabNames[level], PVPSystem.inst.Map.Cities, Vector3.zero, Quaternion.identity);
            }
        }
        else if (m_TeleportMode == TeleportMode.PLACE_FORTRESS)
        {
            DB.AllianceData allianceData = data as DB.AllianceData;
            if (allianceData != null)
            {
                go = PrefabManager.Instance.Spawn("tiles_alliance_fortress", PVPSystem.inst.Map.Fortress, Vector3.zero, Quaternion.identity);
                var afController = go.GetComponent<AllianceFortressController>();
                afController.Reset(allianceData);
            }
        }

        if (go)
        {
            go.transform.parent = CityRoot.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
            
            List<SpriteRenderer> renderers = new List<SpriteRenderer>();
            // The true argument includes inactive children, so every sprite is moved 200 sorting
            // steps up on the HUD layer.
            go.GetComponentsInChildren(true, renderers);
            for (int i = 0, size = renderers.Count; i < size; i++)
            {
                renderers[i].sortingOrder += 200;
                renderers[i].sortingLayerName = "HUD";
            }

            int layer = LayerMask.NameToLayer("TeleportUI");
            NGUITools.SetLayer(go, layer);
        }
    }
}
