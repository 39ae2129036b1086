/*
 * Keeps the client's March objects in step with the march table and the message hub, and turns
 * player orders into march, scout, rally, reinforce, trade and recall requests. Table events
 * build, reload and dispose March objects in an id-keyed dictionary. For each of the player's own
 * non-rally marches the same events also keep a client job on the time bar. Incoming hub messages
 * for recall, disappearance, rally cancel and collision act on that same dictionary. Outgoing
 * orders run local checks first (march slots, kingdom, alliance, buildings, duplicates), show a
 * warning popup on the first failure, and otherwise send a request on a hub port. LoadScene and
 * ExitScene rebuild and drop the views of the kept marches and set IsReady, while Dispose empties
 * the collections and unloads the missile systems the constructor registered.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DB;
using I2.Loc;
using UI;

namespace March
{
    /// <summary>
    /// Owns the client-side march collection and all march requests; one instance subscribes to the
    /// march table and to incoming hub actions when it is constructed.
    /// </summary>
    public class MarchSystem
    {
        /// <summary>
        /// Request ports: each is fetched once when the instance is created, and its SendRequest is
        /// called by the matching Start, Join, Recall or SendFortressTroopHome method.
        /// </summary>
        private HubPort marchPort = MessageHub.inst.GetPortByAction("PVP:startMarch");
        private HubPort scoutPort = MessageHub.inst.GetPortByAction("PVP:startScout");
        private HubPort tradePort = MessageHub.inst.GetPortByAction("Alliance:offerTradeHelp");
        private HubPort recallPort = MessageHub.inst.GetPortByAction("PVP:recallMarch");
        private HubPort joinRallyPort = MessageHub.inst.GetPortByAction("Rally:joinRally");
        private HubPort startRallyPort = MessageHub.inst.GetPortByAction("Rally:startRally");
        private HubPort reinforcePort = MessageHub.inst.GetPortByAction("PVP:startReinforce");
        private HubPort reinforceFortressPort = MessageHub.inst.GetPortByAction("PVP:startJoinFortress");
        private HubPort sendFortressBackPort = MessageHub.inst.GetPortByAction("Alliance:sendFortressTroopsBack");

        /// <summary>
        /// Incoming ports: the constructor attaches a handler to each of these so that hub messages
        /// for the action reach this instance.
        /// </summary>
        private HubPort marchPushPort = MessageHub.inst.GetPortByAction("march");
        private HubPort marchRecall = MessageHub.inst.GetPortByAction("recall");

        private HubPort marchRemove = MessageHub.inst.GetPortByAction("marchDisappear");

        private HubPort cancelRall = MessageHub.inst.GetPortByAction("cancel_rally");

        private HubPort marchCollition = MessageHub.inst.GetPortByAction("marchCollision");

        /// <summary>
        /// Used only by StartGvERally; that method sends its own field set, which adds boss_index
        /// and leaves out uid and city_id.
        /// </summary>
        private HubPort startGveRallyPort = MessageHub.inst.GetPortByAction("Rally:startGveRally");
        private const int MIN_LEVEL_PLAYER_CAN_BE_RALLY_WITHOUT_ALLIANCE = 20;
        /// <summary>
        /// March objects keyed by march id. OnMarchDataCreate adds or replaces entries.
        /// RemoveMarchHandler, OnMarchDataRemoved, DisposeMarch and OnRallCancelHandler take them
        /// out.
        /// </summary>
        protected Dictionary<long, March> _marchs;
        /// <summary>
        /// Maps a rally id to the March that carries that rally's attack. It is filled in
        /// OnMarchDataCreate for rally_attack, gve_rally_attack and fortress_attack rows with a
        /// positive rallyId. The first march seen for a rally is kept, and the entry is removed
        /// when the rally is cancelled.
        /// </summary>
        protected Dictionary<long, March> _raylly2marchAttack = new Dictionary<long, March>();

        /// <summary>
        /// Ids already passed to DisposeMarch, so a repeated call for the same id returns at once.
        /// The list is emptied only by Dispose, so an id stays here for the life of the instance.
        /// </summary>
        private List<long> _disposeMarchIdList;

        /// <summary>
        /// True between LoadScene and ExitScene; read through IsReady.
        /// </summary>
        bool isReady = false;

        /// <summary>
        /// Subscribes four table handlers: create, change, per-row remove and the parameterless
        /// removed event that fires after rows have left. It then attaches the five incoming-port
        /// handlers and registers one missile system per MissileType below count.
        /// </summary>
        public MarchSystem()
        {
            _marchs = new Dictionary<long, March>();
            _disposeMarchIdList = new List<long>();

            GameEngine.Instance.DBManager.DB_March.onDataCreate += OnMarchDataCreate;
            GameEngine.Instance.DBManager.DB_March.onDataChanged += OnMarchDataChanged;
            GameEngine.Instance.DBManager.DB_March.onDataRemove += OnMarchDataRemoved;
            GameEngine.Instance.DBManager.DB_March.onDataRemoved += OnMarchRowsRemoved;

            marchPushPort.AddEvent(OnMarchCommandPushRecived);
            marchRecall.AddEvent(RecallHandler);
            marchRemove.AddEvent(RemoveMarchHandler);
            cancelRall.AddEvent(OnRallCancelHandler);
            marchCollition.AddEvent(OnMarchCollitionHandler);

            //Register arrow & rock missiles
            int missileTypeCount = (int)MissileType.count;
            // Pairs enum value i with MissilePath[i]: 0 arrow_system gets Missile_Range_1 and 1
            // rock_system gets Missile_arty_1. The array therefore needs at least count entries,
            // in enum order.
            for (int i = 0; i < missileTypeCount; ++i)
            {
                MissileSystemManager.Instance.RegisterMissileSystem(((MissileType)i).ToString(), MissilePath[i]);
            }
        }

        /// <summary>
        /// Prefab paths indexed by MissileType value. The constructor reads entries 0 to count-1,
        /// so adding a missile type means adding its path at the same index.
        /// </summary>
        public static string[] MissilePath =
        {
            "Prefab/MissileSystem/Missile_Range_1",
            "Prefab/MissileSystem/Missile_arty_1",
        };

        /// <summary>
        /// Results of the local pre-checks (CanRally, CanReinforce, CanTrade and the kingdom test).
        /// Zero, successed, means the request may be sent. GetCheckTypeMsg turns any other value
        /// into warning text.
        /// </summary>
        public enum LocalMarchCheckType
        {
            successed,
            not_in_alliance = 1,            //String: march_send_not_in_alliance_warning
            /// <summary>
            /// Takes the value 2 implicitly. GetCheckTypeMsg has no case for it, so its warning
            /// would show the enum name.
            /// </summary>
            not_reach_level,
            not_special_building_hall_of_war = 3,   //String: march_send_no_hall_of_war_warning
            not_special_building_embassy = 4,       //String: march_need_embassy_for_reinforcement_warning
            not_special_buliding_market = 5,
            not_in_alliance_and_not_reach_the_level = 6,
            maxinum_march_slot = 7,                 //string: march_march_slots_exceeded_warning
            not_in_same_kingdom = 8,                //string: march_different_kingdom_warning
            already_in_rally = 9,                   //string: march_already_in_rally_warning
            already_in_reinforce = 10,              //string: toast_march_target_reinforced
            count_find_the_city = 11,
            count_find_the_user = 12,

        };
        /// <summary>
        /// Values below count are real missile systems and are registered in the constructor. count
        /// marks the end of that range. none lies past it and is never registered, so shooting with
        /// it finds no system.
        /// </summary>
        public enum MissileType
        {
            arrow_system,
            rock_system,
            count,
            none
        }


        #region public properies
        /// <summary>
        /// Read-only handle to the live dictionary, not a copy. Callers that add or remove entries
        /// change the collection this class works on.
        /// </summary>
        public Dictionary<long, March> marches
        {
            get
            {
                return _marchs;
            }
        }

        /// <summary>
        /// Sums three terms: the player alliance's rallies, its active attack marches, and 1 if any
        /// march targeting the alliance is demolishing a fortress. Example: 2 rallies, 3
        /// city_attack marches going out and 2 demolishing marches gives 2 + 3 + 1 = 6. Every
        /// access queries the tables again.
        /// </summary>
        public int allianceWarCount
        {
            get
            {
                List<MarchData> my_atk_marchs = DBManager.inst.DB_March.GetMarchesByAllianceId(PlayerData.inst.allianceId);
                List<RallyData> list_rallys = DBManager.inst.DB_Rally.GetRallyesByAllianceId(PlayerData.inst.allianceId);
                // A null rally list counts as zero rallies.
                int rallyCount = (list_rallys == null) ? 0 : list_rallys.Count;
                int marchCount = 0;
                int fortressCount = 0;
                for (int i = 0; i < my_atk_marchs.Count; ++i)
                {
                    // The state is treated as bit flags. Any overlap with marching, going or
                    // force_return counts as moving, so a state value that combines one of these
                    // bits with others also passes.
                    if (((int)my_atk_marchs[i].state & ((int)MarchData.MarchState.marching
                        | (int)MarchData.MarchState.going
                        | (int)MarchData.MarchState.force_return)) > 0)
                    {
                        // Because && binds tighter than ||, this reads (owner alliance is ours AND
                        // attack type) OR (target alliance is ours AND attack type). Marches both
                        // sent by and aimed at the alliance are counted, each only once.
                        if ((my_atk_marchs[i].ownerAllianceId == PlayerData.inst.allianceId)
                            && (my_atk_marchs[i].type == MarchData.MarchType.city_attack
                            || my_atk_marchs[i].type == MarchData.MarchType.encamp_attack
                            || my_atk_marchs[i].type == MarchData.MarchType.gather_attack
                            || my_atk_marchs[i].type == MarchData.MarchType.fortress_attack)
                            || (my_atk_marchs[i].targetAllianceId == PlayerData.inst.allianceId)
                            && (my_atk_marchs[i].type == MarchData.MarchType.city_attack
                            || my_atk_marchs[i].type == MarchData.MarchType.encamp_attack
                            || my_atk_marchs[i].type == MarchData.MarchType.gather_attack
                            || my_atk_marchs[i].type == MarchData.MarchType.fortress_attack))
                        {

                            ++marchCount;
                        }
                    }
                    // This test runs for every row, whatever the movement test above gave. It
                    // compares the state by equality, not by bit, and sets the count to 1 rather
                    // than adding, so several demolishing marches still add only one.
                    if (my_atk_marchs[i].targetAllianceId == PlayerData.inst.allianceId
                        && my_atk_marchs[i].state == MarchData.MarchState.demolishing_fortress)
                    {
                        fortressCount = 1;
                    }
                }
                return rallyCount + marchCount + fortressCount;
            }
        }
        #endregion
        /// <summary>
        /// Handles a marchCollision message by showing a one-button warning with the marching
        /// player's name and target X and Y. Nothing is shown if the payload does not parse to a
        /// Hashtable.
        /// </summary>
        private void OnMarchCollitionHandler(object orgSrc)
        {
            Hashtable ht;
            if (DatabaseTools.CheckAndParseOrgData(orgSrc, out ht))
            {
                // These defaults are what the popup shows for any key that UpdateData does not
                // fill.
                string start_name = string.Empty;
                int x = 0;
                int y = 0;
                DatabaseTools.UpdateData(ht, "player", ref start_name);
                DatabaseTools.UpdateData(ht, "x", ref x);
                DatabaseTools.UpdateData(ht, "y", ref y);
                {
                    UIManager.inst.OpenPopup("SingleButtonPopup", new SingleButtonPopup.Parameter
                        {
                            title = Utils.XLAT("id_uppercase_warning"),
                            description = string.Format("Attention, The player {0} is marching to X : {1} Y : {2}",
                            start_name,
                            x, y),
                            buttonClickEvent = null
                        });
                }
            }
        }
        
        /// <summary>
        /// On a cancel_rally message in PVP mode, this detaches and disposes the rally's attack
        /// march, then marks every other kept march of that rally as done with the rally attack and
        /// recalls it.
        /// </summary>
        void OnRallCancelHandler(object orgSrc)
        {
            if (null == orgSrc)
                return;
            Hashtable ht = orgSrc as Hashtable;
            if (null == ht || !ht.Contains("rally_id") || GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
                return;
            // long.Parse throws if rally_id is not a number; the Contains check above only ensures
            // the key exists.
            long rallid = long.Parse(ht["rally_id"].ToString());
            long owner_march_uid = 0;
            March owner_march = null;
            // The attack march is taken out of both dictionaries before the loop below runs over
            // _marchs. The loop then only sees the other marches of the rally. Disposal waits
            // until the loop has finished.
            if(_raylly2marchAttack.ContainsKey(rallid))
            {
                owner_march = _raylly2marchAttack[rallid];
                // If the stored March or its data is null, neither dictionary is changed and
                // owner_march_uid stays 0. The loop below then treats every march of the rally the
                // same way, and the March is still disposed at the end.
                if (null != owner_march && null != owner_march.marchData)
                {
                    owner_march_uid = owner_march.marchData.marchId;
                    if (_marchs.ContainsKey(owner_march.marchData.marchId))
                        _marchs.Remove(owner_march_uid);
                    _raylly2marchAttack.Remove(rallid);
                }
            }
            using (Dictionary<long, March>.Enumerator itor = _marchs.GetEnumerator())
            {
                while(itor.MoveNext())
                {
                    // Every march of the cancelled rally gets RallyAttackDone. Only those whose id
                    // differs from the attack march's id are also recalled.
                    if (itor.Current.Value.marchData.rallyId == rallid)
                    {
                        itor.Current.Value.RallyAttackDone();
                        if (itor.Current.Value.marchData.marchId == owner_march_uid)
                            continue;
                        itor.Current.Value.Recall();
                    }
                }
            }
            if (null != owner_march)
                owner_march.Dispose();
        }
        /// <summary>
        /// Called once a fortress attack finishes. Other kept marches that belong to a different
        /// alliance from the attacker and start at tile (x, y) get FortressAttackDone. Example: the
        /// attacker's alliance is 5 and the fortress is at (100, 200). A march from alliance 7
        /// starting at (100, 200) is notified; one from alliance 5 is skipped. Only X and Y are
        /// compared, not the kingdom. Nothing happens if marchId is not kept.
        /// </summary>
        public void SetFortressAttackDone(long marchId, int x, int y)
        {
            if(_marchs.ContainsKey(marchId))
            {
                March fortressAttackMarch = _marchs[marchId];
                using (Dictionary<long, March>.Enumerator itor = _marchs.GetEnumerator())
                {
                    while (itor.MoveNext())
                    {
                        if (itor.Current.Key == marchId)
                            continue;
                        if (itor.Current.Value.marchData.ownerAllianceId
                            == fortressAttackMarch.marchData.ownerAllianceId)
                            continue;
                        if (itor.Current.Value.marchData.startLocation.X == x
                            && itor.Current.Value.marchData.startLocation.Y == y)
                            itor.Current.Value.FortressAttackDone();
                    }
                }
            }
        }
        /// <summary>
        /// Looks the missile system up by the enum name used at registration. If the manager gives
        /// null, as for count or none, nothing happens. id goes to Shoot unchanged, so a later
        /// StopMissileShoot with the same id can address this volley.
        /// </summary>
        public void MissileShoot(MissileType type, Vector3 startPos, Vector3 endPos,int id = 0)
        {
            MissileSystem missileSystem = MissileSystemManager.Instance.GetMissileSystem(type.ToString());
            if (missileSystem != null)
            {
                missileSystem.Shoot(startPos, endPos,id);
            }
        }
        /// <summary>
        /// Mirrors MissileShoot: the same name lookup and the same id. A type with no registered
        /// system is ignored.
        /// </summary>
        public void StopMissileShoot(MissileType type, int id = 0)
        {
            MissileSystem missileSystem = MissileSystemManager.Instance.GetMissileSystem(type.ToString());
            if (missileSystem != null)
            {
                missileSystem.Stop(id);
            }
        }
        #region march done callback
        /// <summary>
        /// Public entry for a list of finished march ids. Each id kept in the dictionary gets
        /// RallyAttackDone. ids must not be null.
        /// </summary>
        public void MarchDoneHandler(List<long> ids)
        {
            RallyAttackCompleteHandler(ids);
        }

        /// <summary>
        /// On a marchDisappear message in PVP mode, this disposes the March and removes it from the
        /// dictionary. Ids not kept are ignored, and a non-numeric march_id makes long.Parse throw.
        /// </summary>
        void RemoveMarchHandler(object orgSrc)
        {
            if (null == orgSrc)
                return;
            Hashtable ht = orgSrc as Hashtable;
            if (null == ht || !ht.Contains("march_id") || GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
                return;
            long removeMarchId = long.Parse(ht["march_id"].ToString());
            if (_marchs.ContainsKey(removeMarchId))
            {
                // Dispose comes before Remove because the entry is the only reference used here to
                // reach the object.
                _marchs[removeMarchId].Dispose();
                _marchs.Remove(removeMarchId);
            }
        }

        /// <summary>
        /// On a recall message in PVP mode, this runs Recall on the kept March only. Unlike
        /// Recall(long), it sends no request, since it reacts to a recall that has already been
        /// reported.
        /// </summary>
        void RecallHandler(object orgSrc)
        {
            if (null == orgSrc)
                return;
            Hashtable ht = orgSrc as Hashtable;
            if (null == ht || !ht.Contains("march_id") || GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
                return;
            long recallMarchId = long.Parse(ht["march_id"].ToString());
            if (marches.ContainsKey(recallMarchId))
            {
                marches[recallMarchId].Recall();
            }
        }

        /// <summary>
        /// Maps the dragon march dialog's order type to a request. The three attack variants go
        /// straight to SendMarchCall with their type string; the rest go through the named Start
        /// wrappers, which also end in SendMarchCall. A value not listed does nothing and never
        /// calls the callback.
        /// </summary>
        public void StartMarch(MarchAllocDlg_Dragon.MarchType marchType, Coordinate target,
            Hashtable troops, bool withDragon,System.Action<bool, object> OnStartMarchCallback = null)
        {
            switch (marchType)
            {
                case MarchAllocDlg_Dragon.MarchType.cityAttack:
                    SendMarchCall(target, troops, "city_attack", withDragon, OnStartMarchCallback);
                    break;
                case MarchAllocDlg_Dragon.MarchType.encampAttack:
                    SendMarchCall(target, troops, "encamp_attack", withDragon, OnStartMarchCallback);
                    break;
                case MarchAllocDlg_Dragon.MarchType.gatherAttack:
                    SendMarchCall(target, troops, "gather_attack", withDragon, OnStartMarchCallback);
                    break;
                case MarchAllocDlg_Dragon.MarchType.encamp:
                    StartEncamp(target, troops, withDragon, OnStartMarchCallback);
                    break;
                case MarchAllocDlg_Dragon.MarchType.gather:
                    StartGather(target, troops, withDragon, OnStartMarchCallback);
                    break;
                case MarchAllocDlg_Dragon.MarchType.monsterAttack:
                    StartAttackMonster(target, troops, withDragon, OnStartMarchCallback);
                    break;
                case MarchAllocDlg_Dragon.MarchType.miniWonderAttack:
                    StartAttackMiniWonder(target, troops, withDragon, OnStartMarchCallback);
                    break;
                case MarchAllocDlg_Dragon.MarchType.fortressAttack:
                    StartFortressAttack(target, troops, withDragon, OnStartMarchCallback);
                    break;
                case MarchAllocDlg_Dragon.MarchType.fortressReinforce:
                    StartFortressReinforce(target, troops, withDragon, OnStartMarchCallback);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Same mapping as the overload above, for the other dialog's MarchType enum. Both
        /// overloads send identical type strings, so they must be changed together.
        /// </summary>
        public void StartMarch(MarchAllocDlg.MarchType marchType, Coordinate target,
            Hashtable troops, bool withDragon, System.Action<bool, object> OnStartMarchCallback = null)
        {
            switch (marchType)
            {
                case MarchAllocDlg.MarchType.cityAttack:
                    SendMarchCall(target, troops, "city_attack", withDragon, OnStartMarchCallback);
                    break;
                case MarchAllocDlg.MarchType.encampAttack:
                    SendMarchCall(target, troops, "encamp_attack", withDragon, OnStartMarchCallback);
                    break;
                case MarchAllocDlg.MarchType.gatherAttack:
                    SendMarchCall(target, troops, "gather_attack", withDragon, OnStartMarchCallback);
                    break;
                case MarchAllocDlg.MarchType.encamp:
                    StartEncamp(target, troops, withDragon, OnStartMarchCallback);
                    break;
                case MarchAllocDlg.MarchType.gather:
                    StartGather(target, troops, withDragon, OnStartMarchCallback);
                    break;
                case MarchAllocDlg.MarchType.monsterAttack:
                    StartAttackMonster(target, troops, withDragon, OnStartMarchCallback);
                    break;
                case MarchAllocDlg.MarchType.miniWonderAttack:
                    StartAttackMiniWonder(target, troops, withDragon, OnStartMarchCallback);
                    break;
                case MarchAllocDlg.MarchType.fortressAttack:
                    StartFortressAttack(target, troops, withDragon, OnStartMarchCallback);
                    break;
                case MarchAllocDlg.MarchType.fortressReinforce:
                    StartFortressReinforce(target, troops, withDragon, OnStartMarchCallback);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Generic attack with type "attack". Slot and kingdom checks happen in SendMarchCall.
        /// </summary>
        public void StartAttack(Coordinate target, Hashtable troops, bool withDragon,System.Action<bool,object> callback = null)
        {
            SendMarchCall(target, troops, "attack", withDragon,callback);
        }

        /// <summary>
        /// Sends a scout request after the slot and kingdom checks, without troops or dragon. If a
        /// peace shield job is running, the request goes out only when the player picks Yes in the
        /// confirmation; No does nothing. No response callback is given.
        /// </summary>
        public void StartScout(Coordinate target)
        {
            if (isMarchSlotFull)
            {
                ShowMaxMarchSlotMessage();
                return;
            }

            if (target.K != PlayerData.inst.playerCityData.cityLocation.K)
            {
                ShopWaringMessage(LocalMarchCheckType.not_in_same_kingdom);
                return;
            }
            // A non-zero job id means a peace shield is active, so the player is warned before
            // scouting.
            if (PlayerData.inst.playerCityData.peaceShieldJobId != 0)
            {
                UIManager.inst.OpenPopup("ConfirmWithPeaceShield", new DoubleButtonPopup.Parameter
                {
                    setType = DoubleButtonPopup.SetType.TITLE | DoubleButtonPopup.SetType.DESCRIPTION | DoubleButtonPopup.SetType.LEFT
                    | DoubleButtonPopup.SetType.RIGHT,
                    title = ScriptLocalization.Get("id_uppercase_confirm", false),
                    description = ScriptLocalization.Get("item_boost_peaceshield_break_confirm_description", false),
                    leftButtonText = ScriptLocalization.Get("id_uppercase_no", false),
                    rightButtonText = ScriptLocalization.Get("id_uppercase_yes", false),
                    leftButtonClickEvent = null,
                    rightButtonClickEvent = () =>
                    {
                        // Built inside the Yes handler, so the job id is created at click time,
                        // not when the popup opens.
                        Hashtable hashtable = new Hashtable();
                        hashtable.Add("city_id", GameEngine.Instance.PlayerData.cityId);
                        hashtable.Add("job_id", ClientIdCreater.CreateLongId(ClientIdCreater.IdType.EVENT).ToString());
                        hashtable.Add("type", "scout");
                        hashtable.Add("k", target.K);
                        hashtable.Add("x", target.X);
                        hashtable.Add("y", target.Y);
                        scoutPort.SendRequest(hashtable, null, true);
                    }
                });
            }
            else
            {
                // Same payload as the confirmed branch; the two must stay identical.
                Hashtable hashtable = new Hashtable();
                hashtable.Add("city_id", GameEngine.Instance.PlayerData.cityId);
                hashtable.Add("job_id", ClientIdCreater.CreateLongId(ClientIdCreater.IdType.EVENT).ToString());
                hashtable.Add("type", "scout");
                hashtable.Add("k", target.K);
                hashtable.Add("x", target.X);
                hashtable.Add("y", target.Y);
                scoutPort.SendRequest(hashtable, null, true);
            }
        }

        /// <summary>
        /// Shows the text as given, with no localization, in a one-button warning popup whose
        /// button only closes it.
        /// </summary>
        void ShopWaringMessage(string message)
        {
            UIManager.inst.OpenPopup("MessageBoxWith1Button", new MessageBoxWith1Button.Parameter
            {
                Title = Utils.XLAT("id_uppercase_warning"),
                Content = message,
                Okay = Utils.XLAT("id_uppercase_okay"),
                OkayCallback = null,
            });
        }

        /// <summary>
        /// Turns a check result into text through GetCheckTypeMsg before showing it, so unmapped
        /// results show their enum name.
        /// </summary>
        void ShopWaringMessage(LocalMarchCheckType type)
        {
            string lstr = GetCheckTypeMsg(type);
            ShopWaringMessage(lstr);

        }

        /// <summary>
        /// Chooses among four popups from two facts: whether VIP is active and whether all three
        /// march-limit researches are done. With neither, two buttons lead to the university or to
        /// VIP. Without VIP only, a button leads to VIP. With only research missing, a button leads
        /// to the university. With both present, a plain slots-exceeded warning appears.
        /// </summary>
        public void ShowMaxMarchSlotMessage()
        {
            bool VIPActived = PlayerData.inst.hostPlayer.VIPActive;
            bool canGetAddMarchByResearch = true;
            string researchID = string.Empty;
            // Checks research_troop_march_limit_1_1, _2_1 and _3_1 in order and stops at the first
            // not yet researched. Example: if 1 is done and 2 is not, researchID is
            // research_troop_march_limit_2_1 and the flag is false. researchID is only filled when
            // the flag ends false, which is also the only case where the university buttons using
            // it appear.
            for (int i = 1; i <= 3; ++i)
            {
                string id = string.Format("research_troop_march_limit_{0}_1", i);
                canGetAddMarchByResearch &= ResearchManager.inst.IsResearched(id);
                if (!canGetAddMarchByResearch)
                {
                    researchID = id;
                    break;
                }
            }
            int maxMarchSlot = PlayerData.inst.playerCityData.marchSlot;
            if (!VIPActived && !canGetAddMarchByResearch)
            {
                MessageBoxWith2ButtonsPopup.Parameter messageData = new MessageBoxWith2ButtonsPopup.Parameter();
                messageData.titleString = Utils.XLAT("vip_tip_title");
                messageData.contentString = string.Format("{0} \n \n {1}", string.Format("{0}" + Utils.XLAT("vip_march_slots_full_description"), string.Empty, maxMarchSlot),
                                                                      Utils.XLAT("vip_research_march_slots_description"));
                messageData.leftLabelString = Utils.XLAT("vip_go_to_university_button");
                messageData.rightLabelString = Utils.XLAT("vip_activate_button");
                messageData.onLeftBtnClick = () =>
                {
                    // Without a university, a toast asks the player to build one for 4 seconds.
                    // With one, all popups are closed and the research detail for the first
                    // missing research opens at the end of the frame.
                    if (CitadelSystem.inst.GetUniversity() == null)
                    {
                        UIManager.inst.toast.Show(Utils.XLAT("vip_tip_build_university_description"), null, 4.0f, false);

                    }
                    else
                    {
                        ResearchDetailDlg.Parameter param = new ResearchDetailDlg.Parameter();
                        param.techLevelInternalID = ConfigManager.inst.DB_TechLevels[researchID].InternalID;
                        Utils.ExecuteAtTheEndOfFrame(() =>
                        {
                            UIManager.inst.CloseAllPopup();
                            UIManager.inst.OpenDlg("Research/ResearchDetailDlg", param, true, true, true);
                        });
                    }
                };
                messageData.onRightBtnClick = () =>
                {
                    UIManager.inst.CloseAllPopup();
                    UIManager.inst.OpenDlg("VIP/VipBaseDlg", null, true, true, true);
                };
                UIManager.inst.OpenPopup("MessageBoxWith2ButtonsPopup", messageData);
            }
            else if (!VIPActived)
            {
                MessageBoxWith1Button.Parameter messageData = new MessageBoxWith1Button.Parameter();
                messageData.Title = Utils.XLAT("vip_tip_title");
                messageData.Content = string.Format(Utils.XLAT("vip_march_slots_full_description"), maxMarchSlot);
                messageData.Okay = Utils.XLAT("vip_activate_button");
                messageData.OkayCallback = () =>
                {
                    UIManager.inst.CloseAllPopup();
                    UIManager.inst.OpenDlg("VIP/VipBaseDlg", null, true, true, true);
                };
                UIManager.inst.OpenPopup("MessageBoxWith1Button", messageData);
            }
            else if (!canGetAddMarchByResearch)
            {
                MessageBoxWith1Button.Parameter messageData = new MessageBoxWith1Button.Parameter();
                messageData.Title = Utils.XLAT("vip_tip_title");
                messageData.Content = string.Format("{0}" + Utils.XLAT("vip_research_march_slots_description"), string.Empty, maxMarchSlot);
                messageData.Okay = Utils.XLAT("vip_go_to_university_button");
                messageData.OkayCallback = () =>
                {
                    // Same university handling as the two-button branch above: a toast if none is
                    // built, otherwise the detail for researchID.
                    if (CitadelSystem.inst.GetUniversity() == null)
                    {
                        UIManager.inst.toast.Show(Utils.XLAT("vip_tip_build_university_description"), null, 4.0f, false);

                    }
                    else
                    {
                        ResearchDetailDlg.Parameter param = new ResearchDetailDlg.Parameter();
                        param.techLevelInternalID = ConfigManager.inst.DB_TechLevels[researchID].InternalID;
                        Utils.ExecuteAtTheEndOfFrame(() =>
                        {
                            UIManager.inst.CloseAllPopup();
                            UIManager.inst.OpenDlg("Research/ResearchDetailDlg", param, true, true, true);
                        });
                    }
                };
                UIManager.inst.OpenPopup("MessageBoxWith1Button", messageData);
            }
            else
            {
                // Both slot sources are already in place, so only the plain warning is shown and
                // there is no follow-up action.
                MessageBoxWith1Button.Parameter messageData = new MessageBoxWith1Button.Parameter();
                messageData.Title = Utils.XLAT("vip_tip_title");
                messageData.Content = Utils.XLAT("march_march_slots_exceeded_warning");
                messageData.Okay = "OK";
                UIManager.inst.OpenPopup("MessageBoxWith1Button", messageData);
            }
        }

        /// <summary>
        /// This and the wrappers below only fix the type string. Slot and kingdom checks, the
        /// payload and the point where the callback is skipped on failure are all in SendMarchCall.
        /// </summary>
        public void StartGather(Coordinate target, Hashtable troops, bool withDragon,System.Action<bool,object> callback = null)
        {
            SendMarchCall(target, troops, "gather", withDragon,callback);
        }

        public void StartEncamp(Coordinate target, Hashtable troops, bool withDragon,System.Action<bool,object> callback = null)
        {
            SendMarchCall(target, troops, "encamp", withDragon, callback);
        }

        public void StartAttackMonster(Coordinate target, Hashtable troops, bool withDragon, System.Action<bool, object> callback = null)
        {
            SendMarchCall(target, troops, "monster_attack", withDragon, callback);
        }

        public void StartAttackMiniWonder(Coordinate target, Hashtable troops, bool withDragon, System.Action<bool, object> callback = null)
        {
            SendMarchCall(target, troops, "wonder_attack", withDragon, callback);
        }

        public void StartFortressReinforce(Coordinate target, Hashtable troops, bool withDragon, System.Action<bool, object> callback = null)
        {
            SendMarchCall(target, troops, "fortress_reinforce", withDragon, callback);
        }
        public void StartFortressAttack(Coordinate target, Hashtable troops, bool withDragon, System.Action<bool, object> callback = null)
        {
            SendMarchCall(target, troops, "fortress_attack", withDragon, callback);
        }

        /// <summary>
        /// Sends a resource trade to an alliance member after the march slot check, without
        /// CanTrade or a kingdom check. When the response names a job whose data has a resource
        /// class, a chat trade message with that resource's text key is posted. The caller's
        /// callback always runs at the end with the raw result and data.
        /// </summary>
        public void StartTrade(long targetUid, Hashtable resources, System.Action<bool, object> callback)
        {
            if (isMarchSlotFull)
            {
                ShowMaxMarchSlotMessage();
                return;
            }
            tradePort.SendRequest(Utils.Hash(
                "help_uid", targetUid,
                "resource", resources
            ), (bool result, object orgData) =>
            {                   
                Hashtable resultData;
                // The return value is ignored; the null check on resultData below is what gates
                // the chat message.
                DatabaseTools.CheckAndParseOrgData(orgData, out resultData);

                Debug.Log(Utils.Object2Json(orgData));

                if (resultData != null && resultData.ContainsKey("job_id"))
                {
                    long jobId = 0;
                    if (long.TryParse(resultData["job_id"].ToString(), out jobId))
                    {
                        JobHandle job = JobManager.Instance.GetJob(jobId);
                        if (null != job)
                        {
                            Debug.Log("Job" + Utils.Object2Json(job.Data));
                            if (null != job.Data as Hashtable)
                            {
                                Hashtable jobData = job.Data as Hashtable;
                                if (jobData.ContainsKey("class"))
                                {
                                    string resourceStr = string.Empty;
                                    // Maps food, wood, ore and silver to their text keys. Any
                                    // other class leaves the key empty, and the chat message is
                                    // still sent with it.
                                    switch (jobData["class"].ToString())
                                    {
                                        case "food":
                                            resourceStr = "id_food";
                                            break;
                                        case "wood":
                                            resourceStr = "id_wood";
                                            break;
                                        case "ore":
                                            resourceStr = "id_ore";
                                            break;
                                        case "silver":
                                            resourceStr = "id_silver";
                                            break;
                                    }
                                    ChatMessageManager.SendTradeMessage(resourceStr);
                                }
                            }
                        }
                    }
                }

                if (null != callback)
                    callback(result, orgData);
            }

            , true);
        }

        /// <summary>
        /// Sends a reinforcement after the slot check and CanReinforce. Any result other than
        /// successed, including already_in_reinforce, shows its warning and sends nothing. The
        /// payload carries X and Y but no kingdom.
        /// </summary>
        public void StartReinforce(Coordinate target, Hashtable troops, bool withDragon, System.Action<bool, object> callback)
        {
            if (isMarchSlotFull)
            {
                ShowMaxMarchSlotMessage();
                return;
            }
            LocalMarchCheckType checkResult = CanReinforce(target);
            if (checkResult == LocalMarchCheckType.successed)
            {
                reinforcePort.SendRequest(Utils.Hash(
                "uid", PlayerData.inst.uid,
                "city_id", PlayerData.inst.cityId,
                "x", target.X,
                "y", target.Y,
                "with_dragon", withDragon ? 1 : 0,
                "troops", troops
            ), callback, true);
            }
            else
                ShopWaringMessage(checkResult);
        }

        /// <summary>
        /// Like StartReinforce, but for a fortress, and already_in_reinforce is also allowed. The
        /// tile owner already having reinforcements does not block joining the fortress garrison.
        /// </summary>
        public void StartJoinFortress(Coordinate target, Hashtable troops, bool withDragon, System.Action<bool, object> callback)
        {
            if (isMarchSlotFull)
            {
                ShowMaxMarchSlotMessage();
                return;
            }
            LocalMarchCheckType checkResult = CanReinforce(target);
            if (checkResult == LocalMarchCheckType.successed || checkResult == LocalMarchCheckType.already_in_reinforce)
            {
                reinforceFortressPort.SendRequest(Utils.Hash(
                "uid", PlayerData.inst.uid,
                "city_id", PlayerData.inst.cityId,
                "x", target.X,
                "y", target.Y,
                "with_dragon", withDragon ? 1 : 0,
                "troops", troops
                ), callback, true);
            }
            else
                ShopWaringMessage(checkResult);
        }

        /// <summary>
        /// Starts a rally after CanRally (alliance, hall of war, duplicate rally, slots). On a
        /// response carrying rally.rally_id, the rally row is looked up locally and a chat message
        /// announces it. The callback runs for every response, success or not.
        /// </summary>
        public void StartRally(Coordinate target, Hashtable troops, int waitTime, bool withDragon, System.Action<bool, object> callback = null)
        {
            LocalMarchCheckType checkResult = CanRally(target);
            if (checkResult == LocalMarchCheckType.successed)
            {
                startRallyPort.SendRequest(Utils.Hash(
                "uid", PlayerData.inst.uid,
                "alliance_id", PlayerData.inst.allianceId,
                "city_id", PlayerData.inst.cityId,
                "x", target.X,
                "y", target.Y,
                "rally_time", waitTime,
                "with_dragon", withDragon ? 1 : 0,
                "troops", troops
            ), (bool result, object orgData) =>
            {
                Hashtable resultData;
                DatabaseTools.CheckAndParseOrgData(orgData, out resultData);
                if (resultData != null && resultData.ContainsKey("rally"))
                {
                    Hashtable rallyHashtable;
                    DatabaseTools.CheckAndParseOrgData(resultData["rally"], out rallyHashtable);
                    if (rallyHashtable != null)
                    {
                        long rallyId = -1;
                        if (long.TryParse(rallyHashtable["rally_id"].ToString(), out rallyId))
                        {
                            RallyData rallyData = DBManager.inst.DB_Rally.Get(rallyId);
                            // The chat message is sent only if the rally row is already in
                            // DB_Rally when this callback runs; otherwise it is silently skipped.
                            if (rallyData != null)
                                ChatMessageManager.SendStartRallyMessage(rallyData.rallyId, rallyData.location);
                        }
                    }
                }

                if (null != callback)
                    callback(result, orgData);
            }, true);
            }
            else
                ShopWaringMessage(checkResult);
        }

        /// <summary>
        /// GvE version of StartRally: the same CanRally gate and the same chat announcement and
        /// callback handling. The request adds boss_index and sends only the alliance id as the
        /// player identifier.
        /// </summary>
        public void StartGvERally(Coordinate target, int bossIndex, Hashtable troops,
            int waitTime, bool withDragon, System.Action<bool, object> callback)
        {
            LocalMarchCheckType checkResult = CanRally(target);
            if (checkResult == LocalMarchCheckType.successed)
            {
                Hashtable postData = new Hashtable();
                postData["alliance_id"] = PlayerData.inst.allianceId;
                postData["x"] = target.X;
                postData["y"] = target.Y;
                postData["boss_index"] = bossIndex;
                postData["troops"] = troops;
                postData["with_dragon"] = withDragon ? 1 : 0;
                postData["rally_time"] = waitTime;

                startGveRallyPort.SendRequest(postData, (bool result, object orgData) =>
                {
                    Hashtable resultData;
                    DatabaseTools.CheckAndParseOrgData(orgData, out resultData);
                    if (resultData != null && resultData.ContainsKey("rally"))
                    {
                        Hashtable rallyHashtable;
                        DatabaseTools.CheckAndParseOrgData(resultData["rally"], out rallyHashtable);
                        if (rallyHashtable != null)
                        {
                            long rallyId = -1;
                            if (long.TryParse(rallyHashtable["rally_id"].ToString(), out rallyId))
                            {
                                RallyData rallyData = DBManager.inst.DB_Rally.Get(rallyId);
                                if (rallyData != null)
                                {
                                    ChatMessageManager.SendStartRallyMessage(rallyData.rallyId, rallyData.location);
                                }
                            }
                        }
                    }

                    if (null != callback)
                        callback(result, orgData);
                }, true);
            }
            else
                ShopWaringMessage(checkResult);
        }

        /// <summary>
        /// Joins an existing rally with no local checks; slot limits and the rest are left to the
        /// request's result passed to callback.
        /// </summary>
        public void JoinRally(long rallyId, Hashtable troops, bool withDragon,System.Action<bool,object> callback = null)
        {
            joinRallyPort.SendRequest(Utils.Hash(
                "uid", PlayerData.inst.uid,
                "alliance_id", PlayerData.inst.allianceId,
                "city_id", PlayerData.inst.cityId,
                "rally_id", rallyId,
                "with_dragon", withDragon ? 1 : 0,
                "troops", troops
            ), callback, true);
        }
        #endregion

        #region private util methods
        /// <summary>
        /// Shared path for every troop march. It stops with a popup when march slots are full or
        /// the target lies in another kingdom, and in those cases the callback is never called.
        /// Otherwise it sends a fresh client event id as job_id with the type, target, dragon flag
        /// (1 or 0) and troops.
        /// </summary>
        private void SendMarchCall(Coordinate target, Hashtable troops, string type, bool withDragon, System.Action<bool, object> callback = null)
        {           
            if (isMarchSlotFull)
            {
                ShowMaxMarchSlotMessage();
                return;
            }
            if (target.K != PlayerData.inst.playerCityData.cityLocation.K)
            {
                ShopWaringMessage(LocalMarchCheckType.not_in_same_kingdom);
                return;
            }
            Hashtable hashtable = new Hashtable();
            hashtable.Add("city_id", GameEngine.Instance.PlayerData.cityId);
            hashtable.Add("job_id", ClientIdCreater.CreateLongId(ClientIdCreater.IdType.EVENT).ToString());
            hashtable.Add("type", type);
            hashtable.Add("k", target.K);
            hashtable.Add("x", target.X);
            hashtable.Add("y", target.Y);
            hashtable.Add("with_dragon", withDragon ? 1 : 0);
            hashtable.Add("troops", troops);
            marchPort.SendRequest(hashtable, callback, true);
        }

        /// <summary>
        /// Ids with no kept March are skipped. The loop only calls into each March and does not
        /// change the dictionary.
        /// </summary>
        private void RallyAttackCompleteHandler(List<long> ids)
        {
            using (List<long>.Enumerator etor = ids.GetEnumerator())
            {
                while (etor.MoveNext())
                {
                    long id = etor.Current;

                    if (marches.ContainsKey(id))
                    {
                        marches[id].RallyAttackDone();
                    }
                }
            }
        }

        /// <summary>
        /// Drops the entry from the dictionary without calling Dispose on the March, unlike
        /// RemoveMarchHandler and OnMarchDataRemoved. Only the first call per id has any effect
        /// during the instance's lifetime.
        /// </summary>
        public void DisposeMarch(long marchId)
        {
            if (_disposeMarchIdList.Contains(marchId))
                return;
            _disposeMarchIdList.Add(marchId);

            _marchs.Remove(marchId);
        }
        #endregion

        #region event listening
        public void OnMarchCommandPushRecived(object orgSrc)
        {
            if (null == orgSrc)
                return;
            Hashtable ht = orgSrc as Hashtable;
            if (null == ht || !ht.Contains("skill") || !ht.Contains("march_id") || GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
                return;
        }

        /// <summary>
        /// Empties both collections and unloads all missile systems. The table and port
        /// subscriptions from the constructor are left in place.
        /// </summary>
        public void Dispose()
        {
            _marchs.Clear();
            _disposeMarchIdList.Clear();

            MissileSystemManager.Instance.UnloadAll();
        }

        /// <summary>
        /// The kept March reloads its controller first; the time-bar job of the player's own march
        /// is then brought up to date from the current row.
        /// </summary>
        public void OnMarchDataChanged(long marchId)
        {
            if (_marchs.ContainsKey(marchId))
                _marchs[marchId].ReloadControler();

            MarchData data = DBManager.inst.DB_March.Get(marchId);
            if (data != null && data.ownerUid == PlayerData.inst.uid)
            {
                UpdateMarchJob(data);
            }
        }

        /// <summary>
        /// The time bar's job of each own march, by march id.
        /// </summary>
        private Dictionary<long, long> _marchJobIds = new Dictionary<long, long>();

        /// <summary>
        /// An own march that is not a rally's has a client job on the time bar, as RallyData gives
        /// the rally's march: its event follows the march's state, its times the march's; a state the
        /// bar shows no row for drops it.
        /// </summary>
        private void UpdateMarchJob(MarchData data)
        {
            JobEvent jobEvent = JobEvent.JOB_UNKNOWN;
            if (data.rallyId == 0)
            {
                // The first matching state wins, so a march that reports both expedition and
                // return shows as marching. Rally marches and any other state keep JOB_UNKNOWN,
                // and their job is dropped below.
                if (data.IsExpedition)
                    jobEvent = JobEvent.JOB_PVP_MARCHING;
                else if (data.IsReturn)
                    jobEvent = JobEvent.JOB_PVP_RETURNING;
                else if (data.state == MarchData.MarchState.gathering)
                    jobEvent = JobEvent.JOB_PVP_GATHERING;
                else if (data.IsEncamp)
                    jobEvent = JobEvent.JOB_PVP_ENCAMPING;
                else if (data.state == MarchData.MarchState.reinforcing)
                    jobEvent = JobEvent.JOB_PVP_REINFORCING;
            }
            long jobId;
            // A recorded job id whose job no longer exists yields a null handle, so a new job is
            // created and its id overwrites the stale entry.
            JobHandle handle = _marchJobIds.TryGetValue(data.marchId, out jobId) ? JobManager.Instance.GetJob(jobId) : null;
            if (jobEvent == JobEvent.JOB_UNKNOWN)
            {
                RemoveMarchJob(data.marchId);
            }
            else if (handle != null)
            {
                // Reset keeps the same job id, so the map entry stays valid.
                handle.Reset(jobEvent, data.timeDuration.startTime, data.timeDuration.endTime);
            }
            else
            {
                Hashtable jobData = new Hashtable();
                jobData["marchId"] = data.marchId;
                jobData["marchData"] = data;
                _marchJobIds[data.marchId] = JobManager.Instance.CreateClientJob(jobEvent, data.timeDuration.startTime, data.timeDuration.endTime, jobData, null);
            }
        }

        /// <summary>
        /// Once rows have left the table (it raises their change while they are still in it), the
        /// jobs of the marches gone are dropped.
        /// </summary>
        private void OnMarchRowsRemoved()
        {
            // Gone ids are gathered first because RemoveMarchJob removes keys from _marchJobIds,
            // which cannot change while its Keys are being enumerated.
            List<long> gone = new List<long>();
            foreach (long marchId in _marchJobIds.Keys)
            {
                if (DBManager.inst.DB_March.Get(marchId) == null)
                    gone.Add(marchId);
            }
            for (int i = 0; i < gone.Count; i++)
                RemoveMarchJob(gone[i]);
        }

        /// <summary>
        /// The map entry goes before the job. An id with no job does nothing, so calling this twice
        /// is harmless.
        /// </summary>
        private void RemoveMarchJob(long marchId)
        {
            long jobId;
            if (_marchJobIds.TryGetValue(marchId, out jobId))
            {
                _marchJobIds.Remove(marchId);
                JobManager.Instance.RemoveJob(jobId);
            }
        }

        /// <summary>
        /// Builds the March for a new row before reading the row. It gives the player's own march a
        /// time-bar job, records rally attack marches under their rally id, and stores the March in
        /// the dictionary. The row must exist, because its fields are read without a null check.
        /// </summary>
        public void OnMarchDataCreate(long marchId)
        {
            March village = new March(marchId);

            MarchData _marchData = DBManager.inst.DB_March.Get(marchId);
            if (_marchData.ownerUid == PlayerData.inst.uid)
            {
                UpdateMarchJob(_marchData);
            }
            if (_marchData.rallyId > 0)
            {
                if(_marchData.type == MarchData.MarchType.rally_attack
                    || _marchData.type == MarchData.MarchType.gve_rally_attack
                    || _marchData.type == MarchData.MarchType.fortress_attack)
                {
                    // If a rally already has an attack march recorded, a later one with the same
                    // rally id is not stored.
                    if (!_raylly2marchAttack.ContainsKey(_marchData.rallyId))
                    {
                        _raylly2marchAttack.Add(_marchData.rallyId, village);
                    }
                }
            }

            // An entry with the same id is replaced, and the earlier March is not disposed here.
            if (_marchs.ContainsKey(marchId))
            {
                _marchs[marchId] = village;
            }
            else
            {
                _marchs.Add(marchId, village);
            }
        }

        /// <summary>
        /// Per-row removal: disposes and drops the March, but only in PVP mode; in other modes the
        /// entry stays. Time-bar jobs are handled separately, in OnMarchRowsRemoved, once the rows
        /// are gone.
        /// </summary>
        public void OnMarchDataRemoved(long marchId)
        {
            if (_marchs.ContainsKey(marchId) && GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode)
            {
                _marchs[marchId].Dispose();
                _marchs.Remove(marchId);
            }
        }

        /// <summary>
        /// True when the current player is at either end of a march, as its starter or its target.
        /// </summary>
        protected bool IsOwner(long startUserId, long endUserId)
        {
            return (startUserId == PlayerData.inst.uid) || (endUserId == PlayerData.inst.uid);
        }
        #endregion

        #region recall message
        /// <summary>
        /// Recalls one of the player's marches. Reinforcing, camping or gathering marches are
        /// recalled with a direct request, and the local March is recalled only when the request
        /// succeeds. Any other state opens MarchRecallDlg, which is handed RecallCallBack to call.
        /// An id with no row does nothing.
        /// </summary>
        public void Recall(long marchId)
        {
            MarchData data = DBManager.inst.DB_March.Get(marchId);
            if (data != null)
            {
                // Bit test: a state sharing any bit with reinforcing, camp or gathering takes the
                // direct path.
                if (((int)data.state & ((int)MarchData.MarchState.reinforcing | (int)MarchData.MarchState.camp | (int)MarchData.MarchState.gathering)) > 0)
                {
                    recallPort.SendRequest(Utils.Hash(
                        "march_id", marchId), (bool ret, object orgData) =>
                        {
                            if (ret)
                            {
                                RecallCallBack(marchId);

                            }
                        }, true);
                }
                else
                {
                    UIManager.inst.OpenDlg("MarchRecallDlg",
                        new MarchCallbackDlg.Parameter()
                        {
                            marchId = data.marchId,
                            recallHandler = RecallCallBack
                        }, true, true, true);
                }
            }
        }

        /// <summary>
        /// Recalls only the local March view; it sends nothing and ignores ids that are not kept.
        /// </summary>
        public void RecallCallBack(long marchId)
        {
            if (_marchs.ContainsKey(marchId))
            {
                _marchs[marchId].Recall();
            }
        }
        #endregion

        /// <summary>
        /// The cancel port is looked up on each call. The rally's local marches change only when
        /// the cancel_rally message arrives in OnRallCancelHandler.
        /// </summary>
        public void CancelRally(long rallyId)
        {
            MessageHub.inst.GetPortByAction("Rally:cancelRally").SendRequest(Utils.Hash(
                "uid", PlayerData.inst.uid,
                "alliance_id", PlayerData.inst.allianceId,
                "rally_id", rallyId
            ), OnCancelRallyCallback, true);
        }

        /// <summary>
        /// Closes the current dialog on both success and failure. On failure it also shows errmsg
        /// when the payload parses and the message is non-empty.
        /// </summary>
        public void OnCancelRallyCallback(bool result, object orgData)
        {
            if (result)
            {
                UIManager.inst.CloseDlg();
            }
            else
            {
                UIManager.inst.CloseDlg();
                Hashtable hash;
                if (DatabaseTools.CheckAndParseOrgData(orgData, out hash))
                {
                    if (!string.IsNullOrEmpty(hash["errmsg"].ToString()))
                    {
                        ShopWaringMessage(hash["errmsg"].ToString());
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds the controller of every kept March, then marks the system ready. The March
        /// objects themselves survived ExitScene; only their views were deleted.
        /// </summary>
        public void LoadScene()
        {
            using (Dictionary<long, March>.ValueCollection.Enumerator etor = _marchs.Values.GetEnumerator())
            {
                while (etor.MoveNext())
                {
                    etor.Current.ReloadControler();
                }
            }
            isReady = true;
        }

        public bool IsReady
        {
            get
            {
                return isReady;
            }
        }

        /// <summary>
        /// Deletes every March's view but keeps the objects and the dictionary, so LoadScene can
        /// rebuild them. It also clears IsReady and any missiles in flight.
        /// </summary>
        public void ExitScene()
        {
            using (Dictionary<long, March>.ValueCollection.Enumerator etor = _marchs.Values.GetEnumerator())
            {
                while (etor.MoveNext())
                {
                    etor.Current.DeleteView();
                }
            }
            isReady = false;

            MissileSystemManager.Instance.ClearAllMissiles();
        }

        /// <summary>
        /// Asks for confirmation, and only the right button sends the embassy send-back request for
        /// the given uid; the left button does nothing. No response callback is given.
        /// </summary>
        public void SendTroopHome(long marchUid)
        {
            UIManager.inst.OpenPopup("DoubleButtonPopup", new DoubleButtonPopup.Parameter
            {
                title = "Warning",
                description = "Are you sure you want send this troop back?",
                leftButtonClickEvent = null,
                rightButtonClickEvent = () =>
                {
                    MessageHub.inst.GetPortByAction("City:sendEmbassyTroopsBack").SendRequest(Utils.Hash(
                    "uid", PlayerData.inst.uid,
                    "city_id", PlayerData.inst.cityId,
                    "back_uid", marchUid
                ), null, true);
                }
            });
        }

        /// <summary>
        /// Unlike SendTroopHome, there is no confirmation; the request goes out at once with the
        /// alliance and fortress ids.
        /// </summary>
        public void SendFortressTroopHome(long fortressId, long backUid, System.Action<bool, object> callback = null)
        {
            sendFortressBackPort.SendRequest(Utils.Hash(
                "uid", PlayerData.inst.uid,
                "alliance_id", PlayerData.inst.allianceId,
                "fortress_id", fortressId,
                "back_uid", backUid
            ), callback, true);
        }

        /// <summary>
        /// Maps check results to localized warnings. not_in_alliance_and_not_reach_the_level reuses
        /// the not-in-alliance text. successed, not_reach_level, not_special_buliding_market and
        /// both count_find values have no case, so they fall through to their enum name.
        /// </summary>
        public string GetCheckTypeMsg(LocalMarchCheckType type)
        {
            switch (type)
            {
                case LocalMarchCheckType.not_in_alliance:
                    return ScriptLocalization.Get("march_send_not_in_alliance_warning", false);
                case LocalMarchCheckType.not_special_building_hall_of_war:
                    return ScriptLocalization.Get("march_send_no_hall_of_war_warning", false);
                case LocalMarchCheckType.not_special_building_embassy:
                    return ScriptLocalization.Get("march_need_embassy_for_reinforcement_warning", false);
                case LocalMarchCheckType.not_in_alliance_and_not_reach_the_level:
                    return ScriptLocalization.Get("march_send_not_in_alliance_warning", false);
                case LocalMarchCheckType.maxinum_march_slot:
                    return ScriptLocalization.Get("march_march_slots_exceeded_warning", false);
                case LocalMarchCheckType.not_in_same_kingdom:
                    return ScriptLocalization.Get("march_different_kingdom_warning", false);
                case LocalMarchCheckType.already_in_rally:
                    return ScriptLocalization.Get("march_already_in_rally_warning", false);
                case LocalMarchCheckType.already_in_reinforce:
                    return ScriptLocalization.Get("toast_march_target_reinforced", false);

            }
            return type.ToString();
        }

        /// <summary>
        /// Checks run in order and the first failure is returned: alliance membership, a war_rally
        /// building of level 1 or more, no existing rally by this player on the same tile, then
        /// free march slots. Example: the player already leads a rally at K1 (100, 200) and targets
        /// K1 (100, 200), so the result is already_in_rally even if slots are full.
        /// </summary>
        public LocalMarchCheckType CanRally(Coordinate targetLocation)
        {
            if (PlayerData.inst.allianceId == 0)
            {
                return LocalMarchCheckType.not_in_alliance;
            }
            if (CityManager.inst.GetHighestBuildingLevelFor("war_rally") < 1)
            {
                return LocalMarchCheckType.not_special_building_hall_of_war;
            }
            // Every rally id in the table is read; rows that are not found are skipped.
            List<long> rallysId = DBManager.inst.DB_Rally.rallys;
            for (int i = 0; i < rallysId.Count; ++i)
            {
                RallyData data = DBManager.inst.DB_Rally.Get(rallysId[i]);
                if (data != null)
                {
                    if(data.ownerUid == PlayerData.inst.uid)
                    {
                        if (data.location.K == targetLocation.K)
                        {
                            if (data.location.X == targetLocation.X)
                            {
                                if (data.location.Y == targetLocation.Y)
                                    return LocalMarchCheckType.already_in_rally;
                            }
                        }
                    }
                }
            }
            if (isMarchSlotFull)
            {
                return LocalMarchCheckType.maxinum_march_slot;
            }

            return LocalMarchCheckType.successed;
        }

        /// <summary>
        /// Returns the first failure among alliance membership and march slots. After that, the
        /// tile at the location is read, and if any march listed under type reinforce targets the
        /// tile's owner, the result is already_in_reinforce. A location with no tile passes.
        /// </summary>
        public LocalMarchCheckType CanReinforce(Coordinate location)
        {
            if (PlayerData.inst.allianceId == 0)
            {
                return LocalMarchCheckType.not_in_alliance;
            }

            if (isMarchSlotFull)
            {
                return LocalMarchCheckType.maxinum_march_slot;
            }

            TileData tile = PVPMapData.Instance.GetReferenceAt(location);
            if (tile != null)
            {
                List<long> marches = DBManager.inst.DB_March.GetTargetListByType(MarchData.MarchType.reinforce);
                for (int i = 0; i < marches.Count; ++i)
                {
                    MarchData data = DBManager.inst.DB_March.Get(marches[i]);

                    if (data.targetUid == tile.OwnerID)
                    {
                        return LocalMarchCheckType.already_in_reinforce;
                    }
                }
            }

            return LocalMarchCheckType.successed;
        }

        /// <summary>
        /// Checks run in order and the first failure is returned: alliance membership, a
        /// marketplace of level 1 or more, then the march count against marchSlot. The cityId
        /// argument is not read.
        /// </summary>
        public LocalMarchCheckType CanTrade(long cityId)
        {
            if (PlayerData.inst.allianceId == 0)
            {
                return LocalMarchCheckType.not_in_alliance;
            }
            if (CityManager.inst.GetHighestBuildingLevelFor("marketplace") < 1)
            {
                return LocalMarchCheckType.not_special_buliding_market;
            }
            if (DBManager.inst.DB_March.marchOwner.Count > PlayerData.inst.playerCityData.marchSlot)
            {
                return LocalMarchCheckType.maxinum_march_slot;
            }
            return LocalMarchCheckType.successed;
        }

        /// <summary>
        /// Full once the count in DB_March.marchOwner reaches marchSlot. Example: 4 slots and 4
        /// marches is full, 3 is not. Both values are read again on each access.
        /// </summary>
        public bool isMarchSlotFull
        {
            get { return DBManager.inst.DB_March.marchOwner.Count >= PlayerData.inst.playerCityData.marchSlot; }
        }
    }
}
