/*
 * Shows the alliance war list in one of two tabs. On show it subscribes FreshPanel to the war
 * manager's load callback and asks for data. Each refresh destroys the previous slot clones and
 * makes new ones from template slots, with the template picked per march, rally or fallen knight
 * entry. The combat tab merges the alliance's war marches and rallies into one list by start time,
 * folding marches that demolish the same fortress into one slot. The event tab lists the manager's
 * knight marches, and OnSecond rebuilds when the entry count no longer matches the slots shown.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;
using DB;
using I2.Loc;

public class AllianceWar_MainDlg : UI.Dialog {

    public class Params :UI.Dialog.DialogParameter{}

    /// <summary>
    /// Passed to OnOpen; isKnight true opens the event (fallen knight) tab instead of the combat
    /// tab.
    /// </summary>
    public class Parameter : UI.Dialog.DialogParameter
    {
        public bool isKnight;
    }

    /// <summary>
    /// Maps a fortress id to the number of non-returning demolishing marches on it. It is rebuilt
    /// on each combat refresh and read by AddSlot to fill the shared slot's user count.
    /// </summary>
    private Dictionary<long,int> fortressDemolishinges = new Dictionary<long, int> ();

    /// <summary>
    /// Holds which tab is selected across refreshes; it is changed by OnOpen and the tab handlers.
    /// </summary>
    private Data _data = new Data();

    /// <summary>
    /// Panel.
    /// </summary>
    [SerializeField]
    private Panel panel;

    #region Over write Methods
    /// <summary>
    /// A Parameter sets the tab, and a null parameter resets to the combat tab. A parameter of any
    /// other type keeps the current selection. The list viewport is then bound to the UI 2D camera.
    /// </summary>
    public override void OnOpen (UIControler.UIParameter orgParam)
    {
        base.OnOpen (orgParam);
        if(orgParam!=null){
            Parameter p = orgParam as Parameter;
            if(p !=null){
                _data.isSelectKnight = p.isKnight;
            }
        }else{
            _data.isSelectKnight = false;
        }
        
        panel.viewPort.sourceCamera = UIManager.inst.ui2DCamera;
    }

    public override void OnShow (UIControler.UIParameter orgParam)
    {
        base.OnShow (orgParam);

        // Subscribing before LoadDatas lets the load callback reach FreshPanel. OnHide removes the
        // handler; otherwise each show would add another one and the panel would rebuild once per
        // subscription.
        PlayerData.inst.allianceWarManager.loadDatasCallback += FreshPanel;
        PlayerData.inst.allianceWarManager.LoadDatas ();
    }

    public override void OnHide (UIControler.UIParameter orgParam)
    {
        base.OnHide (orgParam);
        PlayerData.inst.allianceWarManager.loadDatasCallback -= FreshPanel;
    }

    public void FreshPanel ()
    {
        // Refreshes that arrive while the dialog is neither focused nor displayed are dropped.
        if (!_state.isStatesFocused && !_state.isStatesDisplayed)
            return;

        // Combat tab: highlight it, hide the event empty-state, and show the join prompt instead
        // of the main panel when the player has no alliance (allianceId 0). The list below is
        // rebuilt in either case.
        if(!_data.isSelectKnight){
            panel.Tag_Event.gameObject.SetActive(false);
            panel.Tag_Combat.gameObject.SetActive(true);
            panel.NoEventConatiner.gameObject.SetActive(false);
            if (PlayerData.inst.allianceId == 0) {
                panel.JoinAllianceContainer.gameObject.SetActive (true);
                panel.mainPanel.gameObject.SetActive (false);
            } else {
                panel.JoinAllianceContainer.gameObject.SetActive (false);
                if (!panel.mainPanel.gameObject.activeSelf) {
                    panel.mainPanel.gameObject.SetActive (true);
                }
            }

            if (gameObject == null) {
                UIManager.inst.CloseDlg ();
            }

            // Clones are deactivated before Destroy because Unity destroys objects at the end of
            // the frame; otherwise they would still be laid out by the Reposition calls below.
            for (int i = 0; i < panel.slots.Count; i++) {
                panel.slots [i].gameObject.SetActive (false);
                GameObject.Destroy (panel.slots [i].gameObject);
            }
            panel.slots.Clear ();

            fortressDemolishinges.Clear ();

            List<DB.MarchData> marchList = new List<DB.MarchData> ();
            List<DB.RallyData> rallyList = DBManager.inst.DB_Rally.GetRallyesByAllianceId (PlayerData.inst.allianceId);


            List<long> warMarchs = PlayerData.inst.allianceWarManager.warMarchs;

            // Returning marches are skipped. For marches demolishing a fortress, only the first
            // one per fortress goes into marchList and the rest only raise its count. For example,
            // three marches on one fortress yield a single slot showing 3.
            for (int i = 0; i < warMarchs.Count; i++) {
                DB.MarchData marchData = DBManager.inst.DB_March.Get (warMarchs[i]);

                if (marchData.IsReturn)
                    continue;

                if (marchData.type == DB.MarchData.MarchType.fortress_attack && marchData.state == DB.MarchData.MarchState.demolishing_fortress) {

                    DB.AllianceFortressData fortressData = DBManager.inst.DB_AllianceFortress.GetDataByCoordinate (marchData.targetLocation);

                    if (fortressDemolishinges.ContainsKey (fortressData.fortressId)) {
                        fortressDemolishinges [fortressData.fortressId] = fortressDemolishinges [fortressData.fortressId] + 1;
                    }else {
                        fortressDemolishinges.Add (fortressData.fortressId, 1);
                        marchList.Add(DBManager.inst.DB_March.Get(marchData.marchId));
                    }

                }else {
                    marchList.Add(DBManager.inst.DB_March.Get(warMarchs[i]));
                }
            }

            // Only the march list is sorted here; the merge below takes marches in this order.
            marchList.Sort ((DB.MarchData a, DB.MarchData b) => {
                return a.startTime.CompareTo (b.startTime);
            });

            // The no-war placeholder shows only when both lists are empty.
            panel.NoWarContainer.SetActive (marchList.Count + rallyList.Count == 0);

            int index_1 = 0;
            int index_2 = 0;
            // Each merge step emits whichever head starts earlier, with ties going to the rally,
            // and index_1 + index_2 is the entry's position in the combined list. For example,
            // marches at 100 and 300 with a rally at 200 give march (0), rally (1), march (2). The
            // two loops after it append whatever remains of either list.
            while(index_1 < marchList.Count && index_2 < rallyList.Count) {
                if (marchList[index_1].startTime < rallyList[index_2].waitTimeDuration.startTime) {
                    AddSlot (marchList [index_1], index_1 + index_2);
                    ++index_1;
                }else {
                    AddSlot (rallyList [index_2], index_1 + index_2);
                    ++index_2;
                }
            }

            for (; index_1 < marchList.Count; ++index_1) {
                AddSlot (marchList [index_1], index_1 + index_2);
            }

            for (; index_2 < rallyList.Count; ++index_2) {
                AddSlot (rallyList [index_2], index_1 + index_2);
            }
            
            // Lays out the table now, scrolls back to the start, and flags the table to reposition
            // again on its next update.
            panel.list.Reposition ();
            panel.scrollView.ResetPosition ();
            panel.list.repositionNow = true;
        }else{
            // Event tab: the same teardown, then one slot per knight march, with the no-event
            // placeholder shown when there are none.
            panel.Tag_Event.gameObject.SetActive(true);
            panel.Tag_Combat.gameObject.SetActive(false);
            panel.NoWarContainer.gameObject.SetActive(false);
            
            for (int i = 0; i < panel.slots.Count; i++) {
                panel.slots [i].gameObject.SetActive (false);
                GameObject.Destroy (panel.slots [i].gameObject);
            }
            panel.slots.Clear ();

            panel.NoEventConatiner.gameObject.SetActive(PlayerData.inst.allianceWarManager.knightMarches.Count == 0);
            for (int i = 0 ; i < PlayerData.inst.allianceWarManager.knightMarches.Count;i++)
            {
                AddSlot(PlayerData.inst.allianceWarManager.knightMarches[i], i);
            }
            
            panel.list.Reposition ();
            panel.scrollView.ResetPosition ();
            panel.list.repositionNow = true;
        }

    }

    /// <summary>
    /// Picks a template by march state, type and alliance, clones it under the table and sets it up
    /// with the march id. Clones are named Slot_ plus 1000 + index, so names keep the same digit
    /// count and sort in index order for indices below 9000.
    /// </summary>
    private void AddSlot (DB.MarchData march, int index)
    {
        GameObject go ;

        // Any demolishing march uses template 9, the same value as
        // SLOT_FORTRESS_DEPOLISHING_INDEX. The fortress is looked up again from the march's target
        // coordinate to read the user count collected in FreshPanel.
        if(march.state == DB.MarchData.MarchState.demolishing_fortress){

            go = GameObject.Instantiate(panel.orgSlots[9].gameObject) as GameObject;
            go.name = "Slot_" + (1000 + index);
            go.transform.parent = panel.list.transform;
            go.transform.localScale = Vector3.one;
            go.SetActive(true);
            AllianceWar_MainDlg_Slot slot = go.GetComponent<AllianceWar_MainDlg_Slot>();

            DB.AllianceFortressData fortressData = DBManager.inst.DB_AllianceFortress.GetDataByCoordinate (march.targetLocation);

            slot.Setup(march.marchId,new AllianceWar_MainDlg_Stay_Slot.StaySlotParameter(){
                userCount = fortressDemolishinges[fortressData.fortressId]
            });
            panel.slots.Add(slot);
        }else {
            // Fortress attacks use the attack template when the player's alliance owns the march
            // and the defense template otherwise. Reinforce gets its own template only when owner
            // and target alliance both equal the player's non-zero alliance. Every other march
            // falls to the city templates, again split by owning alliance.
            if (march.type == DB.MarchData.MarchType.fortress_attack) {
                if (march.ownerAllianceId == PlayerData.inst.allianceId) {
                    go = GameObject.Instantiate (panel.orgSlots [Panel.SLOT_FORTRESS_MARCH_ATTACK_INDEX].gameObject) as GameObject;
                } else {
                    go = GameObject.Instantiate (panel.orgSlots [Panel.SLOT_FORTRESS_MARCH_DEFENSE_INDEX].gameObject) as GameObject;
                }
            } else if (march.type == DB.MarchData.MarchType.fortress_reinforce && march.ownerAllianceId == PlayerData.inst.allianceId && march.targetAllianceId == PlayerData.inst.allianceId && march.targetAllianceId != 0) {
                go = GameObject.Instantiate(panel.orgSlots[Panel.SLOT_FORTRESS_MARCH_REINFORCE_INDEX].gameObject) as GameObject;
            }else if (march.ownerAllianceId == PlayerData.inst.allianceId) {      
                go = GameObject.Instantiate(panel.orgSlots[Panel.SLOT_CITY_MARCH_ATTACK_INDEX].gameObject) as GameObject;
            }else {
                go = GameObject.Instantiate(panel.orgSlots[Panel.SLOT_CITY_MARCH_DEFENSE_INDEX].gameObject) as GameObject;
            }
            go.name = "Slot_" + (1000 + index);
            go.transform.parent = panel.list.transform;
            go.transform.localScale = Vector3.one;
            go.SetActive(true);
            AllianceWar_MainDlg_Slot slot = go.GetComponent<AllianceWar_MainDlg_Slot>();
            slot.Setup(march.marchId);
            panel.slots.Add(slot);
        }
    }

    /// <summary>
    /// A non-zero fortressId means a fortress rally and takes precedence over bossId; next comes a
    /// boss rally, and otherwise a city rally. Fortress and city rallies use the attack template
    /// when the player's alliance owns them.
    /// </summary>
    private void AddSlot (DB.RallyData rally, int index)
    {
        GameObject go ;
        if(rally.fortressId != 0){
            if (rally.ownerAllianceId == PlayerData.inst.allianceId) {
                go = GameObject.Instantiate (panel.orgSlots [Panel.SLOT_FORTRESS_RALLY_ATTACK_INDEX].gameObject) as GameObject;
            } else {
                go = GameObject.Instantiate (panel.orgSlots [Panel.SLOT_FORTRESS_RALLY_DEFENSE_INDEX].gameObject) as GameObject;
            }
        }else if(rally.bossId != 0){
            go = GameObject.Instantiate(panel.orgSlots[Panel.SLOT_BOSS_RALLY_ATTACK_INDEX].gameObject) as GameObject;
        }else if (rally.ownerAllianceId == PlayerData.inst.allianceId) {            
            go = GameObject.Instantiate(panel.orgSlots[Panel.SLOT_CITY_RALLY_ATTACK_INDEX].gameObject) as GameObject;            
        }else {
            go = GameObject.Instantiate(panel.orgSlots[Panel.SLOT_CITY_RALLY_DEFENSE_INDEX].gameObject) as GameObject;
        }
        go.name = "Slot_" + (1000 + index);
        go.transform.parent = panel.list.transform;
        go.transform.localScale = Vector3.one;
        go.SetActive(true);
        AllianceWar_MainDlg_Slot slot = go.GetComponent<AllianceWar_MainDlg_Slot>();
        slot.Setup(rally.rallyId);
        panel.slots.Add(slot);
    }

    /// <summary>
    /// Knight entries whose march record is missing get no slot. para_2 picks the template: lord
    /// and army use the fallen knight rally template, while troop and any other value use the city
    /// attack one.
    /// </summary>
    void AddSlot(AllianceWarManager.KnightWarData knightData,int index){

        GameObject go;


        DB.MarchData marchData = DBManager.inst.DB_March.Get(knightData.marchId);

        if (marchData != null)
        {
            switch (knightData.knightInfo.para_2)
            {
                case "event_fallen_knight_troop":
                    go = GameObject.Instantiate(panel.orgSlots[Panel.SLOT_FALLEN_KNIGHT_CITY_ATTACK].gameObject) as GameObject;
                    break;
                case "event_fallen_knight_lord":
                case "event_fallen_knight_army":
                    go = GameObject.Instantiate(panel.orgSlots[Panel.SLOT_FALLEN_KNIGHT_RALLY_ATTACK].gameObject) as GameObject;
                    break;
                default:
                    go = GameObject.Instantiate(panel.orgSlots[Panel.SLOT_FALLEN_KNIGHT_CITY_ATTACK].gameObject) as GameObject;
                    break;

            }
            go.name = "Slot_" + (1000 + index);
            go.transform.parent = panel.list.transform;
            go.transform.localScale = Vector3.one;
            go.SetActive(true);
            AllianceWar_MainDlg_Slot slot = go.GetComponent<AllianceWar_MainDlg_Slot>();
            slot.Setup(knightData.marchId);
            panel.slots.Add(slot);
        }
     }
    #endregion

    #region UI Methods

    /// <summary>
    /// Holds serialized references to the dialog's widgets, filled by Reset from the hierarchy. The
    /// SLOT_ constants index orgSlots, and SLOT_ORG_COUNT sizes it, so it must stay one above the
    /// highest index.
    /// </summary>
    [System.Serializable]
    protected class Panel {
        public Transform mainPanel;
        public const int SLOT_CITY_MARCH_ATTACK_INDEX = 0;
        public const int SLOT_CITY_MARCH_DEFENSE_INDEX = 1;
        public const int SLOT_CITY_RALLY_ATTACK_INDEX = 2;
        public const int SLOT_CITY_RALLY_DEFENSE_INDEX = 3;
        public const int SLOT_FORTRESS_MARCH_ATTACK_INDEX = 4;
        public const int SLOT_FORTRESS_MARCH_DEFENSE_INDEX = 5;
        public const int SLOT_FORTRESS_MARCH_REINFORCE_INDEX = 6;
        public const int SLOT_FORTRESS_RALLY_ATTACK_INDEX = 7;
        public const int SLOT_FORTRESS_RALLY_DEFENSE_INDEX = 8;
        public const int SLOT_FORTRESS_DEPOLISHING_INDEX = 9;
        public const int SLOT_BOSS_RALLY_ATTACK_INDEX = 10;
        public const int SLOT_FALLEN_KNIGHT_CITY_ATTACK = 11;
        public const int SLOT_FALLEN_KNIGHT_RALLY_ATTACK = 12;

        public const int SLOT_FALLEN_KNIGHT_FORTRESS_ATTACK = 13;
        public const int SLOT_ORG_COUNT = 14;

        public Transform Tag_Event;
        public Transform Tag_Combat;
        public GameObject NoWarContainer;
        public GameObject NoEventConatiner;
        public UIViewport viewPort;
        public UIScrollView scrollView;
        public UITable list;
        public  UIButton BT_WarLog;
        [HideInInspector]
        public List<AllianceWar_MainDlg_Slot> slots = new List<AllianceWar_MainDlg_Slot>();
        /// <summary>
        /// Inactive templates that AddSlot clones; they are never added to slots.
        /// </summary>
        public AllianceWar_MainDlg_Slot[] orgSlots;
        public Transform JoinAllianceContainer;
   
    }

    private class Data
    {
        public bool isSelectKnight;
    }

    /// <summary>
    /// Reset this instance.
    /// </summary>
    public void Reset ()
    {
        // Unity calls Reset in the editor when the component is added or reset. It binds each
        // Panel reference by path under this transform, so if one of these objects is renamed,
        // Find returns null and the .gameObject access throws.
        GameObject go = transform.Find ("Background/Full_Screen_Title/Btn_Full_Screen_Back").gameObject;
        uiManagerPanel.BT_Back = go.GetComponent<UIButton> ();
        go = transform.Find ("Background/Full_Screen_Title/Btn_Full_Screen_Close").gameObject;
        uiManagerPanel.BT_Close = go.GetComponent<UIButton> ();
        go = transform.Find ("MainPanel/Full_Screen_Title_Sub_Tabs_2/Sub_Tabs_2/Tab_0/1_Sub_Tab_Pressed").gameObject;
        panel.Tag_Combat = go.transform;
        go = transform.Find ("MainPanel/Full_Screen_Title_Sub_Tabs_2/Sub_Tabs_2/Tab_1/3_Sub_Tab_Pressed").gameObject;
        panel.Tag_Event = go.transform;

        go = transform.Find ("MainPanel").gameObject;
        panel.mainPanel = go.transform;

        go = transform.Find ("MainPanel/NoWarContainer").gameObject;
        panel.NoWarContainer = go;
        go = transform.Find ("MainPanel/NoEventContainer").gameObject;
        panel.NoEventConatiner = go;
        go = transform.Find ("MainPanel/ListPanel").gameObject;
        panel.scrollView = go.GetComponent<UIScrollView> ();
        go = transform.Find ("MainPanel/svCamera").gameObject;
        panel.viewPort = go.GetComponent<UIViewport> ();
        go = transform.Find ("MainPanel/ListPanel/ListTable").gameObject;
        panel.list = go.GetComponent<UITable> ();

        go = transform.Find("MainPanel/BT_WarLog").gameObject;
        panel.BT_WarLog = go.GetComponent<UIButton>();


        // Templates are stored at the positions named by the Panel constants, which AddSlot relies
        // on. All of them are then hidden so only clones appear in the list.
        panel.orgSlots = new AllianceWar_MainDlg_Slot[Panel.SLOT_ORG_COUNT];
        go = transform.Find ("MainPanel/ListPanel/AllianceWar_MainSlot_City_March_Attack").gameObject;
        panel.orgSlots[0] = go.GetComponent<AllianceWar_MainDlg_Slot> ();
        go = transform.Find ("MainPanel/ListPanel/AllianceWar_MainSlot_City_March_Defense").gameObject;
        panel.orgSlots[1] = go.GetComponent<AllianceWar_MainDlg_Slot> ();
        go = transform.Find ("MainPanel/ListPanel/AllianceWar_MainSlot_City_Rally_Attack").gameObject;
        panel.orgSlots[2] = go.GetComponent<AllianceWar_MainDlg_Slot> ();
        go = transform.Find ("MainPanel/ListPanel/AllianceWar_MainSlot_City_Rally_Defense").gameObject;
        panel.orgSlots[3] = go.GetComponent<AllianceWar_MainDlg_Slot> ();
        go = transform.Find ("MainPanel/ListPanel/AllianceWar_MainSlot_Fortress_March_Attack").gameObject;
        panel.orgSlots[4] = go.GetComponent<AllianceWar_MainDlg_Slot> ();
        go = transform.Find ("MainPanel/ListPanel/AllianceWar_MainSlot_Fortress_March_Defense").gameObject;
        panel.orgSlots[5] = go.GetComponent<AllianceWar_MainDlg_Slot> ();
        go = transform.Find ("MainPanel/ListPanel/AllianceWar_MainSlot_Fortress_March_Reinforce").gameObject;
        panel.orgSlots[6] = go.GetComponent<AllianceWar_MainDlg_Slot>();
        go = transform.Find ("MainPanel/ListPanel/AllianceWar_MainSlot_Fortress_Rally_Attack").gameObject;
        panel.orgSlots[7] = go.GetComponent<AllianceWar_MainDlg_Slot> ();
        go = transform.Find ("MainPanel/ListPanel/AllianceWar_MainSlot_Fortress_Rally_Defense").gameObject;
        panel.orgSlots[8] = go.GetComponent<AllianceWar_MainDlg_Slot> ();
        go = transform.Find ("MainPanel/ListPanel/AllianceWar_MainSlot_Fortress_Depolishing").gameObject;
        panel.orgSlots[9] = go.GetComponent<AllianceWar_MainDlg_Slot>();
        go = transform.Find ("MainPanel/ListPanel/AllianceWar_MainSlot_Boss_Rally_Attack").gameObject;
        panel.orgSlots[10] = go.GetComponent<AllianceWar_MainDlg_Slot>();
        go = transform.Find ("MainPanel/ListPanel/FallenKnight_MainSlot_City_March_Defense").gameObject;
        panel.orgSlots[11] = go.GetComponent<AllianceWar_MainDlg_Slot>();
        go = transform.Find ("MainPanel/ListPanel/FallenKnight_MainSlot_City_Rally_Defense").gameObject;
        panel.orgSlots[12] = go.GetComponent<AllianceWar_MainDlg_Slot>();
        go = transform.Find ("MainPanel/ListPanel/FallenKnight_MainSlot_Fortress_Depolishing").gameObject;
        panel.orgSlots[13] = go.GetComponent<AllianceWar_MainDlg_Slot>();
        for (int i = 0; i < Panel.SLOT_ORG_COUNT; i++) {
            panel.orgSlots [i].gameObject.SetActive (false);
        }
        // The join prompt starts hidden; FreshPanel shows it when the player has no alliance.
        go = transform.Find("Background/JoinAllianceContainer").gameObject;
        panel.JoinAllianceContainer = go.transform;
        panel.JoinAllianceContainer.gameObject.SetActive(false);
    }

    public void OnWarLogButtonClick()
    {
        UIManager.inst.OpenPopup("AllianceWar/AllianceWarLogPop", null);
    }

    public void OnHelpClick()
    {
        UIManager.inst.OpenPopup("HelpPopup", new HelpPopup.Parameter() { id = "help_dragon_skill" });
    }

    /// <summary>
    /// Stores the tab choice and rebuilds at once; the two tab handlers below call it with false
    /// (combat) and true (event).
    /// </summary>
    public void OnSelectKnight(bool select)
    {
        _data.isSelectKnight = select;
        FreshPanel();
    }

    public void OnTagCombatSelect()
    {
        OnSelectKnight(false);
    }

    public void OnTagEventSelect()
    {
        OnSelectKnight(true);
    }

    /// <summary>
    /// Opens the alliance join dialog, then rebuilds this panel.
    /// </summary>
    public void ClickJoinAlliance(){
        UIManager.inst.OpenDlg ("Alliance/AllianceJoinDlg", (UIControler.UIParameter)null, true, true, true);
        FreshPanel();
    }


    /// <summary>
    /// Runs each second: adds the war march and rally counts, with a null list counting as zero,
    /// and rebuilds when the sum differs from the number of slots shown. The time argument is not
    /// used.
    /// </summary>
    public void OnSecond (int time)
    {
        List<long> warMarchs = PlayerData.inst.allianceWarManager.warMarchs;
        List<DB.RallyData> rallyList = DBManager.inst.DB_Rally.GetRallyesByAllianceId (PlayerData.inst.allianceId);
        int count = 0;
        if (warMarchs != null) {
            count += warMarchs.Count;
        }

        if (rallyList != null) {
            count += rallyList.Count;
        }

        if (count != panel.slots.Count) {
            FreshPanel ();
        }
    }
    #endregion
}
