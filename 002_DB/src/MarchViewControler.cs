/*
 * Drives the on-map display of one march through a small state machine with move, attack,
 * returning and done states. UpdateData takes each server MarchData and builds a Data snapshot
 * with local-clock times. It creates or reuses the MarchView component for the march type, picks
 * the state from the march state, and pulls attack endpoints back by a per-type radius. States
 * advance in enum order through NextState unless a recall or finish request has queued a jump, and
 * Process, hooked to the Oscillator update event, ticks the machine each frame. ReleaseTroops
 * tears everything down and hands the object back to the troop view pool.
 */
using UnityEngine;
using System.Collections.Generic;
using DB;

public class MarchViewControler : MonoBehaviour
{
    public enum TroopViewState
    {
        none = 0,
        invalid,
        hide,
        moveTo,
        attackTo,
        attacking,
        attackEnd,
    }

    /// <summary>
    /// Order matters: NextState and HasNextState advance by adding one to the value, so a march
    /// runs Move, Attack, Returning, Done.
    /// </summary>
    public enum StateIndex {
        NONE = 0,
        Move,
        Attack,
        Returning,
        Done
    }

    public const float DEFAULT_FADE_OUT_TIME = 2f;
    public const float DEFAULT_ATTACKT_MIN_TIME = 10f;
    public const float DEFAULT_ATTACK_TIME = 10f;
    public const float DEFAULT_ENCAMP_TIME = 2f;
    public const float DEFAULT_RETURN_TIME = 3f;
    private const float MIN_DISTANCE = 1f;

    /// <summary>
    /// Radii by which GetDeltaPosition pulls an attack march short of its target: city, fortress,
    /// rally_attack and plain attacks use CITY_RADIUS, encamp and GVE rally attacks ENCAMP_RADIUS,
    /// monster attacks MONSTER_RADIUS.
    /// </summary>
    public const float CITY_RADIUS = 2f;
    public const float ENCAMP_RADIUS = 1f;
    public const float MONSTER_RADIUS = 1.6f;
    /// <summary>
    /// MINI_RADIUS sizes the click collider in Rotate; MARCH_DIR_SEPERATE is the threshold
    /// CalcVector3 uses to snap each direction axis to -1, 0 or 1.
    /// </summary>
    public const float MINI_RADIUS = 0.5f;
    public const float MARCH_DIR_SEPERATE = 0.38f;

    /// <summary>
    /// Snapshot of one march as a state sees it, built by CreateStateData; its start and end times
    /// are on the local update clock, not the server clock.
    /// </summary>
    [System.Serializable]
    public struct Data
    {
        public long marchId;
        public long rallyId;
        public bool isInit;
        public DB.MarchData marchData;
        public MarchData.MarchType marchType;
        public DB.TroopsInfo troops;
        public bool isDragonIn;
        public MarchData.MarchState marchState;
        public long ownerUid;
        public long ownerAllianceId;
        public Coordinate targetLocation;

        //path
        public Vector3 moveTargetPosition;
        /// <summary>
        /// moveTargetPosition above is where the march actually stops, which for attack types is
        /// endPosition pulled back by the target radius; dirV3, timeDuration and moveSpeed are
        /// derived from the start, end and times here.
        /// </summary>
        public Vector3 startPosition;
        public Vector3 endPosition;
        public bool isFortressAttack;
        public bool isCanAttackFortress;
        public bool isInFortress;
        public double startTime;
        public double endTime;
        public Vector3 dirV3 { get { return endPosition - startPosition; } }
        public Vector2 dirV2 { get { return CalcVector3(dirV3); } }
        public float timeDuration { get { return (float)( endTime - startTime ); } }
        /// <summary>
        /// Units per second along the full start-to-end leg, returning 0 when the duration is zero
        /// or negative instead of dividing by it. Example: a leg of length 30 over 10 seconds gives
        /// 3.
        /// </summary>
        public float moveSpeed {
            get
            {
                if (timeDuration > 0)
                    return dirV3.magnitude / timeDuration;
                return 0;
            }
        }

        // new params
        public Vector3 nextStartPosition;
        public Vector3 nextEndPosition;

        public float nextStartTime;
        public float nextEndTime;
        public float nextTimeDuration;

        /// <summary>
        /// Rotate uses this to place the circle button half this length behind the march and as the
        /// click collider's depth.
        /// </summary>
        public float troopLength;

        /// <summary>
        /// Only the march reference and type are reset; positions, times and troops keep their
        /// previous values.
        /// </summary>
        public void Clear()
        {
            marchData = null;
            marchType = MarchData.MarchType.none;
        }

        /// <summary>
        /// Builds a multi-line debug text of the type, troops, and both the current and next leg's
        /// times and positions.
        /// </summary>
        public string Show()
        {
            string ret = string.Empty;
            ret += "March Type" + marchType.ToString() + string.Empty;
            ret += "Troops :" + troops.ShowInfo();
            ret += "\n";
            ret += "\n";
            ret += "\tStart Time: " + startTime.ToString();
            ret += "\n";
            ret += "\tEnd   Time: " + endTime.ToString();
            ret += "\n";
            ret += "\tStart Pos :" + startPosition.ToString();
            ret += "\n";
            ret += "\tEnd   Pos :" + endPosition.ToString();
            ret += "\n";
            ret += "\n";
            ret += "\n Next ";
            ret += "\tStart Time: " + nextStartTime.ToString();
            ret += "\n";
            ret += "\tEnd   Time: " + nextEndTime.ToString();
            ret += "\n";
            ret += "\tStart Pos :" + nextStartPosition.ToString();
            ret += "\n";
            ret += "\tEnd   Pos :" + nextEndPosition.ToString();
            ret += "\n";
            return ret;
        }
    }
    [System.NonSerialized]
    protected StateMachine _stateMachine;

    public bool needRelease = false;

    public March.March owner;
    public List<long> rallyJoinMarchId;

    [SerializeField]
    public static Data dataParam = new Data();
    public enum TroopViewType
    {
        class_infantry = 0,
        class_ranged,
        class_dragon,
        class_cavalry,
        class_artyfar,
        class_darkKnight_1,
        class_darkKnight_2,
        class_darkKnight_3,
        count,
    }

    /// <summary>
    /// Any string not listed, including the dragon and dark knight names, falls back to
    /// class_infantry.
    /// </summary>
    public static TroopViewType ChangeToTroopViewType(string unitType)
    {
        switch (unitType)
        {
            case "class_infantry":
                return TroopViewType.class_infantry;
            case "class_ranged":
                return TroopViewType.class_ranged;
            case "class_cavalry":
                return TroopViewType.class_cavalry;
            case "class_artyfar":
                return TroopViewType.class_artyfar;
            default:
                return TroopViewType.class_infantry;
        }
    }

    public Transform _modelsParent;
    public Transform _circleBtnParent;
    public BoxCollider _clickCollider;

    /// <summary>
    /// One instance per state, created once in InitMarchSate and also reachable through _stateDict
    /// by StateIndex.
    /// </summary>
    private IMarchBaseState _moveSate;
    private IMarchBaseState _attackSate;
    private IMarchBaseState _returningState;
    private IMarchBaseState _doneSate;

    /// <summary>
    /// Set once the machine and states exist; ReleaseTroops clears it so the next InitMarchSate
    /// rebuilds them.
    /// </summary>
    private bool initState;
    /// <summary>
    /// _stateIndex is the state the controller treats as current; _nextIndex, when not NONE, is a
    /// queued jump that NextState takes instead of the next enum value.
    /// </summary>
    private StateIndex _stateIndex;
    private StateIndex _nextIndex;
    private Dictionary<StateIndex, IMarchBaseState> _stateDict;

    /// <summary>
    /// Read through RallyIsDone and FortressAttackDone; reset on every InitMarchSate call.
    /// </summary>
    private bool rallyAttackDone = false;
    private bool fortressAttackDone = false;

    /// <summary>
    /// Last MarchData passed to CreateMarchView; its type decides whether the existing view can be
    /// kept.
    /// </summary>
    public DB.MarchData marchData = null;
    [SerializeField]
    private MarchView _marchView;
    [SerializeField]
    private Data _data;

    /// <summary>
    /// Entry point for each server update of the march; null input is ignored. The state matching
    /// the march state gets a fresh snapshot and is marked ready. The machine is only started here
    /// when no state is current yet; otherwise the ready flag lets a later NextState pick the state
    /// up.
    /// </summary>
    public void UpdateData(DB.MarchData marchData)
    {
        if (marchData == null)
            return;

        InitMarchSate();

        var stateData = CreateStateData(marchData);

        // Default stop point is the server end; the Move case below may pull it back.
        stateData.moveTargetPosition = marchData.endPosition;
        //update march view (model)
        CreateMarchView(marchData);

        var stateIndex = GetIndex(marchData);
       
        switch (stateIndex)
        {
            case StateIndex.NONE:
                return;
            case StateIndex.Move:
                //this march need to change end position to actually position.
                if (NeedToChangeEndPoint(marchData))
                {
                    // Stops short of the target by the type's radius. Example: start (0,0,0), end
                    // (10,0,0) and city_attack with radius 2 give a move target of (8,0,0).
                    stateData.moveTargetPosition = CalcPoint(stateData.endPosition, -1, marchData);
                }

                // Prepares the attack state's data now so it is ready when the move ends.
                CheckAndCreateAttackData(marchData);
                break;
            case StateIndex.Returning:
                //this march need to change start position to actually position.
                if (NeedToChangeEndPoint(marchData))
                {
                    // On the way back the direction points from target to home, so adding the
                    // offset starts the return at the target radius. Example: start (10,0,0), end
                    // (0,0,0) and radius 2 give a start of (8,0,0).
                    stateData.startPosition = CalcPoint(stateData.startPosition, +1, marchData);
                }
                break;
            case StateIndex.Attack:
                CheckAndCreateAttackData(marchData);
                break;
        }
        
        var state = _stateDict[stateIndex];
        // The attack state keeps the snapshot CheckAndCreateAttackData gave it the first time and
        // is not overwritten on later updates.
        if( stateIndex!= StateIndex.Attack )
        {
            state.StateData = stateData;
            state.IsReady = true;
        }
        
        if (_stateIndex == StateIndex.NONE)
        {
            _stateIndex = stateIndex;
            ChangeState(true);
        }
    }

    /// <summary>
    /// Fills the attack state's snapshot only if it is not yet ready, and stores the offset and
    /// radius under "delta" and "radius" once; AttackAction reads both back.
    /// </summary>
    private void CheckAndCreateAttackData( DB.MarchData marchData )
    {
        var state = _stateDict[StateIndex.Attack];
        if (!state.IsReady)
        {
            state.StateData = CreateStateData(marchData);
            state.IsReady = true;
        }

        if (!state.Data.ContainsKey("delta"))
        {
            float radius = 0;
            state.Data.Add("delta", GetDeltaPosition(ref radius, marchData));
            state.Data.Add("radius", radius);
        }
    }

    /// <summary>
    /// True for exactly the attack types that GetDeltaPosition gives a nonzero radius, so only
    /// those have their endpoints moved.
    /// </summary>
    private bool NeedToChangeEndPoint(DB.MarchData data)
    {
        MarchData.MarchState state = data.state;
        bool need = false;
        switch (data.type)
        {
            case MarchData.MarchType.city_attack:
            case MarchData.MarchType.encamp_attack:
            case MarchData.MarchType.monster_attack:
            case MarchData.MarchType.fortress_attack:
            case MarchData.MarchType.rally_attack:
            case MarchData.MarchType.gve_rally_attack:
            case MarchData.MarchType.attack:
                need = true;
                break;
        }

        return need;
    }

    /// <summary>
    /// Moves point along the march direction by the type's radius; dir -1 pulls it toward the
    /// start, +1 pushes it toward the end.
    /// </summary>
    private Vector3 CalcPoint(Vector3 point, int dir, DB.MarchData marchData)
    {
        Vector3 retP;
        float radius = 0;
        var deltaV3 = GetDeltaPosition(ref radius, marchData);
        retP = point + (dir * deltaV3);
        return retP;
    }

    public void SetRallyAttackDone()
    {
        rallyAttackDone = true;
    }

    public void SetFortressAttackDone()
    {
        fortressAttackDone = true;
    }
    
    /// <summary>
    /// False only while the attack state is current.
    /// </summary>
    public bool CanDone
    {
        get
        {
            if( _stateIndex == StateIndex.Attack)
            {
                return false;
            }else
            {
                return true;
            }
        }
    }

    #region recall
    /// <summary>
    /// Queues a jump to Returning and applies it at once, skipping any states in between.
    /// </summary>
    public void RecallHandler()
    {
        _nextIndex = StateIndex.Returning;
        NextState();
    }
    #endregion

    /// <summary>
    /// Reports whether the state after the current one in enum order has been marked ready; Done
    /// has no successor, so it gives false.
    /// </summary>
    public bool HasNextState()
    {
        if (_stateIndex == StateIndex.Done)
            return false;

        var nextIdx = (int)_stateIndex;
        nextIdx++;

        StateIndex nextState = (StateIndex)nextIdx;
        var state = _stateDict[nextState];
        if (state.IsReady)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Done is terminal. A queued _nextIndex wins and is cleared once used; otherwise the index
    /// moves to the next enum value. ChangeState only switches the machine if that state is ready,
    /// so the index can move ahead of the running state.
    /// </summary>
    public void NextState()
    {
        if( _stateIndex == StateIndex.Done )
        {
            return;
        }

        if (_nextIndex != StateIndex.NONE)
        {
            _stateIndex = _nextIndex;
            _nextIndex = StateIndex.NONE;
            ChangeState();
            return;
        }
        int idx = (int)_stateIndex;
        idx++;

        StateIndex newState = (StateIndex)idx;
        _stateIndex = newState;
        ChangeState();
    }

    /// <summary>
    /// Records on the state whether this entry came from the first UpdateData (true) or a later
    /// transition.
    /// </summary>
    private void ChangeState(bool isInit = false)
    {
        if (_stateIndex != StateIndex.NONE)
        {
            var state = _stateDict[_stateIndex];
            state.IsInitState = isInit;
            if( state.IsReady )
            {
                _stateMachine.SetState(state, null); 
            }
        }
    }

    public MarchViewControler() { }

    /// <summary>
    /// Returns whatever the view's Setup returns, or 0 when there is no view.
    /// </summary>
    public float SetUpMarchView(Data  data )
    {
        if( _marchView != null )
        {
            return _marchView.Setup(data, true);
        }
        return 0;
    }
    
    /// <summary>
    /// create a state data for march logic
    /// </summary>
    /// <returns></returns>
    private Data CreateStateData(MarchData inMarchData)
    {
        Data data = new Data();

        data.targetLocation = inMarchData.targetLocation;
        data.marchId = inMarchData.marchId;
        data.marchState = inMarchData.state;
        // Copies the troop dictionary so the snapshot does not share it with the source MarchData.
        data.troops = CloneTroopsInfo(inMarchData);
        data.marchType = inMarchData.type;
        data.marchData = inMarchData;
        data.ownerUid = inMarchData.ownerUid;
        data.ownerAllianceId = inMarchData.ownerAllianceId;
        data.rallyId = inMarchData.rallyId;

        data.startPosition = inMarchData.startPosition;
        data.endPosition = inMarchData.endPosition;

        data.isDragonIn = inMarchData.dragon.isDragonIn;
        data.isFortressAttack = inMarchData.IsAttackFortress;
        data.isCanAttackFortress = inMarchData.IsCanAttackFortress;
        data.isInFortress = inMarchData.IsInFortress;

        // Converts server timestamps to the local update clock by keeping their offset from the
        // current server time. Example: UpdateTime 500, ServerTimestamp 1000 and a server end of
        // 1030 give 530, which the next line lowers to 529.
        data.startTime = NetServerTime.inst.UpdateTime + (inMarchData.startTime - NetServerTime.inst.ServerTimestamp);
        data.endTime = NetServerTime.inst.UpdateTime + (inMarchData.endTime - NetServerTime.inst.ServerTimestamp);
        
        data.endTime = data.endTime - 1f;

        return data;
    }

    /// <summary>
    /// Builds a new TroopsInfo with the same total and a new dictionary holding the same key-value
    /// pairs as the source.
    /// </summary>
    private DB.TroopsInfo CloneTroopsInfo(DB.MarchData inMarchData)
    {
        DB.TroopsInfo info = new DB.TroopsInfo();
        info.totalCount = inMarchData.troopsInfo.totalCount;
        info.troops = new Dictionary<string, PVE.Unit>();
        var iter = inMarchData.troopsInfo.troops.GetEnumerator();
        while (iter.MoveNext())
        {
            info.troops.Add(iter.Current.Key, iter.Current.Value);
        }
        return info;
    }

    /// <summary>
    /// Marching and rallying map to Move, both returning states to Returning, done to Done, and
    /// every other state to Attack.
    /// </summary>
    private StateIndex GetIndex(MarchData data)
    {
        DB.MarchData.MarchState state = data.state;
        StateIndex idx = StateIndex.NONE;
        switch (state)
        {
            case DB.MarchData.MarchState.marching:
            case DB.MarchData.MarchState.rallying:
                idx = StateIndex.Move;
                break;
            case DB.MarchData.MarchState.returning:
            case DB.MarchData.MarchState.scoutReturning:
                idx = StateIndex.Returning;
                break;
            case DB.MarchData.MarchState.done:
                idx = StateIndex.Done;
                break;
            default:
                idx = StateIndex.Attack;
                break;
        }
        return idx;
    }

    /// <summary>
    /// Returns the server end time unchanged; the type and return flag do not affect it.
    /// </summary>
    private float GetEndTime(DB.MarchData.MarchType type,int serverEndTime, bool isReturn = false)
    {
        return serverEndTime;
    }

    /// <summary>
    /// The machine, the four states and the index lookup are built, and Process subscribed to the
    /// update event, only on the first call after construction or release; the attack-done flags
    /// are reset on every call.
    /// </summary>
    private void InitMarchSate()
    {
        if (!initState)
        {
            initState = true;
            _stateMachine = new StateMachine();
            _moveSate = new MarchMoveState();
            _moveSate.Controler = this;
            _stateMachine.AddState(_moveSate);
            
            _attackSate = new MarchActionState();
            _attackSate.Controler = this;
            _stateMachine.AddState(_attackSate);

            //add returning state
            _returningState = new MarchReturningState();
            _returningState.Controler = this;
            _stateMachine.AddState(_returningState);

            //add done state
            _doneSate = new MarchDoneState();
            _doneSate.Controler = this;
            _stateMachine.AddState(_doneSate);
            _stateDict = new Dictionary<StateIndex, IMarchBaseState>();
            _stateDict.Add(StateIndex.Move, _moveSate);
            _stateDict.Add(StateIndex.Attack, _attackSate);
            _stateDict.Add(StateIndex.Returning, _returningState);
            _stateDict.Add(StateIndex.Done, _doneSate);
            AddEventHandler();
        }
        rallyAttackDone = false;
        fortressAttackDone = false;
    }

    private void AddEventHandler()
    {
        Oscillator.Instance.updateEvent += Process;
    }

    private void RemoveEventHanlder()
    {
        Oscillator.Instance.updateEvent -= Process;
    }

    /// <summary>
    /// Ticks the machine only once a state has been set on it.
    /// </summary>
    private void Process(double time)
    {
        if( _stateMachine!= null && _stateMachine.CurrState!= null)
        {
            _stateMachine.Process();
        }
    }

    /// <summary>
    /// Drops the view when there was no previous march or its type changed, then creates one if
    /// needed: scout, gather (including gather_attack) and trade get their own components, every
    /// other type an ArmyView. The view's Init runs on every update, not only when the view is new.
    /// </summary>
    private void CreateMarchView(DB.MarchData data)
    {
        if( marchData == null || marchData.type!= data.type)
        {
            if ( _marchView!= null )            {
                
                Destroy(_marchView.gameObject);
                _marchView = null;
            }
        }

        if( _marchView == null )
        {
            var go = new GameObject();
            go.transform.parent = _modelsParent;
            go.transform.localPosition = Vector3.zero;
            switch ( data.type )
            {
                case MarchData.MarchType.scout:
                    _marchView = go.AddComponent<ScoutView>();
                    go.name = "scout";
                    break;
                case MarchData.MarchType.gather:
                case MarchData.MarchType.gather_attack:
                    _marchView = go.AddComponent<GatherView>();
                    go.name = "gather";
                    break;
                case MarchData.MarchType.trade:
                    _marchView = go.AddComponent<TradeView>();
                    go.name = "trade";
                    break;
                default:
                    _marchView = go.AddComponent<ArmyView>();
                    go.name = "army";
                    break;       
            }
        }
        marchData = data;
        if(_marchView != null )
        {
            _marchView.Init();
        }
    }
    
    #region attack action
    /// <summary>
    /// Plays the view's attack with the offset and radius stored by CheckAndCreateAttackData; does
    /// nothing if the current state has no "delta" entry.
    /// </summary>
    public void AttackAction()
    {
        if(_marchView != null && _stateMachine.CurrState.Data.ContainsKey("delta"))
        {
            var delta = (Vector3)_stateMachine.CurrState.Data["delta"];
            float radius = (float)_stateMachine.CurrState.Data["radius"];
            _marchView.Action(0, delta, radius);
        }
    }

    /// <summary>
    /// Returns the unit direction from start to end scaled by the type's radius and writes that
    /// radius out; falls back to the stored marchData when none is given. A zero-length path
    /// normalizes to zero, so the offset is zero too.
    /// </summary>
    private Vector3 GetDeltaPosition ( ref float radius, DB.MarchData data = null)
    {
        if (data == null)
            data = marchData;

        var dir = (data.endPosition - data.startPosition);
        dir.Normalize();
        Vector3 deltaV3 = Vector3.zero;
        radius = 0;
        switch ( data.type )
        {
            case MarchData.MarchType.city_attack:
            case MarchData.MarchType.fortress_attack:
            case MarchData.MarchType.rally_attack:
            case MarchData.MarchType.attack:
                    radius = CITY_RADIUS;
                break;
            case MarchData.MarchType.encamp_attack:
            case MarchData.MarchType.gve_rally_attack:
                    radius = ENCAMP_RADIUS;
                break;
            case MarchData.MarchType.monster_attack:
                    radius = MONSTER_RADIUS;
                break;
            default:
                 radius = 0;
                break;
        }
        deltaV3 = dir * radius;
        return deltaV3;
    }
    #endregion

    public void MoveAction()
    {
        if( _marchView!= null )
        {
            _marchView.Move();
        }
    }

    #region done action
    public bool FortressAttackDone()
    {
        return fortressAttackDone;
    }

    public bool RallyIsDone()
    {
        return rallyAttackDone;
    }
    #endregion

    /// <summary>
    /// Reports the ready flag of the returning state; HasFinishStateData does the same for the done
    /// state.
    /// </summary>
    public bool HasReturingStateData()
    {
        return _returningState.IsReady;
    }

    public bool HasFinishStateData()
    {
        return _doneSate.IsReady;
    }

    /// <summary>
    /// Queues Done and applies it at once.
    /// </summary>
    public void SetFinishState()
    {
        //recycle this march view
        _nextIndex = StateIndex.Done;
        NextState();
    }

    /// <summary>
    /// Speed passed to the first fade-in: distance to the adjusted move target over the leg time,
    /// only while in Move, otherwise 0. Example: a move target 8 units away over 4 seconds gives 2.
    /// </summary>
    private float GetMarchSpeed()
    {
        float speed = 0;
        if ( _stateIndex == StateIndex.Move )
        {
            var state = _stateMachine.CurrState as IMarchBaseState;
           Vector3 move = state.StateData.moveTargetPosition - state.StateData.startPosition;
            speed = move.magnitude / (float)(state.StateData.endTime - state.StateData.startTime);
        }
        return speed;
    }

    /// <summary>
    /// Rebuilds the state machine if it was released and replays the last march data through
    /// UpdateData.
    /// </summary>
    public void ReloadControler()
    {
        InitMarchSate();
        UpdateData(marchData);
    }

    public bool isShow
    {
        get; private set;
    }


    public bool isHide
    {
        get { return !isShow; }
    }

    /// <summary>
    /// Marks the controller hidden so the next ShowAt fades in; TroopViewPool calls this each time
    /// it hands out a controller.
    /// </summary>
    public void Init()
    {
        isShow = false;
    }


    /// <summary>
    /// Opens the circle menu for the current state's march, under the circle button anchor.
    /// </summary>
    public void OnTroopsViewClick()
    {
        var state = _stateMachine.CurrState as IMarchBaseState;
        UI.UIManager.inst.OpenKingdomArmyCircle(state.StateData.marchData.marchId, _circleBtnParent);
    }

    /// <summary>
    /// The first call after hiding fades in with the current march speed; later calls only Show.
    /// The transform moves to pos in every case, even without a view.
    /// </summary>
    public void ShowAt(Vector3 pos)
    {
        if( _marchView!= null )
        {
            //show
            if( isShow )
            {
                _marchView.Show();
            }
            else
            {
                _marchView.FadeIn(pos,this.GetMarchSpeed(),true);
                isShow = true;
            }
        }
        SetPosition(pos);
    }

    private void SetPosition(Vector3 pos)
    {
        this.transform.position = pos;
    }

    /// <summary>
    /// Fades in only from the hidden state, with no position or speed.
    /// </summary>
    private void FadeIn(bool isDisplayByLine = true)
    {
        if(_marchView!= null && isHide)
        {
            _marchView.FadeIn(Vector3.zero, 0f, isDisplayByLine);
            isShow = true;
        }
    }

    /// <summary>
    /// Fades out only when shown, then marks the controller hidden.
    /// </summary>
    public void FadeOut(bool isDisplayByline = true)
    {
        if (_marchView != null && isShow)
        {
            _marchView.FadeOut(0,isDisplayByline);
            isShow = false;
        }
    }

    /// <summary>
    /// Places the circle button half a troop length behind the march, opposite the move direction.
    /// The collider is first put at the start and turned to face the end, then moved onto the
    /// button's local position while keeping that rotation. Its size is 1 by 1.32, with a depth of
    /// the troop length but at least 1.32.
    /// </summary>
    public void Rotate(Vector3 dirV3)
    {
        var state = _stateMachine.CurrState as IMarchBaseState;

        _circleBtnParent.localPosition = -state.StateData.dirV3.normalized * state.StateData.troopLength / 2;

        _clickCollider.transform.position = state.StateData.startPosition;
        _clickCollider.transform.LookAt(state.StateData.endPosition);

        _clickCollider.transform.localPosition = _circleBtnParent.localPosition;
        _clickCollider.size = new Vector3(MINI_RADIUS * 2, MINI_RADIUS * 2.64f, state.StateData.troopLength < MINI_RADIUS * 2.64f ? MINI_RADIUS * 2.64f : state.StateData.troopLength);

        if (_marchView != null)
        {
            _marchView.Rotate(dirV3);
        }
    }

    /// <summary>
    /// Closes the touch circle only if one sits under the circle button anchor.
    /// </summary>
    public void HideClickCollider()
    {
        _clickCollider.gameObject.SetActive(false);
        if (_circleBtnParent.GetComponentInChildren<KingdomTouchCircle>() != null)
            UI.UIManager.inst.CloseKingdomTouchCircle();
    }

    public void ShowClickCollider()
    {
        _clickCollider.gameObject.SetActive(true);
    }

    /// <summary>
    /// Removes the path and update subscription and returns the object to the pool before disposing
    /// the state machine and clearing initState, so a reused controller rebuilds its states. Both
    /// indices go back to NONE, which lets the next UpdateData start the machine again. The view is
    /// disposed and destroyed after closing any open touch circle.
    /// </summary>
    public void ReleaseTroops()
    {
        DestoryPath();
        RemoveEventHanlder();
        if (PVPSystem.inst != null && PVPSystem.inst.troopViewManager != null)
            PVPSystem.inst.troopViewManager.ReleaseTroopView(this);
        marchData = null;
        _stateDict.Clear();
        if(_stateMachine!= null)
        {
            initState = false;
            _stateMachine.Dispose();
            _stateMachine = null;
        }
        _stateIndex = StateIndex.NONE;
        _nextIndex = StateIndex.NONE;
        
        if (_marchView != null && _marchView.gameObject != null)
        {

            var circle = _circleBtnParent.Find("KingdomTouchCircle(Clone)");
            if (circle)
                UI.UIManager.inst.CloseKingdomTouchCircle();

            _marchView.Dispose();
            GameObject.Destroy(_marchView.gameObject);
            _marchView = null;
        }
        owner = null;
        _data.Clear();
    }

    /// <summary>
    /// Snaps each axis of the normalized vector to -1, 0 or 1 by the threshold; z is ignored.
    /// Example: (1,0.3,0) normalizes to about (0.958,0.287), giving (1,0), while (1,1,0) gives
    /// (1,1).
    /// </summary>
    public static Vector2 CalcVector3(Vector3 v3)
    {
        return new Vector2(v3.normalized.x < -MARCH_DIR_SEPERATE ? - 1 : v3.normalized.x < MARCH_DIR_SEPERATE ? 0 : 1, v3.normalized.y < -MARCH_DIR_SEPERATE ? - 1 : v3.normalized.y < MARCH_DIR_SEPERATE ? 0 : 1);
    }

    /// <summary>
    /// Same snapping, written into an existing Vector2.
    /// </summary>
    public static void CalcVector3(Vector3 v3, ref Vector2 v2)
    {
        v2.x = v3.normalized.x < -MARCH_DIR_SEPERATE ? - 1 : v3.normalized.x < MARCH_DIR_SEPERATE ? 0 : 1;
        v2.y = v3.normalized.y < -MARCH_DIR_SEPERATE ? - 1 : v3.normalized.y < MARCH_DIR_SEPERATE ? 0 : 1; 
    }

    /// <summary>
    /// Path object for the current leg; CreatePath replaces it and DestoryPath destroys it.
    /// </summary>
    MarchPathScroll _path;
    /// <summary>
    /// Picks the prefab by relation to the local player: own or own-alliance marches use
    /// PathPlayer, marches aimed at the player or their alliance use PathEnemy, and all others use
    /// PathAlly. An alliance id of 0 never counts as a match. The path spans the current state's
    /// start to end, and the click collider is enabled with it.
    /// </summary>
    public void CreatePath()
    {
        DestoryPath();
        GameObject go;
        var state = _stateMachine.CurrState as IMarchBaseState;
        DB.MarchData marchData = state.StateData.marchData;
        if (marchData == null) return;
        if (marchData.ownerUid == PlayerData.inst.uid || ( marchData.ownerAllianceId != 0 && marchData.ownerAllianceId == PlayerData.inst.allianceId ))
        {
            go = GameObject.Instantiate(PVPSystem.inst.PathPlayer);
        }
        else if (marchData.targetUid == PlayerData.inst.uid || (marchData.targetAllianceId != 0 && marchData.targetAllianceId == PlayerData.inst.allianceId))
        {
            go = GameObject.Instantiate(PVPSystem.inst.PathEnemy);
        }
        else
        {
            go = GameObject.Instantiate(PVPSystem.inst.PathAlly);
        }

        var mesh = go.GetComponentInChildren<Renderer>();
        mesh.sortingOrder = 29998;
        mesh.sortingLayerName = "March";

        MarchPathScroll path = go.GetComponent<MarchPathScroll>();
        path.SetPath(state.StateData.startPosition, state.StateData.endPosition, PVPSystem.inst.Map.transform);
        _path = path;

        if (_clickCollider != null)
            _clickCollider.enabled = true;

    }

    /// <summary>
    /// Also disables the click collider component, which CreatePath turns back on.
    /// </summary>
    public void DestoryPath()
    {
        if (_path != null)
        {
            GameObject.Destroy(_path.gameObject);
            _path = null;
        }

        if (_clickCollider != null)
            _clickCollider.enabled = false;
    }

    private bool IsAttackType(MarchData.MarchType type)
    {
        return MarchData.IsNormalAttack(type) || type == MarchData.MarchType.rally
                || type == MarchData.MarchType.rally_attack || type == MarchData.MarchType.gve_rally_attack
                || type == MarchData.MarchType.wonder_attack || type == MarchData.MarchType.monster_attack;
    }
}
