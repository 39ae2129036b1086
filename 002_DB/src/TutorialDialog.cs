/*
 * Runs one tutorial step at a time for TutorialManager. Setting Data through Open either starts
 * the step at once (mode 0) or clears curTarget, so OnUpdate polls on each Oscillator secondEvent
 * until the named parent object shows. Init then builds either an NPC panel from a loaded prefab
 * or a click group whose arrow, pulsing mask and trigger area Update keeps over the target every
 * frame. A click closes the step, with an alpha fade for NPC panels. Close saves the next pipeline
 * entry as progress and calls onFinished, which TutorialManager uses to advance its queue. A
 * target that never appears marks the pipeline finished and terminates the tutorial, and so does a
 * missing farm.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class TutorialDialog : MonoBehaviour,ITutorial {

    /// <summary>
    /// Cast from Data.mode in Init: 0 is NPC, which the Data setter starts immediately, and 1 is
    /// CLICK.
    /// </summary>
    public enum Mode{
        NPC,
        CLICK
    }

    public class Parameter{
        public TutorialData td;
    }

    public Action onFinished{get;set;}
    public UIWidget clickTriger;
    public GameObject arrow;
    public UI2DSprite mask;
    private const string path = "Prefab/UI/Dialogs/Tutorial/";

    public GameObject npcGroup;
    public GameObject clickGroup;

    /// <summary>
    /// curTarget is the object the click group is laid over. Null means OnUpdate is still searching
    /// for Data.parent and Update does nothing.
    /// </summary>
    private Mode curMode;
    private Transform curTarget;
    /// <summary>
    /// Extra pixels added to the mask's width and height at the peak of the pulse.
    /// </summary>
    public int scalesize = 30;
    public float scaletime = 0.5f;

    /// <summary>
    /// Counts secondEvent ticks in which the parent was not showing; it resets to 0 once the parent
    /// shows.
    /// </summary>
    private int timer;
    private TutorialData _data ;
    private Vector3 cacheHeadPos = Vector3.zero;
    private Vector3 cacheBottomPos = Vector3.zero;
    public float npcmovetime = 1f;
    public const string talkmode = "TalkMode";
    public const string infomode = "InfoMode";

    private void Awake() {
        Oscillator.Instance.secondEvent += OnUpdate;
        // Starts non-null so OnUpdate does not poll until the Data setter clears it for a non-NPC
        // step.
        curTarget = transform;
    }

    private void OnDestroy()
    {
        // Removes the handler added in Awake so the Oscillator event no longer calls into this
        // destroyed dialog.
        Oscillator.Instance.secondEvent -= OnUpdate;
    }

    private void Init(float time){
        curMode = (Mode)(Data.mode);
        if(curMode == Mode.NPC){
            npcGroup.SetActive(true);
            clickGroup.SetActive(false);
            // The loop runs from the last child because each child is detached, which shifts the
            // later indices. Detaching matters because Destroy only takes effect later, and the
            // new NPC object must be the group's only child.
            for(int i = npcGroup.transform.childCount - 1;i >= 0; i--){
                Transform trans = npcGroup.transform.GetChild(i);
                trans.parent = null;
                trans.gameObject.SetActive(false);
                UnityEngine.Object.Destroy(trans.gameObject);
            }
            GameObject thisNPCObject = null;
            System.Object param = null;
            // npcmode 1 loads the info prefab and seeds it with null. Any other value loads the
            // talk prefab and seeds it with npcText.
            switch (Data.npcmode)
            {
                case 1:
                        GameObject npcInfo = AssetManager.Instance.HandyLoad(path + infomode, null) as GameObject;
                        thisNPCObject = Utils.DuplicateGOB(npcInfo, npcGroup.transform);
                    break;

                default:
                        GameObject npcTalk = AssetManager.Instance.HandyLoad(path + talkmode, null) as GameObject;
                        thisNPCObject = Utils.DuplicateGOB(npcTalk, npcGroup.transform);
                        param = Data.npcText;
                    break;
            }
           thisNPCObject.GetComponent<INPCMode>().SeedData(param);

            // Resets every widget to full alpha, since closing the previous NPC step faded them to
            // 0.
            NPCGroupFadeout(1);
        }
        else if(curMode == Mode.CLICK){
            npcGroup.SetActive(false);
            clickGroup.SetActive(true);
            arrow.transform.localPosition = Data.arrowPos;
            arrow.transform.localRotation = Data.arrowRot;
            arrow.transform.localScale 	  = Data.arrowScale;
            mask.width = (int)Data.maskSize.x;
            mask.height = (int)Data.maskSize.y;
            // Ping-pong spring tween from 0 to scalesize, fed to ScaleAnimation. With maskSize
            // (100,60) and scalesize 30, the mask swings between 100x60 and 130x90 until Close
            // stops it.
            Hashtable _ht = iTween.Hash("from",0, "to",scalesize,"time",scaletime,"easetype",iTween.EaseType.spring,"looptype",iTween.LoopType.pingPong,"onupdate","ScaleAnimation");
            iTween.ValueTo(gameObject, _ht);

            NGUIMath.OverlayPosition(clickGroup.transform,curTarget);

            Vector3 pos = clickGroup.transform.localPosition;
            pos.z = -1;
            clickGroup.transform.localPosition = pos;

            this.clickTriger.transform.localPosition = Data.ctPos;
            this.clickTriger.width = (int)Data.ctSize.x;
            this.clickTriger.height = (int)Data.ctSize.y;
            // Makes the trigger's collider match the width and height just set.
            this.clickTriger.ResizeCollider();
        }
    }

    private void OnUpdate(int delta)
    {
        // Polling runs only while the target is unknown.
        if (null != curTarget)
        {
            return;
        }

        GameObject parentObj = GameObject.Find(Data.parent);

        bool show = false;
        if (null != parentObj)
        {
            // For a parent path containing "PublicHUD", visibility comes from the HUD's own IsShow
            // flag rather than from activeInHierarchy.
            if (Data.parent.Contains("PublicHUD"))
            {
                show = UI.UIManager.inst.publicHUD.IsShow;
            }
            else
            {
                show = parentObj.activeInHierarchy;
            }
        }

        if (show)
        {
            timer = 0;
            curTarget = parentObj.transform;
            BeginAnimations();
        }
        else
        {
            ++timer;
            //force time out, any reason, skip this tutorial
            if (timer > 7)
            {
                ForceSkipProcess();
                TutorialManager.Instance.Terminate();
            }
        }
    }

    private void Update() {
        if (null == curTarget)
        {
            return;
        }

        if (curMode == Mode.CLICK) {
            // Repeated every frame so the arrow and mask follow the target when it or the camera
            // moves.
            NGUIMath.OverlayPosition(clickGroup.transform,curTarget);
            Vector3 pos = clickGroup.transform.localPosition;
            pos.z = -1;
            clickGroup.transform.localPosition = pos;
        }
    }

    private void ScaleAnimation(float value){
        // The pulse value is added to the base size each tween update, so the mask grows and
        // shrinks around maskSize.
        mask.width = (int)(Data.maskSize.x + value);
        mask.height = (int)(Data.maskSize.y + value);
    }

    private void UglyHardCode()
    {
        // Only this named step uses the farm search below; the other steps use the OnUpdate
        // polling.
        if ("Tutorial_kingdom.3" == Data.name)
        {
            StartCoroutine(BeginKingdom5());
        }
    }

    IEnumerator BeginKingdom5()
    {
        // Waits frame by frame until the game is in PVP mode.
        while (GameEngine.GameMode.PVPMode != GameEngine.Instance.CurrentGameMode)
        {
            yield return null;
        }
        //find nearest farm to player
        Coordinate cor = PlayerData.inst.playerCityData.cityLocation;
        TileData td = PVPMapData.Instance.GetSingleNearFarm(cor);
        if (null != td)
        {
            PVPSystem.inst.Map.GotoLocation(td.Location, false);

            //wait till tile view ready
            while (null == td.TileView.TileAsset)
            {
                yield return null;
            }
            curTarget = td.TileView.TileAsset.transform;
            // Calls Init directly, skipping BeginAnimations and its camera move.
            Init(0);
        }
        else
        {
            Debug.LogError("can not find farm!!!");

            ForceSkipProcess();
            TutorialManager.Instance.Terminate();
        }
    }

    private void RemoveHardCodeDelegate()
    {

    }

    //Called on clickTriger trigered 
    public void OnTrigerClicked(){

        bool autoClosedialog = false;
        TutorialManager.Instance.ActiveTutorialLayer(false);
        // The tutorial layer is off here, so the raycast uses the cameras' normal masks and finds
        // the UI under the touch.
        if(UICamera.Raycast(UICamera.currentTouch.pos)){
            UICamera.hoveredObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            var trig = UICamera.hoveredObject.GetComponent<UIEventTrigger>();
            if (null != trig && null != trig.onClick)
            {
                EventDelegate.Execute(trig.onClick);
            }

            // Looks for any public or non-public instance method named OnClick on the hit object's
            // components.
            System.Reflection.BindingFlags flag = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            bool onClickFailed = false;
            var comps = UICamera.hoveredObject.GetComponents<MonoBehaviour>();
            foreach (var comp in comps)
            {
                var mis =  comp.GetType().GetMethods(flag);
                foreach (var mi in mis)
                {
                    if ( mi.Name == "OnClick")
                    {
                        onClickFailed = true;
                    }
                }
            }
            // The dialog closes only if the hit object had an OnClick method or an onClick list;
            // otherwise the step stays open.
            autoClosedialog = onClickFailed || (null != trig && null != trig.onClick);
        }
        TutorialManager.Instance.ActiveTutorialLayer(true);

        if (autoClosedialog)
        {
            CloseDialogAnim();
        }
    }

    public void OnNPCGroupClicked(){
        if ("Tutorial_kingdom.2" == Data.name)
        {
            // This step ignores clicks until PVP mode is active and PVPSystem reports ready.
            if (GameEngine.GameMode.PVPMode == GameEngine.Instance.CurrentGameMode && PVPSystem.inst.IsReady)
            {
                CloseDialogAnim();
            }
            else
            {
                return;
            }
        }
        else
        {
            CloseDialogAnim();
        }
    }

    public void BeginAnimations(){
        if (Data.ignoreCamera)
        {
            Init(0);
            return;
        }

        CityCamera ccore = UI.UIManager.inst.cityCamera;
        UICamera cuic = ccore.GetComponent<UICamera>();
        // Example: smoothTime 1 gives a zoom smooth factor of 121/361, about 0.335.
        ccore.zoomSmoothFactor = Data.smoothTime * 121f / 19f / 19f;
        ccore.TargetZoom = Data.cityCameraZoom;
        float time = Data.smoothTime;
        TweenPosition tp = TweenPosition.Begin(cuic.gameObject, time, Data.cameraPos, false);
        // Drops handlers left on the tween from earlier steps before adding this one.
        tp.onFinished.Clear();
        tp.onFinished.Add(new EventDelegate(
            delegate()
            {
                Init(0);
                // Clears itself after firing so a later tween on the same component does not run
                // Init again.
                tp.onFinished.Clear();
            }));
    }

    private void ForceSkipProcess()
    {
        // Example: "Tutorial_kingdom.3" splits into "Tutorial_kingdom" and "3". A name without
        // exactly one dot skips nothing.
        string[] strs = Data.name.Split('.');
        if (2 != strs.Length)
        {
            return;
        }

        foreach (var pair in NewTutorial.Instance.DataSource.pipeline)
        {
            for (int i = 0, max = pair.Value.Count; i < max; ++i )
            {
                // Substring match on the prefix; only the first pipeline with a matching entry is
                // marked finished before returning.
                if (!pair.Value[i].Contains(strs[0]))
                {
                    continue;
                }

                string nextProcess = "finished";

                var next = NewTutorial.Instance.GetNewRecord();
                //set new progress
                if (next.currentProcess.ContainsKey(pair.Key))
                {
                    next.currentProcess[pair.Key] = nextProcess;
                }
                else
                {
                    next.currentProcess.Add(pair.Key, nextProcess);
                }
                next.DebugLog();
                NewTutorial.Instance.SetTutorialProgress(next);

                return;
            }
        }
    }

    private void NewRecordProgress()
    {
        foreach (var pair in NewTutorial.Instance.DataSource.pipeline)
        {
            // Exact match on the step name, and every pipeline that holds it is advanced.
            if (pair.Value.Contains(this.Data.name))
            {
                //index of current process
                var index = pair.Value.IndexOf(this.Data.name);

                //next
                string nextProcsee = null;
                // Example: with pipeline [a, b, c], step b records c, and step c records
                // "finished".
                if (index == pair.Value.Count -1 )
                {
                    nextProcsee = "finished";
                }
                else
                {
                    nextProcsee = pair.Value[index + 1];
                }

                var next = NewTutorial.Instance.GetNewRecord();
                //set new progress
                if (next.currentProcess.ContainsKey(pair.Key))
                {
                    next.currentProcess[pair.Key] = nextProcsee;
                }
                else
                {
                    next.currentProcess.Add(pair.Key, nextProcsee);
                }
                next.DebugLog();
                NewTutorial.Instance.SetTutorialProgress(next);
            }
        }
    }

    public void CloseDialogAnim(){
        if(curMode == Mode.NPC){
            // Colliders stay off during the fade so repeated clicks cannot start a second close.
            ShiftNpcGroupBoxCollider(false);
            UIRoot parent = UI.UIManager.inst.uiRoot;
            float _height = parent.manualHeight/2;
            // Fades alpha from 1 to 0 over npcmovetime through NPCGroupFadeout, then calls
            // OnFadeoutComplete.
            Hashtable _ht = iTween.Hash("from",1, "to",0,"time",npcmovetime,"easetype","Linear","onupdate","NPCGroupFadeout","oncomplete","OnFadeoutComplete");
            iTween.ValueTo(gameObject, _ht);
        }
        else if(curMode == Mode.CLICK){
            Close();
        }
    }

    private void ShiftNpcGroupBoxCollider(bool v)
    {
        BoxCollider[] boxes = npcGroup.GetComponentsInChildren<BoxCollider>();
        foreach(var box in boxes)
        {
            box.enabled = v;
        }
    }

    private void NPCGroupFadeout(float value){
        UIWidget[] widgets = npcGroup.GetComponentsInChildren<UIWidget>();
        foreach(var w in widgets){
            w.alpha = value;
        }
    }

    private void OnFadeoutComplete(){
        // Re-enables the colliders so the next NPC step can be clicked.
        ShiftNpcGroupBoxCollider(true);

        Close();
    }

    public TutorialData Data{
        get{
            return _data;
        }
        set{
            _data = value;
            // Mode 0 (NPC) starts immediately; any other mode waits for the parent, and the named
            // step also runs its farm search.
            if (0 == Data.mode)
            {
                BeginAnimations();
            }
            else
            {
                curTarget = null;
                UglyHardCode();
            }
        }
    }

    public void Open(Parameter orgParam){
        Data = orgParam.td;
    }
    
    public void Close(){
        npcGroup.SetActive(false);
        clickGroup.SetActive(false);
        // Stops the endless ping-pong mask tween along with any fade.
        iTween.Stop(gameObject);
        // Progress must be recorded before onFinished, because TutorialManager.NextStep sets the
        // next step's Data and NewRecordProgress reads Data.name.
        NewRecordProgress();
        if (null != onFinished)
        {
            onFinished();
        }
    }

    public void ResetSelf()
    {

    }

}
