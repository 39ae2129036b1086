/*
 * Singleton that batches reward-collection requests and turns each frame's requests into one
 * RewardsCollectionAnimationClip. Callers fill items or Ress, or pass XP and power amounts, then
 * call the matching Collect method, which only sets flags. LateUpdate then builds a child clip,
 * hands over the data, staggers the Begin coroutines by gapTime and schedules the clip's removal.
 * The clip reads the layout points, gaps and durations here while it plays.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UI;
using Logic;

public class RewardsCollectionAnimator : MonoBehaviour
{
    private const string collectPrefab = "Prefab/UI/Common/RewardsCollection";

    public Transform itemsRoot;
    public Transform xpRoot;
    public Transform powerRoot;
    public Transform resRoot;

    public Transform itemsEnd;
    public Transform xpEnd;
    public Transform powerEnd;
    public Transform resEnd;

    public float spreadTime = 1f;
    public float holdTime = .5f;
    public float foldTime = 1f;

    public float delayTime = .2f;

    public float flyTime = 0.2f;

    public GameObject blocker;

    [HideInInspector]
    public List<ItemRewardInfo.Data> items = new List<ItemRewardInfo.Data>();
    [HideInInspector]
    public List<ResRewardsInfo.Data> Ress = new List<ResRewardsInfo.Data>(5);

    public int maxnuminoneline = 4;

    public float gapTime = 2; //动画间隔时间
    public float itemGapX = 300;
    public float itemGapY = 300;
    public float resGapX = 300;
    public float resGapY = 300;

    private static RewardsCollectionAnimator _instance;
    private bool needBlocker;

    private int mXP;
    private int mPower;

    /// <summary>
    /// Created on first access by loading the RewardsCollection prefab and copying it under the UI
    /// overlay camera; the blocker starts hidden.
    /// </summary>
    public static RewardsCollectionAnimator Instance
    {
        get
        {
            if (null == _instance)
            {
                UnityEngine.Object go = AssetManager.Instance.HandyLoad(collectPrefab, null);
                _instance = Utils.DuplicateGOB(go as GameObject, UIManager.inst.ui2DOverlayCamera.transform).GetComponent<RewardsCollectionAnimator>();
                _instance.blocker.SetActive(false);
                if (null == _instance)
                    throw new System.ArgumentException("RewardsCollectionAnimator hasn't been created yet.");
            }

            return _instance;
        }
    }

    /// <summary>
    /// Empties the pending lists only; flags already set by Collect calls stay set.
    /// </summary>
    public void Clear()
    {
        this.items.Clear();
        this.Ress.Clear();
    }

    private bool canLateUpdate = false;
    private bool needCollectItem = false;
    private bool needCollectXP = false;
    private bool needCollectPower = false;
    private bool needCollectRes = false;
    /// <summary>
    /// Runs the batched requests once. Several Collect calls in one frame share a single clip and
    /// the blocker setting from the last call.
    /// </summary>
    public void LateUpdate()
    {
        if (this.canLateUpdate == false)
            return;

        this.canLateUpdate = false;
        GameObject go = new GameObject("messi");
        go.transform.parent = this.transform;
        go.transform.localScale = Vector3.one;
        RewardsCollectionAnimationClip clip = go.AddComponent<RewardsCollectionAnimationClip>();
        // OnClipFinished destroys the clip object and hides the blocker.
        clip.onAllCollectFinished += this.OnClipFinished;
        this.blocker.SetActive(this.needBlocker);

        int times = 0;
        if (this.needCollectXP)
        {
            clip.mXP = this.mXP;
            // XP and power start at once but still count toward times, which pushes back the kinds
            // that follow.
            clip.StartCoroutine(clip.BeginCollectXP(0));
            ++times;
            this.needCollectXP = false;
        }

        if (this.needCollectPower)
        {
            clip.mPower = this.mPower;
            clip.StartCoroutine(clip.BeginCollectPower(0));
            ++times;
            this.needCollectPower = false;
        }

        if (this.needCollectItem)
        {
            // The clip takes this list and clears it later, so a new list is kept for requests
            // that arrive in the meantime.
            clip.items = this.items;
            // Example: with gapTime 2, XP, items and resources start at 0, 2 and 4 seconds.
            clip.StartCoroutine(clip.BeginCollectItem(this.gapTime * times));
            ++times;
            this.needCollectItem = false;
            this.items = new List<ItemRewardInfo.Data>();
        }

        if (this.needCollectRes)
        {
            clip.Ress = this.Ress;
            clip.StartCoroutine(clip.BeginCollectRes(this.gapTime * times));
            ++times;
            this.needCollectRes = false;
            this.Ress = new List<ResRewardsInfo.Data>();
        }

        // Continuing the example, times is 3, so with the default durations the clip is removed
        // after (3-1)*2 + 1 + 0.5 + 1 + 0.5 = 7 seconds.
        float leftTime = (times - 1) * this.gapTime + this.spreadTime + this.holdTime + this.foldTime + 0.5f;
        clip.StartCoroutine(clip.InvokeFinishCallback(leftTime));
    }

    private void OnClipFinished(GameObject tar)
    {
        tar.transform.parent = null;
        GameObject.Destroy(tar);
        this.blocker.SetActive(false);
    }

    public bool NeedBlocker { get { return this.needBlocker; } }

    /// <summary>
    /// Does nothing when no items are queued, so add to items first.
    /// </summary>
    public void CollectItems(bool showBlocker = true)
    {
        if (this.items.Count == 0)
            return;

        this.canLateUpdate = true;
        this.needCollectItem = true;
        this.needBlocker = showBlocker;
    }

    /// <summary>
    /// Zero is ignored. A second call before LateUpdate replaces the amount rather than adding to
    /// it.
    /// </summary>
    public void CollectXP(int xp, bool showBlocker = true)
    {     
        if (xp == 0)
            return;

        this.mXP = xp;
        this.canLateUpdate = true;
        this.needCollectXP = true;
        this.needBlocker = showBlocker;      
    }

    public void CollectPower(int power, bool showBlocker = true)
    {
        if (power == 0)
            return;

        this.mPower = power;
        this.canLateUpdate = true;
        this.needCollectPower = true;
        this.needBlocker = showBlocker;
    }

    public void CollectResource(bool showBlocker = true)
    {
        if (this.Ress.Count == 0)
            return;

        this.canLateUpdate = true;
        this.needCollectRes = true;
        this.needBlocker = showBlocker;
    }

    /// <summary>
    /// Maps a resource name to reward data with the same count. Keys are matched exactly and
    /// case-sensitively, and any other key gives null.
    /// </summary>
    internal ResRewardsInfo.Data GetRRID(KeyValuePair<string, int> sd)
    {
        if ("food" == sd.Key)
            return new ResRewardsInfo.Data() { count = sd.Value, rt = ResRewardsInfo.ResType.Food};
        if ("wood" == sd.Key)
            return new ResRewardsInfo.Data() { count = sd.Value, rt = ResRewardsInfo.ResType.Wood };
        if ("ore" == sd.Key)
            return new ResRewardsInfo.Data() { count = sd.Value, rt = ResRewardsInfo.ResType.Ore };
        if ("silver" == sd.Key)
            return new ResRewardsInfo.Data() { count = sd.Value, rt = ResRewardsInfo.ResType.Silver };
        if ("steel" == sd.Key)
            return new ResRewardsInfo.Data() { count = sd.Value, rt = ResRewardsInfo.ResType.Steel };

        return null;
    }
}
