/*
 * Shows a war report mail from the viewer's side. OnShow turns the popup's hashtable into a
 * WarReport through a JSON round trip and hands its content to Init. Init picks the viewer's and
 * the opponent's leader and troop details by whether the viewer attacked, fills the headline,
 * overview and troop-count widgets for both sides, and spawns boost rows from template objects.
 * Every spawned copy is kept in pool so that OnHide can call Reset, which returns the copies and
 * re-enables the templates before the next showing. The per-side troop summaries built in Init
 * feed the detail popup opened by OnLoadTroopDetail.
 */
using UnityEngine;
using I2.Loc;
using System;
using System.Collections.Generic;
using UI;

public class AllianceMailPopup : BaseReportPopup
{
    /// <summary>
    /// Report content for the current showing; OnShow sets it before Init reads it.
    /// </summary>
    WarReportContent wrc;
    public UIScrollView sv;

    public UILabel winLbl;
    public UILabel lossLbl;
    
    public ItemInfo resreward;
    public ItemInfo lightpower;
    public ItemInfo darkpower;
    public WarOverview mywaroverview;
    public WarOverview otherwaroverview;
    public TroopOverview mytroopoverview;
    public TroopOverview othertroopoverview;
    public GameObject boostdetailGroup;
    public BoostInfo myboostinfo;
    public BoostInfo otherboostinfo;
    public UISprite myboostbg;
    public UISprite otherboostbg;
    public GameObject btnGroup;

    /// <summary>
    /// The viewer's and the opponent's leader, chosen in Init; the Goto methods read their k, x and
    /// y from here.
    /// </summary>
    TroopLeader mytd;
    TroopLeader othertd;
    //Pool to recycle our object
    List<GameObject> pool = new List<GameObject>();
    /// <summary>
    /// Horizontal spacing passed to Utils.ArrangePosition when reward copies are laid out.
    /// </summary>
    public float gapX = 100f;

    /// <summary>
    /// Troop summaries for one side, keyed on two string levels. SummarizeAllTroopDetail fills them
    /// in Init, and they are handed whole to the detail popup.
    /// </summary>
    Dictionary<string, Dictionary<string, List<SoldierInfo.Data>>> allmytroopdetail = new Dictionary<string, Dictionary<string, List<SoldierInfo.Data>>>();
    Dictionary<string, Dictionary<string, List<SoldierInfo.Data>>> allothertroopdetail = new Dictionary<string, Dictionary<string, List<SoldierInfo.Data>>>();

    private void Init()
    {
        bool iswin = wrc.IsWinner();
        List<ItemInfo.Data> itemdatas = new List<ItemInfo.Data>();
        List<TroopDetail> mydetail = null;
        List<TroopDetail> otherdetail = null;
        // The viewer's role decides which leader and troop list count as "mine"; every figure
        // below is computed from that pairing.
        if (wrc.IsAttacker())
        {
            mytd = wrc.attacker; othertd = wrc.defender;
            mydetail = wrc.attacker_troop_detail; otherdetail = wrc.defender_troop_detail;
            
        }
        else
        {
            mytd = wrc.defender; othertd = wrc.attacker;
            mydetail = wrc.defender_troop_detail; otherdetail = wrc.attacker_troop_detail;
        }

        // An alliance acronym is wrapped in parentheses and put before the name, so acronym AB and
        // name Knight give (AB)Knight; a null acronym leaves only the name.
        string myalliancename = mytd.acronym != null ? "(" + mytd.acronym + ")" : "";
        string otheralliancename = othertd.acronym != null ? "(" + othertd.acronym + ")" : "";

        string myname = myalliancename + mytd.name;
        string othername = otheralliancename + othertd.name;

        // Each total is derived from one side's own troop detail list, so the "my" and "other"
        // figures never mix sides.
        long mypower_lost = wrc.CalculateAllPowerLost(mydetail);
        long otherpower_lost = wrc.CalculateAllPowerLost(otherdetail);
        long mytroopkill = wrc.CalculateAllTroopKill(mydetail);
        long othertroopkill = wrc.CalculateAllTroopKill(otherdetail);
        long mynotgood = wrc.CalculateAllTroopNotGood(mydetail);
        long othernotgood = wrc.CalculateAllTroopNotGood(otherdetail);
        long mytrooplost = wrc.CalculateAllTroopLost(mydetail);
        long othertrooplost = wrc.CalculateAllTroopLost(otherdetail);        
        long mywound = wrc.CalculateAllTroopWound(mydetail);
        long otherwound = wrc.CalculateAllTroopWound(otherdetail);
        long mysurvive = wrc.CalculateAllTroopSurvive(mydetail);
        long othersurvive = wrc.CalculateAllTroopSurvive(otherdetail);

        wrc.SummarizeAllTroopDetail(mydetail, ref allmytroopdetail);
        wrc.SummarizeAllTroopDetail(otherdetail, ref allothertroopdetail);

        List<BoostInfo.Data> myboostdetail = new List<BoostInfo.Data>();
        List<BoostInfo.Data> otherboostdetail = new List<BoostInfo.Data>();
        
        mytd.SummarizeBoostDetail(ref myboostdetail);
        othertd.SummarizeBoostDetail(ref otherboostdetail);
        

        ///Arrange the layouts via the data we have
		winLbl.gameObject.SetActive(iswin);
		lossLbl.gameObject.SetActive(!iswin);
		if (iswin){
			BuilderFactory.Instance.HandyBuild(headerTexture, "Texture/GUI_Textures/mail_report_winner", null, true);
		}else{
			BuilderFactory.Instance.HandyBuild(headerTexture, "Texture/GUI_Textures/mail_report_loser", null, true);
		}
		
        time.text = Utils.FormatTimeForMail(mailtime);

        List<UnityEngine.Vector3> newPos = new List<UnityEngine.Vector3>(itemdatas.Count);
        // Utils.ArrangePosition computes positions into newPos from the template's position, the
        // item count and gapX. Each position then gets its own spawned copy of resreward, which is
        // recorded in pool.
        Utils.ArrangePosition(resreward.transform.localPosition,itemdatas.Count,gapX,0f,ref newPos);
        for (int i = 0; i < newPos.Count; ++i){
            GameObject tt = PrefabManager.Instance.Spawn(resreward.gameObject, resreward.transform.parent, null );
            pool.Add(tt);
            tt.transform.localPosition = newPos[i];  
            tt.GetComponent<ItemInfo>().SeedData(itemdatas[i]);
        }
        
        ItemInfo.Data ciddata = new ItemInfo.Data();
        // Without dragon attributes, both power widgets show "0".
        if (wrc.dragon_attr != null)
            ciddata.name = wrc.dragon_attr.light;
        else
            ciddata.name = "0";
        lightpower.SeedData(ciddata);

        if (wrc.dragon_attr != null)
            ciddata.name = wrc.dragon_attr.dark;
        else
            ciddata.name = "0";
        darkpower.SeedData(ciddata);

        // The same overview layout is filled first for the viewer and then for the opponent;
        // trooplost carries the same dead count that the troop overview shows.
        WarOverview.Data wodata = new WarOverview.Data();
        wodata.name = myname;
        wodata.icon = "Texture/Hero/Portrait_Icon/player_portrait_icon_" + mytd.portrait;
        wodata.k = mytd.k;
        wodata.x = mytd.x;
        wodata.y = mytd.y;
        wodata.powerlost = mypower_lost;
        wodata.dsht = mytd.dragon;
        wodata.trooplost = mytrooplost;
        mywaroverview.SeedData(wodata);

        wodata.name = othername;
        wodata.icon = "Texture/Hero/Portrait_Icon/player_portrait_icon_" + othertd.portrait;
        wodata.k = othertd.k;
        wodata.x = othertd.x;
        wodata.y = othertd.y;
        wodata.powerlost = otherpower_lost;
        wodata.dsht = othertd.dragon;
        wodata.trooplost = othertrooplost;
        otherwaroverview.SeedData(wodata);

        TroopOverview.Data todata = new TroopOverview.Data();
        todata.kill = mytroopkill;
        todata.dead = mytrooplost;
        todata.wounded = mywound;
        todata.survived = mysurvive;
        mytroopoverview.SeedData(todata);
        todata.kill = othertroopkill;
        todata.dead = othertrooplost;
        todata.wounded = otherwound;
        todata.survived = othersurvive;
        othertroopoverview.SeedData(todata);

        /// Please note that, when the scroll view is enabled, the height of scroll-able area will also be based on the number of draggable child objects
        float cellheight = myboostinfo.GetComponent<UIWidget>().height;
        
        PrefabManager.Instance.RegisterCacheInfo(myboostinfo.gameObject);
        // Starting half a cell above the template and stepping down half a cell before and after
        // each placement puts the first row at the template's own y and each later row one cell
        // lower. With the template at y 0 and cells 40 high, rows land at 0, -40 and -80.
        float ypos = myboostinfo.transform.localPosition.y + cellheight / 2;
        foreach (var item in myboostdetail)
        {
            ypos -= cellheight / 2;
            GameObject ug = PrefabManager.Instance.Spawn(myboostinfo.gameObject, myboostinfo.transform.parent, null);
            pool.Add(ug);
            Vector3 newvec = myboostinfo.transform.localPosition;
            newvec.y = ypos;
            ug.transform.localPosition = newvec;
            ypos -= cellheight / 2;
            BoostInfo handle = ug.GetComponent<BoostInfo>();
            handle.SeedData(item);
        }

        // The background is sized to cover all rows, so three 40-high rows give 120; with no
        // boosts it is hidden instead.
        if (myboostdetail.Count != 0){
            myboostbg.gameObject.SetActive(true); ;
            myboostbg.height = myboostdetail.Count * (int)cellheight;
        }else{
            myboostbg.gameObject.SetActive(false); ;
        }

        // The opponent's column repeats the same stepping from its own template, using the cell
        // height measured on the viewer's template.
        PrefabManager.Instance.RegisterCacheInfo(otherboostinfo.gameObject);
        float ypos2 = otherboostinfo.transform.localPosition.y + cellheight / 2;
        foreach (var item in otherboostdetail)
        {
            ypos2 -= cellheight / 2;
            GameObject ug = PrefabManager.Instance.Spawn(otherboostinfo.gameObject, otherboostinfo.transform.parent, null);
            pool.Add(ug);
            Vector3 newvec = otherboostinfo.transform.localPosition;
            newvec.y = ypos2;
            ug.transform.localPosition = newvec;
            ypos2 -= cellheight / 2;
            BoostInfo handle = ug.GetComponent<BoostInfo>();
            handle.SeedData(item);
        }

        if (otherboostdetail.Count != 0)
        {
            otherboostbg.gameObject.SetActive(true); ;
            otherboostbg.height = otherboostdetail.Count * (int)cellheight;
        }
        else
        {
            otherboostbg.gameObject.SetActive(false); ;
        }
        // Layout is arranged once every row and background is set; hiding the templates last
        // leaves only the spawned copies visible.
        ArrangeLayout();
        HideTemplate(true);

    }

    public void OnLoadTroopDetail()
    {
        // Opens the detail popup with the summaries built in Init, so it relies on Init having run
        // for the current report.
        UI.UIManager.inst.OpenPopup("Report/WarReportDetail", new WarReportDetail.Parameter
        {
            pattackertroopdetail = allmytroopdetail,
            pdefendertroopdetail = allothertroopdetail
        });
    }

    void ArrangeLayout()
    {
        ///Setup the right position of the button group
        float yPos = boostdetailGroup.transform.localPosition.y;
        // The button group is placed just below the boost group. With the group at y -200 and its
        // widgets 150 high, the buttons move to y -350; the scroll view then recomputes its
        // position.
        Bounds btw = NGUIMath.CalculateRelativeWidgetBounds(boostdetailGroup.transform);
        float bheight = btw.size.y;
        Vector3 newPos = btnGroup.transform.localPosition;
        newPos.y = yPos - bheight;
        btnGroup.transform.localPosition = newPos;
        sv.UpdatePosition();
    }

    private void Reset()
    {
        // Resets the scroll view and, when it carries a Rigidbody, makes that body kinematic
        // without gravity.
        sv.ResetPosition();
        Rigidbody rb = sv.transform.GetComponent<Rigidbody>();
        if (null != rb)
        {
            rb.isKinematic = true;
            rb.useGravity = false;
        }

        // Templates are made active again before the next Init spawns from them. Every pooled copy
        // is detached from its parent and handed to PrefabManager.Destroy before the pool is
        // emptied.
        HideTemplate(false);

        foreach (var item in pool)
        {
            item.transform.parent = null;
            PrefabManager.Instance.Destroy(item);
        }
        pool.Clear();
    }

    void HideTemplate(bool hide)
    {
        // Toggles the three spawn templates together: Init passes true after spawning, and Reset
        // passes false to restore them.
        resreward.gameObject.SetActive(!hide);
        myboostinfo.gameObject.SetActive(!hide);
        otherboostinfo.gameObject.SetActive(!hide);   
    }

    public void GotoMycity()
    {
        // Coordinates are stored as strings and converted with Int32.Parse, which throws
        // FormatException for non-numeric text and ArgumentNullException for null.
        GoToTargetPlace(Int32.Parse(mytd.k), Int32.Parse(mytd.x), Int32.Parse(mytd.y));
    }

	public void GotoEnemycity()
	{
        GoToTargetPlace(Int32.Parse(othertd.k), Int32.Parse(othertd.x), Int32.Parse(othertd.y));
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // The loosely typed hashtable becomes a WarReport by being written to JSON and read back
        // with JsonFx; param is read only after the base call.
        string datastring = Utils.Object2Json(param.hashtable);
        
        WarReport dt = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<WarReport>(datastring);
        wrc = dt.data;
        Init();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {     
        base.OnHide(orgParam);
        // Spawned objects are returned after the base hide runs.
        Reset();
    }
}
