/*
 * Builds an army march view from one ArmyFormation child per troop kind, created by CreateModel in
 * troopTypeOrder; CreateModel must run before Setup. Setup counts troops per kind and switches off
 * formations with no troops. It lays the rest out one behind another, passing each the length used
 * so far, and returns the total. Counts sit in _troopsCount by enum value, while formations sit in
 * the list by position in troopTypeOrder. The other methods forward only to active formations.
 */
using UnityEngine;
using System.Collections.Generic;
using March;

public class ArmyView : MarchView{
    /// <summary>
    /// Indexed by (int)TroopViewType, so every type in troopTypeOrder needs a value below 8.
    /// </summary>
    private int[] _troopsCount = new int[8];
    private List<ArmyFormation> _singleTypeFormations;

    public static float BLANK_LINE_STEP = 3f;

    private float armyLength = 0;
    private static Dictionary<string, int> acv; 
    /// <summary>
    /// This order fixes both the child order and the layout order.
    /// </summary>
    private static MarchViewControler.TroopViewType[] troopTypeOrder = new MarchViewControler.TroopViewType[]{
        MarchViewControler.TroopViewType.class_infantry, 
        MarchViewControler.TroopViewType.class_cavalry, 
        MarchViewControler.TroopViewType.class_dragon,
        MarchViewControler.TroopViewType.class_ranged, 
        MarchViewControler.TroopViewType.class_artyfar,
        MarchViewControler.TroopViewType.class_darkKnight_1,
        MarchViewControler.TroopViewType.class_darkKnight_2,
        MarchViewControler.TroopViewType.class_darkKnight_3,
    };

    public override void CreateModel(){
        _trans = transform;

        _singleTypeFormations = new List<ArmyFormation>(troopTypeOrder.Length);
    
        // Child i holds the formation for troopTypeOrder[i]; Setup relies on that alignment.
        for (int i = 0; i < troopTypeOrder.Length; i++) {
            GameObject aGameObject = new GameObject();
            aGameObject.name = troopTypeOrder[i].ToString();
            aGameObject.transform.parent = _trans;
            aGameObject.transform.localScale = Vector3.one;
            aGameObject.transform.localPosition = Vector3.zero;
            ArmyFormation aFormation = aGameObject.AddComponent<ArmyFormation>();
            _singleTypeFormations.Add(aFormation);
        }
    }
    public override float Setup(MarchViewControler.Data troopData, bool setImd) {
        data = troopData;
        Unit_StatisticsInfo unitInfo;
        //init
        for (int ti = 0; ti < troopTypeOrder.Length; ti++)
            _troopsCount[(int)troopTypeOrder[ti]] = 0;

        //count troop
        if (data.troops.troops != null) {
            // An owner found in the NPC table is shown as a single dark knight whose variant comes
            // from para_2, with unknown values falling back to variant 1. Its actual troop list is
            // then not counted.
            var aData = ConfigManager.inst.DB_NPC.GetDataByUid(data.ownerUid);
            if (aData != null) {
                var kind = aData.para_2;
                switch (kind) {
                    case "event_fallen_knight_troop":
                        _troopsCount[(int)MarchViewControler.TroopViewType.class_darkKnight_2] = 1;
                        break;
                    case "event_fallen_knight_lord":
                        _troopsCount[(int)MarchViewControler.TroopViewType.class_darkKnight_3] = 1;
                        break;
                    case "event_fallen_knight_army":
                        _troopsCount[(int)MarchViewControler.TroopViewType.class_darkKnight_1] = 1;
                        break;
                    default:
                        _troopsCount[(int)MarchViewControler.TroopViewType.class_darkKnight_1] = 1;

                        break;
                }
            } else {
                // Otherwise counts are summed per view type, so several unit ids of the same type
                // add together.
                foreach (var troopKvp in troopData.troops.troops.Keys) {
                    unitInfo = ConfigManager.inst.DB_Unit_Statistics.GetData(troopKvp);
                    _troopsCount[(int)MarchViewControler.ChangeToTroopViewType(unitInfo.GetUnitType().ToString())] += troopData.troops.troops[troopKvp].Count;
                }
            }
        }
        // The dragon slot is set from the march data on every call, separately from the troop
        // list.
        if (troopData.marchData != null && troopData.marchData.dragon != null && troopData.marchData.dragon.isDragonIn) {
            _troopsCount[(int)MarchViewControler.TroopViewType.class_dragon] = 1;
        }else {
            _troopsCount[(int)MarchViewControler.TroopViewType.class_dragon] = 0;
        }

        armyLength = 0;
        // One Param object is reused for every formation, so the dragon level and tendency stay in
        // it for formations after the dragon.
        ArmyFormation.Param param = new ArmyFormation.Param();
        for (int ti = 0; ti < troopTypeOrder.Length; ti++)
        {
            if (_troopsCount[(int)troopTypeOrder[ti]] == 0) {
                _singleTypeFormations[ti].gameObject.SetActive(false);
            }
            else {
                param.type = troopTypeOrder[ti];
                param.troopsCount = _troopsCount[(int)troopTypeOrder[ti]];
                // Example: if infantry returns 2 and cavalry 1.5, cavalry gets deltaPos 2, the
                // next active formation 3.5, and Setup returns the final sum.
                param.deltaPos = armyLength;
                param.setImd = true;

                if (troopTypeOrder[ti] == MarchViewControler.TroopViewType.class_dragon) {
                    param.dragonLevel = troopData.marchData.dragon.level;
                    param.dragonTendency = troopData.marchData.dragon.tendency;
                }

                _singleTypeFormations[ti].gameObject.SetActive(true);
                armyLength += _singleTypeFormations[ti].SetUnits(param);
            }
        }
        return armyLength;
    }

    /// <summary>
    /// Formations that Setup found empty are inactive and skipped here and in every forwarding
    /// method below.
    /// </summary>
    public override void Show(){
        for (int i = 0; i < _singleTypeFormations.Count; i++) {
            if (_singleTypeFormations[i].gameObject.activeSelf) {
                _singleTypeFormations[i].Show();
            }
        }
    }
    public override void Hide(){
        for (int i = 0; i < _singleTypeFormations.Count; i++) {
            if (_singleTypeFormations[i].gameObject.activeSelf) {
                _singleTypeFormations[i].Hide();
            }
        }
    }

    public override void FadeIn(Vector3 showPosition, float delayTime, bool isDisplayByLine = true){
        for (int i = 0; i < _singleTypeFormations.Count; i++) {
            if (_singleTypeFormations[i].gameObject.activeSelf) {
                _singleTypeFormations[i].FadeIn(delayTime,showPosition, isDisplayByLine);
            }
        }
    }
    public override void FadeOut(float delayTime, bool isDisplayByLine = true){
        for (int i = 0; i < _singleTypeFormations.Count; i++) {
            if (_singleTypeFormations[i].gameObject.activeSelf) {
                _singleTypeFormations[i].FadeOut(delayTime, isDisplayByLine);
            }
        }
    }
    public override void Rotate(Vector3 dir) {
        for (int i = 0; i < _singleTypeFormations.Count; i++)
        {
            if (_singleTypeFormations[i].gameObject.activeSelf) {
                _singleTypeFormations[i].Rotate(dir, true);
            }
        }
    }
    public override void Move() {
        for (int i = 0; i < _singleTypeFormations.Count; i++)
        {
            if (_singleTypeFormations[i].gameObject.activeSelf) {
                _singleTypeFormations[i].Move();
            }
        }
    }
    public override void Action(int actionIndex, Vector3 deltaPos, float radius = 1) {
        for (int i = 0; i < _singleTypeFormations.Count; i++)
        {
            if (_singleTypeFormations[i].gameObject.activeSelf) {
                _singleTypeFormations[i].Action(actionIndex, deltaPos, radius);
            }
        }
    }
    /// <summary>
    /// Only active formations are disposed, so one switched off by the latest Setup is skipped.
    /// </summary>
    public override void Dispose() {
        base.Dispose();
        for (int i = 0; i < _singleTypeFormations.Count; i++)
        {
            if (_singleTypeFormations[i].gameObject.activeSelf) {
                _singleTypeFormations[i].Dispose();
            }
        }
    }
}
