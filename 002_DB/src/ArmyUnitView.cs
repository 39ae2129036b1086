/*
 * Drives one animated troop sprite inside a march formation. Setup stores the formation data and
 * per-type missile timings, and Attack or Move decide what happens on arrival. LocalMoveTo plans a
 * two-leg path in the nested Data object, and Update plays it back frame by frame. On arrival
 * EndLocalMove either starts a randomly delayed attack, whose missile shots Update repeats at a
 * fixed interval, or returns to the walk state. Facing is kept as a raw 3D and a converted 2D
 * direction; the 2D one drives the animator integers and the sign of the x scale.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using March;

public class ArmyUnitView : MonoBehaviour{
    public const string TROOP_ANIMATION_DIR_X = "x";
    public const string TROOP_ANIMATION_DIR_Y = "y";

    /// <summary>
    /// Per-unit movement and attack state, read by the view and its subclasses. CalcData must run
    /// before CalcTimeNow because the schedule uses durationTime.
    /// </summary>
    public class Data{
        public const float MISSLE_LAST_STEP_TIME = 0.8f;
        private const float LOCAL_MOVE_SPEED = 0.7f;
        /// <summary>
        /// At 0.7 units per second a leg of length L takes L * (1 / 0.7) seconds; keeping the
        /// reciprocal lets the path math multiply instead of divide.
        /// </summary>
        private const float ONE_OVER_LOCAL_MOVE_SPEED = 1 / LOCAL_MOVE_SPEED;

        public bool _isSelfMoving = false;
        public bool _isAttacking = false;
        public bool _isAttackAfterMoving = false;
        public bool _isFadeOutAfterMoving = false;

        public ArmyFormationData formationData = new ArmyFormationData();
        public MarchSystem.MissileType missileType{
            get{ return formationData.missileType; }
        }
        public Vector3 startLocalPosition;
        public Vector3 endLocalPosition;
        public Vector3 actionCenterLocalPosition;
        public float startSelfMovingTime;
        public float endSelfMovingTime;

        public float durationTime;
        public float rotateProgress;

        /// <summary>
        /// Starts one last-step time in the past; AttackAnim overwrites it before Update can fire
        /// any shot.
        /// </summary>
        public float missileStartTime = -MISSLE_LAST_STEP_TIME;

        public Vector3 rotateLocalPosition;

        /// <summary>
        /// _showPosition is the world point Update waits for the unit to pass before fading in.
        /// _dirV3 is the last direction given to Rotate, and _dirV2 is its CalcVector3 form.
        /// </summary>
        public Vector3 _showPosition;
        public Vector3 _dirV3;
        public Vector2 _dirV2;

        /// <summary>
        /// Splits the trip into start, bend and end. The bend is the end pulled back along the walk
        /// direction (start toward the action center) by 40% of the offset's projection on it.
        /// durationTime covers both legs at the fixed speed, and rotateProgress is the first leg's
        /// share of it. Example: start (0,0), end (1,1), center (0,2) gives walk dir (0,1), bend
        /// (1,0.6), legs 1.166 and 0.4, durationTime ≈ 2.24 s and rotateProgress ≈ 0.745.
        /// </summary>
        public void CalcData(Vector3 inStartLocalPosition, Vector3 inEndLocalPosition, Vector3 inActionCenterPosition) {
            startLocalPosition = inStartLocalPosition;
            endLocalPosition = inEndLocalPosition;
            actionCenterLocalPosition = inActionCenterPosition;
            rotateLocalPosition = CalcMidpoint(inStartLocalPosition, inEndLocalPosition, (inActionCenterPosition - inStartLocalPosition).normalized, 0.4f);
            durationTime = (inEndLocalPosition - rotateLocalPosition).magnitude * ONE_OVER_LOCAL_MOVE_SPEED;
            rotateProgress = (rotateLocalPosition - inStartLocalPosition).magnitude * ONE_OVER_LOCAL_MOVE_SPEED;
            durationTime += rotateProgress;
            // A zero-length trip gives 0/0 here; Update never reads rotateProgress then, because
            // the start and end times are equal.
            rotateProgress /= durationTime;
        }

        /// <summary>
        /// With a positive delay, process stays negative until startSelfMovingTime, and
        /// Vector3.Lerp clamps it so the unit holds at its start.
        /// </summary>
        public void CalcTimeNow(float delayTime){
            startSelfMovingTime = UnityEngine.Time.time + delayTime;
            endSelfMovingTime = startSelfMovingTime + durationTime;
        }
        /// <summary>
        /// Only x and y enter the projection, so the bend point keeps the target's z.
        /// </summary>
        private Vector3 CalcMidpoint(Vector3 source, Vector3 target, Vector2 walkDir, float factor = 0.7f) {
            Vector2 offsetVector = new Vector2();
            offsetVector.x = target.x - source.x;
            offsetVector.y = target.y - source.y;
            Vector3 midpoint = target;
            Vector3 offsetOnWallDir = walkDir * Vector2.Dot(offsetVector, walkDir);
            midpoint -= offsetOnWallDir * factor;
            return midpoint;
        }
    }

    public class Param{
        public Transform parentTrans;
        public int dragonIndex;
        public DB.DragonData.Tendency dragonTendency;
        public int dragonLevel;
    }

    /// <summary>
    /// Replaced by every Setup and null before the first one, which Update checks.
    /// </summary>
    protected Data _data;

    public Animator animator;
    
    void Awake() {
        isHide = true;
    }

    public bool isHide {
        get;
        private set;
    }
    /// <summary>
    /// A null formation skips both lookups, so the timings keep their -1 field defaults.
    /// </summary>
    public virtual void Setup(ArmyFormationData inFormationData, Param param){
        _data = new Data();
        _data.formationData = inFormationData;
        if (inFormationData != null) {
            MarchConfig.MissileDelayTimeMap.TryGetValue(inFormationData.type, out _missileDelayTime);
            MarchConfig.MissileLastTimeMap.TryGetValue(inFormationData.type, out _missileLastTime);
        }
    }

    /// <summary>
    /// Guarded by isHide, so repeated calls do not restart the fade tween.
    /// </summary>
    public void Hide(float delayTime = 0){
        if (!isHide) {
            isHide = true;

            _FadeOut(delayTime);
        }
    }
    /// <summary>
    /// Only records the point; Update fades the unit in once it has moved past it along _dirV3.
    /// </summary>
    public void Show(Vector3 showPosition){
        _data._showPosition = showPosition;
    }
    public void Show(float delayTime = 0){
        if (isHide) {
            isHide = false;

            _FadeIn(delayTime);
        }
    }
    
    /// <summary>
    /// Keeps the raw direction for the fade-in check in Update and passes its CalcVector3 form to
    /// the private overload.
    /// </summary>
    public virtual void Rotate(Vector3 dirV3){
        _data._dirV3 = dirV3;
        Rotate(MarchViewControler.CalcVector3(_data._dirV3));
    }

    /// <summary>
    /// The animator gets the components truncated to int. The sprite is mirrored by making the x
    /// scale negative whenever x &gt; 0, keeping its magnitude.
    /// </summary>
    private void Rotate(Vector2 dirV2){
        _data._dirV2 = dirV2;
     
        animator.SetInteger(TROOP_ANIMATION_DIR_X, (int)_data._dirV2.x);
        animator.SetInteger(TROOP_ANIMATION_DIR_Y, (int)_data._dirV2.y);
        transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x) * (_data._dirV2.x > 0 ? -1 : 1), transform.localScale.y, transform.localScale.z);

    }
    protected virtual void _FadeIn(float delayTime = 0){
        TweenAlpha.Begin(gameObject, 0.3f, 1f, delayTime);
    }
    protected virtual void _FadeOut(float delayTime = 0){
        TweenAlpha.Begin(gameObject, 0.3f, 0f, delayTime);
    }

    public virtual void SetTo(Vector3 desPos){
        transform.localPosition = desPos;
    }

    public virtual void Move(){
        MoveAnim();
        ResetScale(_data.formationData.unitDefaultScale);
    }
 
    /// <summary>
    /// Removes any running scale tween and resets the scale first. A one-second tween then moves it
    /// to the attack scale, with the x sign matching the current facing.
    /// </summary>
    public virtual void Attack(Vector3 attackLocalPosition, Vector3 attackCenter){
        _data._isAttackAfterMoving = true;
        _data._isFadeOutAfterMoving = false;
        ResetScale(_data.formationData.unitDefaultScale);
        Vector3 oldScale = Vector3.one * _data.formationData.unitAttackScale;
        oldScale.x *= _data._dirV2.x > 0 ? -1 : 1;
        TweenScale.Begin(gameObject, 1f, oldScale);
        ResetAlpha();
      
        LocalMoveTo(attackLocalPosition,attackCenter, 0);
    }

    /// <summary>
    /// CalcData must run before Rotate, which reads the new start and end. The path starts from the
    /// current local position, so a move begun mid-trip continues from where the unit stands.
    /// </summary>
    protected void LocalMoveTo(Vector3 inEndlocalPosition,Vector3 inActionCenterPosition,float delayTime = 0){
        Show(0);

        _data.CalcData(transform.localPosition, inEndlocalPosition, inActionCenterPosition);

        Rotate(_data.endLocalPosition - _data.startLocalPosition);

        _data.CalcTimeNow(delayTime);

        _data._isSelfMoving = true;
    }

    /// <summary>
    /// Stops the missile stream registered under this component's hash code, the same key Update
    /// uses when shooting.
    /// </summary>
    protected virtual void MoveAnim(){
        animator.SetBool("attack", false);

        GameEngine.Instance.marchSystem.StopMissileShoot(_data.missileType, GetHashCode());

        _data._isAttacking = false;
    }
    /// <summary>
    /// Back-dates missileStartTime so the first shot comes _missileDelayTime after now and later
    /// ones every _missileLastTime. Example: delay 0.5 and last 1.2 at time 10 give a start of 9.3,
    /// a first shot just after 10.5, then one every 1.2 s.
    /// </summary>
    protected virtual void AttackAnim(){
        animator.SetBool("attack", true);

        _data._isAttacking = true;
        _data.missileStartTime=Time.time + _missileDelayTime - _missileLastTime;
    }
     
    void Update(){
        if (_data == null) {
            return;
        }

        // Equal start and end times end the trip at once instead of dividing by zero below.
        if (_data._isSelfMoving) {
            if (Time.time > _data.endSelfMovingTime) {
                EndLocalMove();
            }else if (_data.endSelfMovingTime > _data.startSelfMovingTime) {
                // process runs from 0 to 1 over the trip. Below rotateProgress the unit is on the
                // first leg, rescaled to its own 0..1; otherwise it is on the second. Facing
                // follows the current leg every frame.
                float process = (Time.time - _data.startSelfMovingTime) / (_data.endSelfMovingTime - _data.startSelfMovingTime);
                if (process < _data.rotateProgress) {
                    transform.localPosition = Vector3.Lerp(_data.startLocalPosition, _data.rotateLocalPosition, process / _data.rotateProgress);
                    Rotate(_data.rotateLocalPosition - _data.startLocalPosition);
                }else {
                    transform.localPosition = Vector3.Lerp(_data.rotateLocalPosition, _data.endLocalPosition, (process - _data.rotateProgress) / (1 - _data.rotateProgress));
                    Rotate(_data.endLocalPosition - _data.rotateLocalPosition);
                }
            }else{
                EndLocalMove();
            }
        }

        // Each shot aims at the action center plus a fresh random jitter of up to ±0.1 in x and y.
        // The offset is added directly to the parent's world position.
        if (_data._isAttacking && _data.missileType != MarchSystem.MissileType.none) {
            if (Time.time - _data.missileStartTime > _missileLastTime) {
                _data.missileStartTime = Time.time;
                shootTargetDeltaPos.x = (UnityEngine.Random.value - 0.5f) * 0.2f;
                shootTargetDeltaPos.y = (UnityEngine.Random.value - 0.5f) * 0.2f;

                GameEngine.Instance.marchSystem.MissileShoot(_data.missileType, transform.position, transform.parent.position + _data.actionCenterLocalPosition + shootTargetDeltaPos, GetHashCode());
            }
        }

        // The dot product turns negative once the show position lies behind the unit relative to
        // _dirV3, meaning the unit has passed it.
        if (isHide && Vector3.Dot(_data._showPosition - transform.position, _data._dirV3) < 0) {//start显示
            isHide = false;
            _FadeIn();
        }
    }

    IEnumerator AttackDelay(){
        yield return new WaitForSeconds(UnityEngine.Random.value * 0.5f);
        AttackAnim();
    }
    /// <summary>
    /// Alpha is restored in both branches. An attack arrival faces the action center at attack
    /// scale; any other arrival returns to default scale and the walk state.
    /// </summary>
    private void EndLocalMove() {
        if (_data._isAttackAfterMoving) {
            ResetAlpha();
            ResetScale(_data.formationData.unitAttackScale);
            Rotate(transform.parent.position + _data.actionCenterLocalPosition - transform.position);
            // The coroutine is started by name, so it must match the AttackDelay method name.
            StartCoroutine("AttackDelay");
        } else {
            ResetAlpha();
            ResetScale(_data.formationData.unitDefaultScale);
            MoveAnim();
        }

        // Checked after the branch, so a fade-out can follow either kind of arrival.
        if (_data._isFadeOutAfterMoving) {//start隐藏
            _FadeOut();
        }
        _data._isSelfMoving = false;
    }

    #region Editor测试用
    public bool isGizmos = false;
    void OnDrawGizmos() {
        // Draws only when isGizmos is set or the name matches; it reads _data, so Setup must
        // already have run.
        if (!isGizmos && !name.Contains("class_cavalry_106")) { return; }
        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.parent.position + _data.actionCenterLocalPosition, transform.position);

        Gizmos.DrawLine(transform.parent.position + _data.startLocalPosition, transform.parent.position + _data.endLocalPosition);
        Gizmos.color = Color.green;
        Gizmos.DrawLine(transform.parent.position + _data.startLocalPosition, transform.parent.position + _data.rotateLocalPosition);
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(transform.parent.position + _data.rotateLocalPosition, transform.parent.position + _data.endLocalPosition);

        Gizmos.color = Color.cyan;
        Gizmos.DrawLine(transform.position, transform.parent.position + _data.actionCenterLocalPosition + shootTargetDeltaPos);

        Gizmos.color = Color.red;
        Gizmos.DrawSphere(transform.parent.position, 0.1f);
        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(transform.parent.position + _data.actionCenterLocalPosition, 0.1f);
    }

    /// <summary>
    /// Holds the last shot's jitter, which the cyan gizmo line also uses.
    /// </summary>
    [SerializeField]
    public Vector3 shootTargetDeltaPos = Vector3.zero;

    /// <summary>
    /// Per-type timings filled by Setup; AttackAnim and Update read them.
    /// </summary>
    private float _missileDelayTime = -1;
    private float _missileLastTime = -1;
    #endregion

    /// <summary>
    /// Removes the scale tween first so it cannot overwrite the new scale; the x sign follows the
    /// current facing.
    /// </summary>
    protected virtual void ResetScale(float scaleFactor) {
        Destroy(GetComponent<TweenScale>());
        Vector3 defaultScale = Vector3.one * scaleFactor;
        defaultScale.x *= _data._dirV2.x > 0 ? -1 : 1;
        transform.localScale = defaultScale;
    }

    /// <summary>
    /// Expects a SpriteRenderer on this object. The alpha tween is removed first so a running fade
    /// cannot lower alpha again.
    /// </summary>
    protected virtual void ResetAlpha(){
        Destroy(GetComponent<TweenAlpha>());
        SpriteRenderer sr = GetComponent<SpriteRenderer>();
        Color color = sr.color;
        color.a = 1;
        sr.color = color;
    }

    public virtual void SetRenderer(int order, string layer){
        SpriteRenderer sr = gameObject.GetComponent<SpriteRenderer>();
        if (sr != null) {
            sr.sortingOrder = order;
            sr.sortingLayerName = layer;
        }
    }

    /// <summary>
    /// Stops a pending AttackDelay and this unit's missile stream.
    /// </summary>
    public virtual void Dispose(){
        StopAllCoroutines();
        GameEngine.Instance.marchSystem.StopMissileShoot(_data.missileType, GetHashCode());
    }
}
