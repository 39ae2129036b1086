/*
 * Plays one batch of reward animations. Items and resources spread from a root into a grid and
 * then fold to an end point, while the XP and power labels stay in place and send a flying effect
 * to their end point. Each Begin coroutine waits its delay, loads its prefab asynchronously and
 * starts the matching Play coroutine only if the load succeeds. Layout and timing come from the
 * RewardsCollectionAnimator singleton, which fills the data fields before calling Begin. Each kind
 * raises its own finish action, and InvokeFinishCallback raises onAllCollectFinished after a fixed
 * wait.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Logic;
using UI;

public class RewardsCollectionAnimationClip : MonoBehaviour
{
    private const string itemPrefab = "Prefab/UI/Common/CollectedItem";
    private const string xpPrefab = "Prefab/UI/Common/CollectedXP";
    private const string powerPrefab = "Prefab/UI/Common/CollectedPower";

    private const string resPrefab = "Prefab/UI/Common/CollectedResource";

    /// <summary>
    /// Set by the animator before BeginCollectXP or BeginCollectPower; the value is read only when
    /// the load callback runs.
    /// </summary>
    public int mXP;
    internal int mPower;

    /// <summary>
    /// Filled by the animator. The item coroutine clears this list and sets it to null when it is
    /// done, so a clip plays its items only once.
    /// </summary>
    [HideInInspector]
    public List<ItemRewardInfo.Data> items;
    /// <summary>
    /// Grid slots written by ArrangePositionMode2 and indexed in step with items; itemsGO holds the
    /// spawned copies in the same order.
    /// </summary>
    private List<Vector3> itemsPos = new List<Vector3>();
    private List<GameObject> itemsGO = new List<GameObject>();
    [HideInInspector]
    public List<ResRewardsInfo.Data> Ress;
    private List<Vector3> ressPos = new List<Vector3>(5);
    private List<GameObject> ressGO = new List<GameObject>(5);

    #region MyRegion  
    public System.Action onItemCollectFinished;
    public System.Action onXPCollectFinished;
    public System.Action onPowerCollectFinished;
    public System.Action onResCollectFinished;
    public System.Action<GameObject> onAllCollectFinished;

    /// <summary>
    /// The animator computes the wait to cover the last staggered animation. onAllCollectFinished
    /// fires on this timer whether or not each kind has raised its own finish action.
    /// </summary>
    public IEnumerator InvokeFinishCallback(float time)
    {
        yield return new WaitForSeconds(time);
        AssetManager.Instance.UnLoadAsset(itemPrefab, onFinish: this.CollectItemCallback());
        AssetManager.Instance.UnLoadAsset(xpPrefab, onFinish: this.CollectXPCallback());
        AssetManager.Instance.UnLoadAsset(resPrefab, onFinish: this.CollectResCallback());
        if (this.onAllCollectFinished != null)
            this.onAllCollectFinished(this.gameObject);
    }

    /// <summary>
    /// 开始收集物品
    /// </summary>
    public IEnumerator BeginCollectItem(float time)
    {
        yield return new WaitForSeconds(time);
        // The animation does not start here; it starts from the callback once the prefab is ready.
        AssetManager.Instance.LoadAsync(prefabPath: itemPrefab, onFinish: this.CollectItemCallback());
    }

    private System.Action<Object, bool> CollectItemCallback()
    {
        // ret is the load result. If the load fails, the items never animate and
        // onItemCollectFinished is never raised.
        return (obj, ret) =>
        {
            if (ret)
            {
                this.CalculateItemsPosition();
                this.StartCoroutine(this.PlayItemCollectionAnimation(obj));
            }
        };
    }

    private void CalculateItemsPosition()
    {
        // Lays out items.Count slots from itemsRoot's local position, using the item gaps and the
        // per-row limit, and writes them into itemsPos through ref.
        Utils.ArrangePositionMode2(RewardsCollectionAnimator.Instance.itemsRoot.transform.localPosition, this.items.Count, RewardsCollectionAnimator.Instance.itemGapX, RewardsCollectionAnimator.Instance.itemGapY, ref this.itemsPos, RewardsCollectionAnimator.Instance.maxnuminoneline);
    }

    private IEnumerator PlayItemCollectionAnimation(Object obj)
    {
        for (int i = 0; i < this.items.Count; ++i)
        {
            // The copies are parented to the clip's parent, which is the animator object, and the
            // tweens below move them in that parent's local space.
            GameObject go = Utils.DuplicateGOB(obj as GameObject, this.transform.parent);
            // Particles inside each copy are played only when the current batch asked for the
            // blocker.
            if (RewardsCollectionAnimator.Instance.NeedBlocker)
            {
                var pss = go.GetComponentsInChildren<ParticleSystem>();
                foreach (var ps in pss)
                    ps.Play();
            }
            go.GetComponent<ItemRewardInfo>().SeedData(this.items[i]);
            go.GetComponent<Animator>().Play("spread");
            this.itemsGO.Add(go);
            // Moves each copy linearly to its grid slot over spreadTime. itemsPos must hold at
            // least items.Count entries.
            Hashtable param = iTween.Hash("position", this.itemsPos[i], "time", RewardsCollectionAnimator.Instance.spreadTime, "easetype", iTween.EaseType.linear, "islocal", true);
            iTween.MoveTo(go, param);
        }

        // Waits out the spread and the hold before folding.
        yield return new WaitForSeconds(RewardsCollectionAnimator.Instance.spreadTime + RewardsCollectionAnimator.Instance.holdTime);

        for (int i = 0; i < this.items.Count; ++i)
        {
            // easeInBack pulls each copy back slightly before it speeds toward itemsEnd over
            // foldTime.
            Hashtable param = iTween.Hash("position", RewardsCollectionAnimator.Instance.itemsEnd.localPosition, "time", RewardsCollectionAnimator.Instance.foldTime, "easetype", iTween.EaseType.easeInBack, "islocal", true);
            iTween.MoveTo(this.itemsGO[i], param);
            this.itemsGO[i].GetComponent<Animator>().Play("fold");
        }

        yield return new WaitForSeconds(RewardsCollectionAnimator.Instance.foldTime);
        foreach (var go in itemsGO)
        {
            // Detaching takes the copy out of the animator's hierarchy at once, while Destroy
            // itself completes at the end of the frame.
            go.transform.parent = null;
            GameObject.Destroy(go);
        }

        itemsGO.Clear();
        // Clearing and nulling affects only the list this clip was given, because the animator
        // keeps a new list for itself.
        items.Clear();
        items = null;
        this.itemsPos.Clear();
        if (this.onItemCollectFinished != null)
            this.onItemCollectFinished();
    }

    public IEnumerator BeginCollectXP(float time)
    {
        yield return new WaitForSeconds(time);
        AssetManager.Instance.LoadAsync(prefabPath: xpPrefab, onFinish: this.CollectXPCallback());
    }

    private System.Action<Object, bool> CollectXPCallback()
    {
        return (obj, ret) =>
        {
            if (ret)
            {
                // mXP is read at this point, when the load finishes, not when BeginCollectXP
                // started.
                this.StartCoroutine(this.PlayXPCollectionAnimation(obj, mXP));
            }
        };
    }

    private IEnumerator PlayXPCollectionAnimation(Object obj, int xp)
    {
        GameObject go = Utils.DuplicateGOB(obj as GameObject, this.transform.parent);
        // Shows the amount with a plus sign; for example, 150 becomes "+150".
        go.GetComponentInChildren<UILabel>().text = "+" + xp;
        go.transform.localPosition = RewardsCollectionAnimator.Instance.xpRoot.transform.localPosition;
        // Holds the label for spreadTime plus holdTime, the same span items spend spreading and
        // holding.
        yield return new WaitForSeconds(RewardsCollectionAnimator.Instance.spreadTime + RewardsCollectionAnimator.Instance.holdTime);
        Hashtable param = iTween.Hash("position", RewardsCollectionAnimator.Instance.xpEnd.localPosition, "time", RewardsCollectionAnimator.Instance.flyTime, "easetype", iTween.EaseType.linear, "islocal", true);
        go.GetComponent<Animator>().Play("fold");
        // The returned handle is used both to look up the fly effect and, later, to delete it.
        long flySfx = VfxManager.Instance.CreateAndPlay("Prefab/VFX/fx_EXP_fly", this.transform);
        IVfx vfx = VfxManager.Instance.Get(flySfx);
        // The effect starts at the label. Only the effect flies to xpEnd over flyTime; the label
        // stays where it is and plays its fold animation.
        vfx.gameObject.transform.localPosition = go.transform.localPosition;
        iTween.MoveTo(vfx.gameObject, param);
        yield return new WaitForSeconds(RewardsCollectionAnimator.Instance.flyTime);
        go.transform.parent = null;
        GameObject.Destroy(go);
        // Removes any iTween left on the effect object before the effect is deleted through
        // VfxManager.
        iTween it = vfx.gameObject.GetComponent<iTween>();
        if (null != it)
            GameObject.Destroy(it);
        VfxManager.Instance.Delete(flySfx);
        if (this.onXPCollectFinished != null)
            this.onXPCollectFinished();
    }

    public IEnumerator BeginCollectPower(float time)
    {
        yield return new WaitForSeconds(time);
        AssetManager.Instance.LoadAsync(prefabPath: powerPrefab, onFinish: this.CollectPowerCallback());
    }

    private System.Action<Object, bool> CollectPowerCallback()
    {
        return (obj, ret) =>
        {
            if (ret)
            {
                this.StartCoroutine(this.PlayPowerCollectionAnimation(obj, mPower));
            }
        };
    }

    /// <summary>
    /// Same sequence as the XP animation, using the power label, the power fly effect and powerEnd.
    /// The hero mini dialog's animation plays before the finish action.
    /// </summary>
    private IEnumerator PlayPowerCollectionAnimation(Object obj, int power)
    {
        GameObject go = Utils.DuplicateGOB(obj as GameObject, this.transform.parent);
        go.GetComponentInChildren<UILabel>().text = "+" + power;
        go.transform.localPosition = RewardsCollectionAnimator.Instance.powerRoot.transform.localPosition;
        yield return new WaitForSeconds(RewardsCollectionAnimator.Instance.spreadTime + RewardsCollectionAnimator.Instance.holdTime);
        Hashtable param = iTween.Hash("position", RewardsCollectionAnimator.Instance.powerEnd.localPosition, "time", RewardsCollectionAnimator.Instance.flyTime, "easetype", iTween.EaseType.linear, "islocal", true);
        go.GetComponent<Animator>().Play("fold");
        long flySfx = VfxManager.Instance.CreateAndPlay("Prefab/VFX/fx_power_fly", this.transform);
        IVfx vfx = VfxManager.Instance.Get(flySfx);
        vfx.gameObject.transform.localPosition = go.transform.localPosition;
        iTween.MoveTo(vfx.gameObject, param);
        yield return new WaitForSeconds(RewardsCollectionAnimator.Instance.flyTime);
        go.transform.parent = null;
        GameObject.Destroy(go);
        iTween it = vfx.gameObject.GetComponent<iTween>();
        if (null != it)
            GameObject.Destroy(it);
        VfxManager.Instance.Delete(flySfx);
        UIManager.inst.publicHUD.heroMiniDlg.PlayAnimation();
        if (this.onPowerCollectFinished != null)
            this.onPowerCollectFinished();
    }

    public IEnumerator BeginCollectRes(float time)
    {
        yield return new WaitForSeconds(time);
        AssetManager.Instance.LoadAsync(prefabPath: resPrefab, onFinish: this.CollectResCallback());
    }

    private System.Action<Object, bool> CollectResCallback()
    {
        return (obj, ret) =>
        {
            if (ret)
            {
                // Positions are recomputed on each successful load, from resRoot and using the
                // resource gaps.
                this.CalculateRessPosition();
                this.StartCoroutine(this.PlayResCollectionAnimation(obj));
            }
        };
    }

    private void CalculateRessPosition()
    {
        Utils.ArrangePositionMode2(RewardsCollectionAnimator.Instance.resRoot.transform.localPosition,
            this.Ress.Count,
            RewardsCollectionAnimator.Instance.resGapX,
            RewardsCollectionAnimator.Instance.resGapY,
            ref this.ressPos,
            RewardsCollectionAnimator.Instance.maxnuminoneline);
    }

    /// <summary>
    /// Resource version of the item animation: copies spread to their ressPos slots, hold, fold to
    /// resEnd, and are then destroyed, after which this clip's lists are cleared. Unlike the item
    /// animation, this one never plays particles.
    /// </summary>
    private IEnumerator PlayResCollectionAnimation(Object obj)
    {
        for (int i = 0; i < this.Ress.Count; ++i)
        {
            GameObject go = Utils.DuplicateGOB(obj as GameObject, this.transform.parent);
            go.GetComponent<ResRewardsInfo>().SeedData(this.Ress[i]);
            go.GetComponent<Animator>().Play("spread");
            this.ressGO.Add(go);
            Hashtable param = iTween.Hash("position", this.ressPos[i], "time", RewardsCollectionAnimator.Instance.spreadTime, "easetype", iTween.EaseType.linear, "islocal", true);
            iTween.MoveTo(go, param);
        }

        yield return new WaitForSeconds(RewardsCollectionAnimator.Instance.spreadTime + RewardsCollectionAnimator.Instance.holdTime);

        for (int i = 0; i < this.Ress.Count; ++i)
        {
            Hashtable param = iTween.Hash(
                "position", RewardsCollectionAnimator.Instance.resEnd.localPosition
                , "time", RewardsCollectionAnimator.Instance.foldTime
                , "easetype", iTween.EaseType.easeInBack
                , "islocal", true);
            iTween.MoveTo(this.ressGO[i], param);
            this.ressGO[i].GetComponent<Animator>().Play("fold");
        }

        yield return new WaitForSeconds(RewardsCollectionAnimator.Instance.foldTime);
        foreach (var go in this.ressGO)
        {
            go.transform.parent = null;
            GameObject.Destroy(go);
        }

        this.ressGO.Clear();
        Ress.Clear();
        Ress = null;
        this.ressPos.Clear();
        if (this.onResCollectFinished != null)
            this.onResCollectFinished();
    }
    #endregion
} 
