/*
 * Shows and hides a kingdom mini-map that temporarily replaces the PVP map view. Init instantiates
 * this object's prefab, and Awake publishes it through Instance. Show then instantiates the map
 * prefab, wires its controller into the camera, and hides the PVP map and tile camera. Hide
 * restores both views and destroys this object and the map. A click on the mini-map calls Hide and
 * then jumps the PVP map to the clicked tile.
 */
using UnityEngine;
using C2;

public class MiniMapSystem : MonoBehaviour
{
    public const string MINI_MAP_PATH = "Prefab/Kingdom/MiniMap/";

    public MiniMapCamera TheCamera;

    public MiniMapWonder Yourself;
    public MiniMapWonder Leader;
    public MiniMapWonder Member;
    public MiniMapWonder Fortress;

    /// <summary>
    /// Set by Awake and cleared by Hide, so it is null before Init's instance wakes and after the
    /// map closes.
    /// </summary>
    static MiniMapSystem m_Instance = null;

    /// <summary>
    /// Created by Show; Hide expects it to be set, so Hide must follow a Show.
    /// </summary>
    MiniMapController m_MiniMapController;

    private void Awake()
    {
        m_Instance = this;
    }

    public static MiniMapSystem Instance
    {
        get
        {
            return m_Instance;
        }
    }

    /// <summary>
    /// The result is not kept; the new object registers itself through Awake.
    /// </summary>
    public static void Init()
    {
        var prefab = AssetManager.Instance.HandyLoad(MINI_MAP_PATH + "MiniMapSystem") as GameObject;
        var go = GameObject.Instantiate(prefab);
    }

    public void Show()
    {
        var prefab = AssetManager.Instance.HandyLoad(MINI_MAP_PATH + "MINI_MAP_GREEN") as GameObject;
        var go = GameObject.Instantiate(prefab);

        m_MiniMapController = go.GetComponent<MiniMapController>();

        TheCamera.RootNode = m_MiniMapController.gameObject;
        TheCamera.Background = m_MiniMapController.Background;
        TheCamera.KingdomArea = m_MiniMapController.KingdomArea;
        // The camera reports clicks in world coordinates, which OnMiniCamerClicked turns into a
        // tile jump.
        TheCamera.OnClicked = OnMiniCamerClicked;
        TheCamera.MoveToKXY(PVPSystem.inst.Map.CurrentKXY);

        if (PVPSystem.inst != null)
        {
            PVPSystem.inst.Map.gameObject.SetActive(false);
        }
       
        if (UI.UIManager.inst != null)
        {
            UI.UIManager.inst.tileCamera.gameObject.SetActive(false);
            UI.UIManager.inst.publicHUD.SwitchToPart(GAME_LOCATION.MINI_MAP);
        }
    }

    public void Hide()
    {
        if (PVPSystem.inst != null)
        {
            PVPSystem.inst.Map.gameObject.SetActive(true);
        }
        if (UI.UIManager.inst != null)
        {
            UI.UIManager.inst.tileCamera.gameObject.SetActive(true);
            UI.UIManager.inst.publicHUD.SwitchToPart(GAME_LOCATION.KINGDOM);
        }

        // Unity defers Destroy to the end of the frame, so the remaining lines still run.
        Destroy(gameObject);
        m_Instance = null;

        Destroy(m_MiniMapController.gameObject);
        m_MiniMapController = null;
    }

    public MiniMapController GetMiniMapController()
    {
        return m_MiniMapController;
    }

    void OnMiniCamerClicked(WorldCoordinate location)
    {
        // Hide runs first so the PVP map is active again before it is asked to move.
        Hide();
        if (PVPSystem.inst != null)
        {
            var koordinate = new Coordinate();
            // The kingdom stays the current one; only X and Y come from the click.
            koordinate.K = PVPSystem.inst.Map.CurrentKXY.K;
            koordinate.X = location.X;
            koordinate.Y = location.Y;
            PVPSystem.inst.Map.GotoLocation(koordinate, false);
        }
    }
}
