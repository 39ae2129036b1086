/// 处理小地图摄像机的缩放移动.
/// 
/// 处理过程中的坐标分为3个坐标系：GUI World KXY，因为我们要用NGUI的摄像机做移动，所以最终显示混淆，大概的统一称之为World.
/// GUI：NGUI使用的GUI二维坐标系，原点在左上角
/// World：世界三维坐标系，原点在KingdomArea的中心
/// KXY：国家K，X，Y坐标.
/// 
/// 四个坐标系之间的转换，参考世界坐标系到KXY坐标系的转换过程：
/// 1.世界坐标系的整个X|Y轴的范围是[-0.5,0.5]根据国家地图大小转换到像素坐标系的X|Y整个轴的范围[-w/2,h/2]
/// 2.转成以左下角为原点的[0,w/h]范围
/// 3.通过每个国家的像素大小分割出来K
/// 4.X,Y在每个K中对应的坐标大小[0,1024]
///
/// GUI摄像机每种分辨率都一样，以（-1024/-768）为拉伸的参考分辨率，宽是1024，高度是768，具体Position是-400，竖直方向根据屏幕调整摄像机的大小
///
/// Domain:   Mini Map
using UnityEngine;

//点击地图的回调函数.
public delegate void OnMiniCamerClicked(WorldCoordinate point);

public class MiniMapCamera : MonoBehaviour {

    /// <summary>
    /// Squared velocity below which a slide stops and the camera returns to IDLE.
    /// </summary>
    private const float SCROLLVIEW_TOLERANCE = 0.5f;

    //当缩放到多少倍时跳转到具体区域.
    private const float SCALE_THRESHOLD = 2.5f;
    //缩放速度.
    private const float SCALE_SPEED = 2.5f;

    //摄像机状态.
    private enum CameraState {
        IDLE,
        DRAGGING,
        SLIDING,
        ZOOMING,
    }

    //小地图根节点，主要用来缩放.
    public GameObject RootNode;
    //小地图背景.
    public GameObject Background;
    //小地图国家区域.
    public GameObject KingdomArea;

    //小地图背景所在的平面，用于各种摄像机坐标转换.
    public Plane MiniMapPlane = new Plane(Vector3.back, 0);

    //点击地图的回调函数.
    public OnMiniCamerClicked OnClicked;

    /// <summary>
    /// Passed to Utils.Dampen every frame while sliding.
    /// </summary>
    private float m_Damping = 0.1f;
    private float m_Strength = 5f;
    /// <summary>
    /// Converts a drag step into a slide velocity. A 0.02 world-unit step becomes 0.6.
    /// </summary>
    private float m_Smoothing = 30f;

    private Vector3 m_Velocity = Vector2.zero;

    /// <summary>
    /// IDLE until input arrives. DRAGGING while a drag updates, SLIDING after release until the
    /// velocity dies out, and ZOOMING after a valid tap until the root scale reaches
    /// SCALE_THRESHOLD.
    /// </summary>
    private CameraState m_CameraState;

    /// <summary>
    /// World point the zoom moves toward, and the tile passed to OnClicked when the zoom finishes.
    /// </summary>
    private Vector3 m_Hitpoint;
    private WorldCoordinate m_Location;

    //移动摄像机到完全，这个完全包括K的位置，不包括X|Y.
    //location：K的中心位置.
    public void MoveToKXY(Coordinate location) {
        Vector3 scale = KingdomArea.transform.lossyScale;
        Vector2 point = MiniMapController.ConvertKXYToWorldPoint(location, scale);
        MoveToWorld(point);
    }

    //移动摄像机到某个世界坐标的位置.
    public void MoveToWorld(Vector2 point) {
        // Keeps the camera's z, then pushes it back so its viewport stays inside the background
        // bounds.
        GetComponent<Camera>().transform.position = new Vector3(point.x, point.y, GetComponent<Camera>().transform.position.z);

        Vector3 offset = GetConstraintOffset();
        GetComponent<Camera>().transform.position = GetComponent<Camera>().transform.position + offset;
    }

    //从平面的地图上获取到世界坐标上的位置.
    //position：摄像机的位置.
    private Vector3 GetWorldHitPoint(Vector3 screenPosition) {
        float dist = 0f;
        Ray ray = GetComponent<Camera>().ScreenPointToRay(screenPosition);
        // Returns Vector3.zero when the ray misses the plane, so a miss reads as the map centre.
        if (MiniMapPlane.Raycast(ray, out dist)) {
            return ray.GetPoint(dist);
        }
        return Vector3.zero;
    }

    //从平面的地图上获取到世界坐标上的位置.
    //position：摄像机的位置.
    private MiniMapWonder GetMiniMapWonder(Vector2 position) {
        RaycastHit hit;
        Ray ray = GetComponent<Camera>().ScreenPointToRay((Vector3)position);
        // Only colliders on the engine's tile layer are hit. A hit with no MiniMapWonder on the
        // collider or its children returns null.
        if (Physics.Raycast(ray, out hit, float.PositiveInfinity, (1 << GameEngine.Instance.TileLayer))) {
            return hit.collider.GetComponentInChildren<MiniMapWonder>();
        }

        return null;
    }

    //当有点击的时候.
    private void OnTap(TapGesture gesture) {
        // Taps are ignored during a zoom. A tap during a slide stops the slide at once.
        if (m_CameraState == CameraState.ZOOMING)
            return;
        if (m_CameraState == CameraState.SLIDING) {
            m_Velocity = Vector2.zero;
            m_CameraState = CameraState.IDLE;
        }

        //第一步点击放大缩小当前的位置.
        var wonder = GetMiniMapWonder(gesture.Position);
        if (wonder != null) {
            m_Location.X = wonder.X;
            m_Location.Y = wonder.Y;
            m_Hitpoint = wonder.GetWorldPoint();
        }
        else {
            m_Hitpoint = GetWorldHitPoint(gesture.Position);

            Vector3 scale = KingdomArea.transform.localScale;
            float w = scale.x;
            float h = scale.y;

            // Dividing by the area's scale maps the hit into [-0.5, 0.5]. Shifting x by +0.5 and y
            // by -0.5 gives x in [0, 1] and y in [-1, 0], and the result is then scaled to kingdom
            // pixels. With scale 100, a hit at (0, 0) becomes (0.5, -0.5) before scaling.
            Vector3 world = new Vector3(m_Hitpoint.x / w + 0.5f, m_Hitpoint.y / h - 0.5f, 0);
            
            world.x *= PVPMapData.PixelsPerKingdom.x;
            world.y *= PVPMapData.PixelsPerKingdom.y;

            m_Location = PVPMapData.ConvertPixelPositionToWorldCoordinate(world);

        }

        //第二步点击显示对应的弹出内容.
        if (m_Location.X >= 0 && m_Location.X < PVPMapData.TilesPerKingdom.x && m_Location.Y >= 0 && m_Location.Y < PVPMapData.TilesPerKingdom.y) {
            Coordinate loc = new Coordinate(PVPSystem.inst.Map.CurrentKXY.K, m_Location.X, m_Location.Y);
            MiniMapSystem.Instance.GetMiniMapController().MoveLocation(loc);
            m_CameraState = CameraState.ZOOMING;
        }

    }

    //拖动事件.
    private void OnDrag(DragGesture gesture) {
        if (m_CameraState == CameraState.ZOOMING)
            return;

        // don't drag if there is mouse scroll
        // this is to prevent jump when scroll 
        if (Input.mouseScrollDelta.sqrMagnitude > 0) {
            return;
        }

        if (gesture.Phase == ContinuousGesturePhase.Started) {
            m_Velocity = Vector2.zero;
            m_CameraState = CameraState.DRAGGING;
        }
        else if (gesture.Phase == ContinuousGesturePhase.Updated) {
            // Projects the current and previous pointer positions onto the map plane and moves the
            // camera by the opposite of their difference, so the map point under the finger stays
            // under it.
            Vector2 delta = gesture.DeltaMove;
            Vector2 point = gesture.Position;
            Vector2 lastPoint = point - delta;

            Vector3 p0 = GetWorldHitPoint(point);
            Vector3 p1 = GetWorldHitPoint(lastPoint);

            Vector3 offset = p0 - p1;
            Vector3 oldPosition = GetComponent<Camera>().transform.position;
            GetComponent<Camera>().transform.position = oldPosition - offset;

            Vector3 constraintOffset = GetConstraintOffset();
            if (constraintOffset.sqrMagnitude > 0f) {
                GetComponent<Camera>().transform.position = GetComponent<Camera>().transform.position + constraintOffset;
            }

            // Measured after clamping, so pushing against an edge builds no slide speed along that
            // axis.
            m_Velocity = (GetComponent<Camera>().transform.position - oldPosition) * m_Smoothing;
        }
        else {
            // Any phase other than Started or Updated, such as the gesture ending, hands the
            // motion to Update as a slide.
            m_CameraState = CameraState.SLIDING;
        }

    }

    //地图位置的约束
    private Vector3 GetConstraintOffset() {
        // Per axis, returns the shift that puts the viewport's out-of-range edge back on the
        // bounds, checking the low edge first. A viewport xMin of -0.6 against -0.5 gives x = 0.1.
        // A viewport larger than the bounds is aligned on its low edge only.
        Rect viewport = GetViewport();
        Rect constraint = GetConstraint();

        float x = 0f;

        if (viewport.xMin < constraint.xMin) {
            x = constraint.xMin - viewport.xMin;
        }
        else if (viewport.xMax > constraint.xMax) {
            x = constraint.xMax - viewport.xMax;
        }

        float y = 0f;

        if (viewport.yMin < constraint.yMin) {
            y = constraint.yMin - viewport.yMin;
        }
        else if (viewport.yMax > constraint.yMax) {
            y = constraint.yMax - viewport.yMax;
        }

        return new Vector3(x, y, 0);
    }

    //世界坐标范围：0-国家开放长度
    private Vector3[] GetCorners() {
        Vector3 pos = GetComponent<Camera>().transform.position;
        // Depth is the camera's distance to the map plane, so the corners are where the view meets
        // the map.
        float depth = MiniMapPlane.GetDistanceToPoint(pos);
        return NGUITools.GetWorldCorners(this.GetComponent<Camera>(), depth);
    }

    //世界坐标约束：center距离[-0.5,0.5].
    private Rect GetConstraint() {
        Vector3 lossyScale = Background.transform.lossyScale;

        Rect rect = new Rect();
        // The bounds are centred on the origin and span the background's world size on each axis.
        float halfW = 0.5f * lossyScale.x;
        float halfH = 0.5f * lossyScale.y;

        rect.xMin = -halfW;
        rect.xMax = halfW;
        rect.yMin = -halfH;
        rect.yMax = halfH;

        return rect;
    }

    //显示范围
    private Rect GetViewport() {
        Vector3[] corners = GetCorners();
        // Takes the axis-aligned box around the four frustum corners on the map plane.
        float l = float.MaxValue;
        float b = float.MaxValue;
        float r = float.MinValue;
        float t = float.MinValue;
        for (int i = 0; i < 4; ++i) {
            l = Mathf.Min(corners[i].x, l);
            b = Mathf.Min(corners[i].y, b);
            r = Mathf.Max(corners[i].x, r);
            t = Mathf.Max(corners[i].y, t);
        }
        Rect viewport = new Rect {
            x = l,
            y = b,
            width = r - l,
            height = t - b
        };
        return viewport;
    }

    void Update() {
        if (m_CameraState == CameraState.SLIDING) {
            if (m_Velocity.sqrMagnitude > SCROLLVIEW_TOLERANCE) {
                float dt = Time.deltaTime;
                // Each damped step is clamped again, so a slide stops at the map edge rather than
                // running past it.
                Vector3 offset = Utils.Dampen(ref m_Velocity, m_Damping, m_Strength, dt);
                GetComponent<Camera>().transform.position = GetComponent<Camera>().transform.position + offset;
                offset = GetConstraintOffset();
                GetComponent<Camera>().transform.position = GetComponent<Camera>().transform.position + offset;
            }
            else {
                m_Velocity = Vector2.zero;
                m_CameraState = CameraState.IDLE;
            }
        }
    }

    void FixedUpdate() {
        if (m_CameraState == CameraState.ZOOMING) {
            Vector3 scale = RootNode.transform.localScale;

            // Once the threshold is reached, the state returns to IDLE and OnClicked is called
            // once.
            if (scale.x >= SCALE_THRESHOLD) {
                m_CameraState = CameraState.IDLE;
                if (OnClicked != null) {
                    OnClicked(m_Location);
                }
            }
            else {
                // The scale grows by SCALE_SPEED per second in fixed steps. Going from 1 to 2.5
                // takes about 0.6 seconds.
                float value = scale.x + SCALE_SPEED * Time.fixedDeltaTime;
                scale.Set(value, value, 1);
                RootNode.transform.localScale = scale;

                // Scales the hit point by the new root scale, then moves the camera 30 percent of
                // the way toward it each step. MoveToWorld clamps the result.
                Vector3 point = value * m_Hitpoint;
                point = Vector3.Lerp(GetComponent<Camera>().transform.position, point, 0.3f);

                MoveToWorld(point);
            }
        }
    }

}
