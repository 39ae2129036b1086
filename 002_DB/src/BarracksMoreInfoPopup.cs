/*
 * Detail popup for one troop or trap type. OnShow passes the parameter to Initialize, which stores
 * the unit and close callback and then fills the attribute bars, general info, costs, the four
 * bonus panels and the dismiss controls. The dismiss count is kept within 0 and the owned count by
 * the input, the plus and minus buttons, and the slider. The dismiss button opens a confirm popup,
 * and its yes callback sends the dismiss request, then closes this popup and calls onClose on
 * success. Fortress units use "destroy" wording wherever troops use "dismiss".
 */
using UnityEngine;
using System;
using DB;
using I2.Loc;
using UI;

public class BarracksMoreInfoPopup : Popup
{
        /// <summary>
        /// Passed to OnShow; TSC is the unit shown and onClose runs after a successful dismissal.
        /// </summary>
        public class Parameter : Popup.PopupParameter
        {
                public Unit_StatisticsInfo TSC;
                public long buildingID;
                public System.Action onClose;
        }

        // General
        public UILabel titleLabel;
        public UILabel generalTitleLabel;
        public UILabel describeLabel;
        public UILabel quantityNameLabel;
        public UILabel quantityLabel;
        public UILabel typeNameLabel;
        public UILabel typeLabel;
        public UILabel totalUpNamekeepLabel;
        public UILabel totalUpkeepLabel;
        public UILabel powerNameLabel;
        public UILabel powerLabel;
        public UILabel loadNameLabel;
        public UILabel loadLabel;

        public UILabel healthLabel;
        public UILabel attackLabel;
        public UILabel defenseLabel;
        public UILabel speedLabel;

        public UILabel healthValueLabel;
        public UILabel attackValueLabel;
        public UILabel defenseValueLabel;
        public UILabel speedValueLabel;

        // Costs
        public UILabel costTitleLabel;
        public BarracksResourcesComponent barracksResourcesComponent;
        public UILabel timeNameLabel;
        public UILabel timeLabel;
        public UILabel upKeepNameLabel;
        public UILabel upKeepLabel;

        // Bonuses
        public UILabel bonusesTittleLabel;
        public BarracksBennifitComponent[] bennifitComonents;
        public GameObject upkeepIconTotal;
        public GameObject upkeepIcon;

        // Dismiss
        public UILabel dismissTittleLabel;
        public UILabel dismissBtnLabel;
        public UISlider dismissSlider;
        public UILabel dismissNumLabel;
        public UIInput dismissInputLabel;

        public UILabel hintLabel1;
        public UILabel hintLabel2;
        public UILabel hintLabel3;
        public UILabel hintLabel4;

        // Predefined
        public UnitAttribute stateOneAttribute = new UnitAttribute();

        /// <summary>
        /// Number of this unit owned in the current city, set by initDismiss; it is the upper bound
        /// for dismissCount and the divisor for the slider position.
        /// </summary>
        int MAX_DISMISS_COUNT;
        int dismissCount;

        Unit_StatisticsInfo TSC;
        System.Action onClose;

        /// <summary>
        /// The parameter must be of type Parameter; another type makes the cast yield null, and
        /// Initialize then fails on it.
        /// </summary>
        public override void OnShow(UIControler.UIParameter orgParam)
        {
                Parameter param = orgParam as Parameter;
                base.OnShow(orgParam);
                Initialize(param.TSC, param.buildingID, param.onClose);
        }

        /// <summary>
        /// TSC is stored first because every init step reads it. initDismiss must run before any
        /// dismiss handler, since it sets MAX_DISMISS_COUNT and resets the count.
        /// </summary>
        public void Initialize(Unit_StatisticsInfo TSC, long buildingID, System.Action onClose)
        {
                this.TSC = TSC;
                this.onClose = onClose;
                initTitle();
                initAttribut();
                initInfo();
                initCost();
                initBonuses();
                initDismiss();
        }

        /// <summary>
        /// Non-numeric text becomes 0 and a number too large for int becomes the maximum. The
        /// finally block clamps the value and writes it back to the input and slider. For example,
        /// with a maximum of 200, "50" gives a slider value of 0.25, and "500" is clamped to 200
        /// with a slider value of 1.
        /// </summary>
        public void OndismissInputChange()
        {
                int _value = 0;
                try
                {
                        _value = Convert.ToInt32(dismissInputLabel.value);

                }catch(FormatException e)
                {
                        D.error(e.Message);
                        _value = 0;
                }catch(OverflowException e)
                {
                        D.error(e.Message);
                        _value = MAX_DISMISS_COUNT;
                }finally{
                        dismissCount = Mathf.Clamp(_value, 0, MAX_DISMISS_COUNT);
                        dismissInputLabel.value = dismissCount.ToString();
                        dismissSlider.value = dismissCount / (float)MAX_DISMISS_COUNT;
                }
        }

        /// <summary>
        /// Steps up by one without passing the owned count and moves the slider to match.
        /// </summary>
        public void OnDismissPlusClick()
        {
                dismissCount = Mathf.Min(MAX_DISMISS_COUNT, dismissCount + 1);
                dismissSlider.value = dismissCount / (float)MAX_DISMISS_COUNT;
                dismissNumLabel.text = dismissCount.ToString();
        }

        /// <summary>
        /// Steps down by one, never below zero.
        /// </summary>
        public void OndismissMinusClick()
        {
                dismissCount = Mathf.Max(0, dismissCount - 1);
                dismissSlider.value = dismissCount / (float)MAX_DISMISS_COUNT;
                dismissNumLabel.text = dismissCount.ToString();
        }

        /// <summary>
        /// Maps the slider fraction to a count, rounding up and capping at the maximum. For
        /// example, a maximum of 10 and a slider value of 0.31 gives ceil(3.1) = 4. The label is
        /// rewritten only when the count changes.
        /// </summary>
        public void OnSliderValueChange()
        {
                if (dismissCount != Mathf.Min(Mathf.CeilToInt(MAX_DISMISS_COUNT * dismissSlider.value), MAX_DISMISS_COUNT))
                {
                        dismissCount = Mathf.Min(Mathf.CeilToInt(MAX_DISMISS_COUNT * dismissSlider.value), MAX_DISMISS_COUNT);
                        dismissNumLabel.text = dismissCount.ToString();
                }
        }

        /// <summary>
        /// Closes without calling onClose.
        /// </summary>
        public void OnClose()
        {
            UIManager.inst.ClosePopup(ID);
        }

        /// <summary>
        /// Used after a successful dismissal; unlike OnClose, it also runs the caller's onClose.
        /// </summary>
        public void CloseHandler()
        {
                UIManager.inst.ClosePopup(ID);
                onClose();
        }

        void initTitle()
        {
                // Traps get their own title; every other type uses the troop title.
                if (TSC.Type == "trap")
                {
                        titleLabel.text = ScriptLocalization.Get("id_uppercase_trap_details", false);
                }else{
                        titleLabel.text = ScriptLocalization.Get("id_uppercase_troop_details", false);
                }

                generalTitleLabel.text = ScriptLocalization.Get("id_uppercase_general", false);
                costTitleLabel.text = ScriptLocalization.Get("id_uppercase_cost", false);

                // All four bonus hints share the same "no bonuses" text.
                hintLabel1.text = ScriptLocalization.Get("barracks_detail_no_bonuses", false);
                hintLabel2.text = ScriptLocalization.Get("barracks_detail_no_bonuses", false);
                hintLabel3.text = ScriptLocalization.Get("barracks_detail_no_bonuses", false);
                hintLabel4.text = ScriptLocalization.Get("barracks_detail_no_bonuses", false);
        }

        void initInfo()
        {
                // Owned count of this unit in the current city, shown with thousands separators.
                int livedCount = DBManager.inst.DB_City.Get (PlayerData.inst.cityId).cityTroops.GetTroopsCount (TSC.ID);

                quantityNameLabel.text = ScriptLocalization.Get("barracks_quantity", false);
                quantityLabel.text = Utils.FormatThousands(livedCount.ToString());
                typeNameLabel.text = ScriptLocalization.Get("barracks_type", false);
                typeLabel.text = ScriptLocalization.Get("id_uppercase_" + TSC.Type, false);

                // The upkeep row and its icon appear only for positive upkeep, and the value is
                // shown as a negative number.
                if (TSC.Upkeep > 0) {
                        totalUpkeepLabel.gameObject.SetActive (true);
                        totalUpNamekeepLabel.gameObject.SetActive (true);
                        upkeepIconTotal.SetActive (true);
                        totalUpNamekeepLabel.text = ScriptLocalization.Get ("barracks_total_upkeep", false);
                        totalUpkeepLabel.text = "-" + Utils.FormatThousands (TSC.Upkeep.ToString ());
                } else {
                        totalUpkeepLabel.gameObject.SetActive (false);
                        totalUpNamekeepLabel.gameObject.SetActive(false);
                        upkeepIconTotal.SetActive (false);
                }

                
                powerNameLabel.text = ScriptLocalization.Get("barracks_power", false);
                powerLabel.text = Utils.FormatThousands(TSC.Power.ToString());
                loadNameLabel.text = ScriptLocalization.Get("barracks_load", false);
                loadLabel.text = Utils.FormatThousands(TSC.GatherCapacity.ToString());

                healthLabel.text = ScriptLocalization.Get("barracks_health", false);
                attackLabel.text = ScriptLocalization.Get("barracks_attack", false);
                defenseLabel.text = ScriptLocalization.Get("barracks_defense", false);
                speedLabel.text = ScriptLocalization.Get("barracks_speed", false);

                // The numeric value labels are optional and are filled only when assigned.
                if (healthValueLabel != null)
                {
                        healthValueLabel.text = TSC.Health_Level.ToString();
                }
                if (attackValueLabel != null)
                {
                        attackValueLabel.text =TSC.Attack_Level.ToString();
                }

                if (defenseValueLabel != null)
                {
                        defenseValueLabel.text = TSC.Defense_Level.ToString();
                }

                if (speedValueLabel != null)
                {
                        speedValueLabel.text = TSC.Speed_Level.ToString();
                }
        }

        void initAttribut()
        {
                // Each attribute level lights that many pips in its grid bar.
                stateOneAttribute.health.SetValue(TSC.Health_Level);
                stateOneAttribute.attack.SetValue(TSC.Attack_Level);
                stateOneAttribute.speed.SetValue(TSC.Speed_Level);
                stateOneAttribute.defense.SetValue(TSC.Defense_Level);

                // Sprite names are a prefix plus the config value. Attack type and weaknesses use
                // attack-type icons, while defense type and strengths use defense-type icons.
                stateOneAttribute.attackTypeIcon.spriteName = "icon_attack_type_" + TSC.AttackType;

                stateOneAttribute.strongTypeIcon1.spriteName = "icon_defense_type_" + TSC.Strength_1;
                stateOneAttribute.strongTypeIcon2.spriteName = "icon_defense_type_" + TSC.Strength_2;
                stateOneAttribute.defenceTypeIcon.spriteName = "icon_defense_type_" + TSC.DefenseType;
                stateOneAttribute.weakTypeIcon1.spriteName = "icon_attack_type_" + TSC.Weakness_1;
                stateOneAttribute.weakTypeIcon2.spriteName = "icon_attack_type_" + TSC.Weakness_2;

                stateOneAttribute.strongVSLabel.text = ScriptLocalization.Get("barracks_strong", false);

                stateOneAttribute.weakVSLabel.text = ScriptLocalization.Get("barracks_weak", false);
        }

        void initCost()
        {
                // Costs are requested for a single unit.
                barracksResourcesComponent.UpdateCostResources(TSC.BenefitCostWood(1), TSC.BenefitCostSilver(1), TSC.BenefitCostFood(1), TSC.BenefitCostOre(1), false);

                // Same upkeep rule as in initInfo, but this value is not thousands-formatted.
                if (TSC.Upkeep > 0) {
                        upKeepNameLabel.gameObject.SetActive (true);
                        upKeepLabel.gameObject.SetActive (true);
                        upkeepIcon.SetActive (true);
                        upKeepNameLabel.text = ScriptLocalization.Get ("barracks_upkeep", false);
                        upKeepLabel.text = "-" + TSC.Upkeep.ToString ();
                } else {
                        upKeepNameLabel.gameObject.SetActive(false);
                        upKeepLabel.gameObject.SetActive(false);
                        upkeepIcon.SetActive (false);
                }

                timeNameLabel.text = ScriptLocalization.Get("barracks_time", false);
                timeLabel.text = Utils.ConvertSecsToString(TSC.Training_Time);
        }

        /// <summary>
        /// Needs four bonus components. Each gets its source before UpdateUI because UpdateUI reads
        /// that source for the title and value column.
        /// </summary>
        void initBonuses()
        {
                bonusesTittleLabel.text = ScriptLocalization.Get("id_uppercase_bonuses", false);
                bennifitComonents[0].bennifitSource = BarracksBennifitSource.HERO_SKILL;
                bennifitComonents[0].UpdateUI(TSC.Troop_Class_ID);

                bennifitComonents[1].bennifitSource = BarracksBennifitSource.RESEARCH;
                bennifitComonents[1].UpdateUI(TSC.Troop_Class_ID);

                bennifitComonents[2].bennifitSource = BarracksBennifitSource.BUILDING;
                bennifitComonents[2].UpdateUI(TSC.Troop_Class_ID);

                bennifitComonents[3].bennifitSource = BarracksBennifitSource.OTHERS;
                bennifitComonents[3].UpdateUI(TSC.Troop_Class_ID);
        }

        void initDismiss()
        {
                // The fortress building type picks the "destroy" wording for both the title and
                // the button.
                string tmpKey = TSC.FromBuildingType == "fortress" ? "id_uppercase_destroy" : "id_uppercase_dismiss";
                dismissTittleLabel.text = ScriptLocalization.Get(tmpKey, false);
                dismissBtnLabel.text = ScriptLocalization.Get(tmpKey, false);

                // Dismissal is capped at the number currently owned.
                MAX_DISMISS_COUNT = DBManager.inst.DB_City.Get (PlayerData.inst.cityId).cityTroops.GetTroopsCount (TSC.ID);

                dismissSlider.value = 0;
                dismissCount = 0;
                dismissNumLabel.text = dismissCount.ToString();

                // With none owned, the slider is disabled. Otherwise the count is recomputed from
                // the slider only when a drag ends.
                if (MAX_DISMISS_COUNT > 0)
                {
                        dismissSlider.enabled = true;
                        dismissSlider.onDragFinished += OnSliderValueChange;
                }else{
                        dismissSlider.enabled = false;
                }
        }

        /// <summary>
        /// A count of zero does nothing; otherwise a confirm popup opens with trap or troop wording
        /// and the unit.
        /// </summary>
        public void OnDismissBtnClick()
        {
                if (dismissCount > 0)
                {
                        string _title = TSC.FromBuildingType == "fortress" ? "barracks_uppercase_destroy" : "barracks_uppercase_dismiss";
                        string _content = TSC.FromBuildingType == "fortress" ? "destroy_traps_question" : "dismiss_troops_question";
                        DismissTroopConfirmPopup.Parameter param = new DismissTroopConfirmPopup.Parameter();
                        param.titleKey = _title;
                        param.contentKey = _content;
                        param.okKey = "id_uppercase_yes";
                        param.noKey = "id_uppercase_no";
                        param.okCallback = OnCancelYesPressed;
                        param.noCallBack = OnCancelNoPressed;
                        param.unit = TSC;
                        UIManager.inst.OpenPopup("DismissTroopConfirmPopup", param);
                }
        }

        /// <summary>
        /// Sends one entry mapping this unit's ID to dismissCount. On success the popup closes and
        /// onClose runs; on failure it stays open.
        /// </summary>
        void OnCancelYesPressed()
        {
                MessageHub.inst.GetPortByAction("City:dismissTroops").SendRequest(Utils.Hash(
                        "city_id", CityManager.inst.GetCityID(),
                        "troops",
                        Utils.Hash(TSC.ID,dismissCount)
                        ), (bool bSuccess, object data) =>
                         {
                                 if (bSuccess) {
                                         CloseHandler();
                                 }
                         }, true);
        }

        /// <summary>
        /// Choosing "no" takes no action here.
        /// </summary>
        void OnCancelNoPressed()
        {

        }
}
