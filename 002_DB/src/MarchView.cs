/*
 * Base view for a march drawn as one animated model. Init calls CreateModel only once. CreateModel
 * instantiates the prefab from CreateModelFromResource, scales it to 0.3 and picks up its Animator
 * and optional TweenAlpha. Showing and hiding play that tween forward or back, or toggle the
 * object when there is none. The animator gets integer direction parameters and a bool whose name
 * only Setup assigns.
 */
using UnityEngine;

public class MarchView : MonoBehaviour{
    protected const string ROTATE_DIR_X = "x";
    protected const string ROTATE_DIR_Y = "y";

    protected MarchViewControler.Data data;

    protected Transform _trans;
    protected Animator animator;
    protected TweenAlpha fadeTween;

    /// <summary>
    /// Empty until Setup sets it to "attack"; Move and Action use it as the animator bool name.
    /// </summary>
    protected string ACTION_COMMANDER = string.Empty;

    public bool isInited { get; private set; }

    [SerializeField]
    public bool isShow { get; private set; }
    public bool isHide { get { return !isShow; } }

    public void Init(){
        if (!isInited) {
            CreateModel();

            isInited = true;
        }
    }

    public virtual void CreateModel() {
        GameObject aGameObject = CreateModelFromResource();
        _trans = transform;
        aGameObject.transform.parent = transform;
        aGameObject.transform.localPosition = Vector3.zero;
        aGameObject.transform.localScale = Vector3.one * 0.3f;
        animator = aGameObject.GetComponent<Animator>();
        fadeTween = aGameObject.GetComponent<TweenAlpha>();

        isShow = false;

        Renderer sr = aGameObject.GetComponentInChildren<Renderer>();
        if (sr != null) {
            // Forces the model onto the March layer at order 29999.
            sr.sortingOrder = 29999;
            sr.sortingLayerName = "March";
        }
    }
    public virtual GameObject CreateModelFromResource(){
        return Object.Instantiate(AssetManager.Instance.HandyLoad("Prefab/TroopModels/Scout_Walk", null)) as GameObject;
    }

    public virtual void Show() {
        FadeIn(Vector3.zero,0 ,true);
    }
    public virtual void Hide(){
        FadeOut(0,true);
    }

    public virtual void FadeIn(Vector3 showPosition,float delayTime = 0, bool isDisplayByLine = true){
        if (fadeTween != null) {
            fadeTween.delay = 0;
            fadeTween.PlayForward();
        }else {
            _trans.gameObject.SetActive(true);
        }
        isShow = true;
    }
    public virtual void FadeOut(float delayTime = 0, bool isDisplayByLine = true){
        if (fadeTween != null) {
            fadeTween.delay = 0;
            fadeTween.PlayReverse();
        }else {
            _trans.gameObject.SetActive(false);
        }
        isShow = false;
    }

    /// <summary>
    /// Returns 1 as this view's length; ArmyView overrides it to return the summed formation
    /// lengths.
    /// </summary>
    public virtual float Setup(MarchViewControler.Data troopData, bool setImd) {
        data = troopData;
        ACTION_COMMANDER = "attack";
        return 1;
    }

    /// <summary>
    /// Mirrors this view's own transform, not the child model, when the 2D x is positive, and only
    /// when an animator exists.
    /// </summary>
    public virtual void Rotate(Vector3 dir){
        Vector2 _dirV2 = MarchViewControler.CalcVector3(dir);
        if (animator != null) {
            _trans.gameObject.SetActive(true);
            _trans.localScale = new Vector3(Mathf.Abs(_trans.localScale.x) * (_dirV2.x > 0 ? -1 : 1), _trans.localScale.y, _trans.localScale.z);
            animator.SetInteger(ROTATE_DIR_X, (int)_dirV2.x);
            animator.SetInteger(ROTATE_DIR_Y, (int)_dirV2.y);
        }
    }

    public virtual void Move(){
        _trans.gameObject.SetActive(true);

        if (animator != null) {
            animator.SetBool(ACTION_COMMANDER, false);
        }
    }
    public virtual void EndMove()
    {
        _trans.gameObject.SetActive(true);
        if (gameObject.activeSelf && animator != null) {
            animator.SetInteger(ROTATE_DIR_X, 0);
            animator.SetInteger(ROTATE_DIR_Y, 0);
        }
    }

    public virtual void Action(int actionIndex, Vector3 deltaPos, float radius = 1){
        if (gameObject.activeSelf && animator != null) {
            animator.SetBool(ACTION_COMMANDER, true);
        }
    }
    public virtual void Dispose() {

    }
}
