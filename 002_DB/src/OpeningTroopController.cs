/*
 * Plays a scripted troop march: it builds an army view with a fixed set of units and an optional
 * dragon, moves it from source toward target, then triggers one attack, and can draw a march path.
 * Init must run before BeginMove starts the movement and before CreatePath, since both read the
 * march data that Init fills. Start runs Init early only when needInit is set, and freezes the
 * animators half a second later. Otherwise BeginMove calls Init after its delay. Update then steps
 * a small state machine from Move through Action to None.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DB;
using PVE;

public class OpeningTroopController : MonoBehaviour {


    public Transform _modelsParent;


    [HideInInspector]
    private MarchView _marchView;


    public Transform target;
    public Transform source;

    public float movetime = 1.0f;
    public float begintime = 1.0f;

    public bool needInit = false;
    public bool hasDragon = false;
    public DragonData.Tendency dragonType = DragonData.Tendency.normal;

    public bool hasCavalry = true;
    public bool hasRanged = true;
    public bool hasInfantry = true;
    public bool hasSiege = true;
    public bool needAttack = true;

    public float CITY_RADIUS = 2f;
    private Vector3 oldpos;

    private MarchViewControler.Data md;

    /// <summary>
    /// Move moves the view each frame, Action fires one attack and then drops to None, and None
    /// does nothing.
    /// </summary>
    private TroopState ts = TroopState.None;

    private float beginMoveTime = 0;

    private enum TroopState
    {
        None,
        Move,
        Action,
    }

    public GameObject PathPlayer;
    public GameObject PathAlly;
    public GameObject PathEnemy;

    public enum PathType
    {
        None = 0,
        Player,
        Ally,
        Enemy,
    }

    public PathType pt = PathType.None;

    // Use this for initialization
    void Start()
    {

        if (needInit)
        {
            Init();
            Utils.ExecuteInSecs(0.5f, () =>
            {
                ShiftAnimator(false);
            });
        }

    }

    public void Init()
    {

        var go = new GameObject();
        go.transform.parent = _modelsParent;
        go.transform.localPosition = Vector3.zero;
        // The view's own Init runs before GenerateTroops, which calls Setup and Show on it.
        _marchView = go.AddComponent<ArmyView>();
        go.name = "army";

        _marchView.Init();
        GenerateTroops();
    }

    void Update()
    {

        if (ts == TroopState.Move)
        {
            // Fraction of movetime elapsed. For example, 0.5 s into a 1 s move gives 0.5, halfway
            // from the start to moveTargetPosition; Vector3.Lerp clamps anything above 1.
            double percent = (Time.time - beginMoveTime) / movetime;
            _marchView.transform.position = Vector3.Lerp(md.startPosition,
                md.moveTargetPosition, (float)percent);
            if (Time.time - beginMoveTime >= movetime)
            {
                _marchView.transform.position = md.moveTargetPosition;

                if (needAttack)
                {
                    ts = TroopState.Action;
                }
                else {
                    ts = TroopState.None;
                }

            }
            else {

                oldpos = _marchView.transform.position;


            }

        }

        // This is checked after the Move block, so the frame that arrives and sets Action also
        // attacks.
        if (ts == TroopState.Action)
        {
            AttackTarget();
            ts = TroopState.None;
        }
    }



    /// <summary>
    /// Each enabled troop type adds one Unit keyed by its type name plus "_t10". With all four
    /// flags off, the troop dictionary is left empty.
    /// </summary>
    private void GenerateTroops()
    {
        md = new MarchViewControler.Data();

        DB.TroopsInfo troopsInfo;


        troopsInfo = new DB.TroopsInfo();


        troopsInfo.troops = new Dictionary<string, Unit>();

        Unit unit;
        if (hasCavalry)
        {
            unit = new Unit("cavalry", 10, 100000);
            troopsInfo.troops.Add("cavalry_t10", unit);
        }


        if (hasRanged)
        {
            unit = new Unit("ranged", 10, 100000);
            troopsInfo.troops.Add("ranged_t10", unit);
        }

        if (hasInfantry)
        {
            unit = new Unit("infantry", 10, 100000);
            troopsInfo.troops.Add("infantry_t10", unit);
        }

        if (hasSiege)
        {
            unit = new Unit("siege", 10, 100000);
            troopsInfo.troops.Add("siege_t10", unit);
        }

        md.troops = troopsInfo;

        if (hasDragon)
        {
            MarchData marchData = new MarchData();
            MarchData.DragonInfo dragonInfo = new MarchData.DragonInfo();
            dragonInfo.level = 30;
            // The dragon's level is fixed at 30; only its tendency comes from the inspector.
            dragonInfo.tendency = dragonType;
            marchData.dragon = dragonInfo;
            md.marchData = marchData;
        }


        md.startPosition = source.position;

        //计算目标点延长线点
        md.endPosition = target.position;
        // With dir -1 the stop point lies CITY_RADIUS short of the target along the path. For
        // example, source (0,0,0), target (10,0,0) and radius 2 give (8,0,0).
        md.moveTargetPosition = CalcPoint(md.endPosition, -1);

        md.startTime = 0;
        md.endTime = movetime;

        _marchView.Setup(md, true);
        _marchView.Show();

        transform.position = md.startPosition;
        _marchView.Rotate(md.dirV3);
        Utils.SetLayer(_marchView.gameObject, LayerMask.NameToLayer("Cinematic"));


	}

    /// <summary>
    /// Enables or disables every Animator found under this object, inactive ones excluded by
    /// GetComponentsInChildren's default.
    /// </summary>
    public void ShiftAnimator(bool sts)
    {
        var animatorlist = this.GetComponentsInChildren<Animator>();
        foreach (var item in animatorlist)
        {
            item.enabled = sts;
        }
    }

    /// <summary>
    /// Runs as a Unity coroutine: after begintime seconds it either runs Init or re-enables the
    /// animators that Start froze, then starts the move clock and the path.
    /// </summary>
    public IEnumerator BeginMove()
    {

        yield return new WaitForSeconds(begintime);

        if (!needInit)
        {
            Init();
        }
        else {
        ShiftAnimator(true);
        }
        ts = TroopState.Move;
        beginMoveTime = Time.time;
        oldpos = _marchView.transform.position;

        CreatePath();
    }


    private void AttackTarget()
    {


        float radius = 0.0f;
        Vector3 offsetPos = GetDeltaPosition (ref radius);
        // The offset is a full CITY_RADIUS step along the path direction, the same length the stop
        // point was pulled back from the target.
        _marchView.Action(0, offsetPos, radius);

        Utils.SetLayer(_marchView.gameObject, LayerMask.NameToLayer("Cinematic"));
    }


    /// <summary>
    /// Returns point shifted by dir times the path direction scaled to CITY_RADIUS; the radius
    /// written by GetDeltaPosition is not used here.
    /// </summary>
    private Vector3 CalcPoint(Vector3 point, int dir)
    {
        Vector3 ret;
		float radius = 0.0f;
		Vector3 deltaPos = GetDeltaPosition (ref radius);
		ret = point + dir*deltaPos;

        return ret;
    }

    /// <summary>
    /// 单位路径方向向量
    /// </summary>
    /// <returns></returns>
    private Vector3 GetDeltaPosition(ref float radius)
    {
        // Reads md, so it needs GenerateTroops to have set the start and end positions. If source
        // and target coincide, Normalize yields a zero vector and the offset is zero.
        var dp = (md.endPosition - md.startPosition);
        dp.Normalize();

        radius = CITY_RADIUS;
        Vector3 deltaPos = dp * radius;

        return deltaPos;
    }


    /// <summary>
    /// Instantiates the path prefab for pt from PVPSystem.inst and lays it between the march's
    /// start and end. With pt None it returns before creating anything; otherwise the path takes
    /// this object's layer.
    /// </summary>
    public void CreatePath()
    {
    GameObject go = null;
    if (pt == PathType.Player)
    {
        go = GameObject.Instantiate(PVPSystem.inst.PathPlayer);
    }
    else if(pt == PathType.Ally)
    {
        go = GameObject.Instantiate(PVPSystem.inst.PathAlly);
        }
        else if (pt == PathType.Enemy)
        {
            go = GameObject.Instantiate(PVPSystem.inst.PathEnemy);
        }
        else if (pt == PathType.None)
        {
            return;
        }

	var script = go.GetComponent<MarchPathScroll>();
	script.SetPath(md.startPosition, md.endPosition, transform);
	Utils.SetLayer (go, this.gameObject.layer);

}

public void ReleaseTroops() {
	// _marchView is set to null after release, so calling this again does nothing.
	if(_marchView != null && _marchView.gameObject != null) {
		_marchView.Dispose();
		GameObject.Destroy(_marchView.gameObject);
		_marchView = null;
	}
}
}
