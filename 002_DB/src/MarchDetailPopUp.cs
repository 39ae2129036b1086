/*
 * Popup that shows one march's dragon and its troops grouped by class. OnOpen stores the march id,
 * destroys any previous containers, and calls UpdateUI. UpdateUI writes the total troop count and
 * title and shows the dragon only when the march has one, posed by march type. It adds one
 * MarchTroopContainer for each troop class present, always in the order infantry, cavalry, ranged,
 * siege. The table and scroll view are laid out again after a short delay, and closing destroys
 * the containers.
 */
using UnityEngine;
using System.Collections.Generic;
using NewHomeCity.DB;
using DB;
using UI;

public class MarchDetailPopUp : UI.Popup
{
    public class Parameter : UI.Popup.PopupParameter
    {
        public long marchId;
    }

    long marchId;
    public DragonUIInfo dragon;
    public UILabel title;
    public UILabel troopsCount;

    public MarchTroopContainer troopPrefab;

    public UIScrollView scrollView;
    public UITable table;

    List<MarchTroopContainer> items = new List<MarchTroopContainer>();
    public override void OnOpen(UI.UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        Parameter param = orgParam as Parameter;
        marchId = param.marchId;
        Clear();
        UpdateUI();
    }

    public override void OnClose(UI.UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        Clear();
    }

    /// <summary>
    /// Unlike the pooled dialog, each container's icon group is disposed and the container object
    /// destroyed. The dragon widget is cleared as well.
    /// </summary>
    private void Clear()
    {
        for (int i = 0; i < items.Count; i++)
        {
            items[i].Clear();
            NGUITools.Destroy(items[i].gameObject);
        }
        items.Clear();
        dragon.Clear();
    }
    private void UpdateUI()
    {
        MarchData marchData = DBManager.inst.DB_March.Get(marchId);
        troopsCount.text = marchData.troopsInfo.totalCount.ToString();
        title.text = I2.Loc.ScriptLocalization.Get("march_info_title");
        // The dragon widget is visible only for marches with a dragon; the pose is set only in
        // that case.
        NGUITools.SetActive(dragon.gameObject, marchData.withDragon);
        if (marchData.withDragon)
        {
            string str = string.Empty;
            // Maps the march type to the pose string passed to SetDragon: gather, attack,
            // attack_monster or defend. For example, encamp gives "attack", reinforce gives
            // "defend", and any type not listed also gives "attack".
            switch (marchData.type)
            {
                case MarchData.MarchType.gather:
                    str = "gather";
                    break;
                case MarchData.MarchType.rally:
                case MarchData.MarchType.encamp:
                case MarchData.MarchType.city_attack:
                case MarchData.MarchType.encamp_attack:
                case MarchData.MarchType.gather_attack:
                case MarchData.MarchType.wonder_attack:
                case MarchData.MarchType.rally_attack:
                    str = "attack";
                    break;
                case MarchData.MarchType.monster_attack:
                    str = "attack_monster";
                    break;
                case MarchData.MarchType.reinforce:
                    str = "defend";
                    break;
                default:
                    str = "attack";
                    break;
            }
            dragon.SetDragon(marchData.dragonId, str, (int)marchData.dragon.tendency, marchData.dragon.level);
            
        }

        // The order of these checks fixes the order of containers in the table. A class gets a
        // container only when Check finds at least one of its units in the march.
        MarchTroopContainer troopInfo = null;
        if (Check(TroopType.class_infantry))
        {
            troopInfo = GetItem();
            troopInfo.SetData(TroopType.class_infantry, marchId);
        }
        if (Check(TroopType.class_cavalry))
        {
            troopInfo = GetItem();
            troopInfo.SetData(TroopType.class_cavalry, marchId);
        }
        if (Check(TroopType.class_ranged))
        {
            troopInfo = GetItem();
            troopInfo.SetData(TroopType.class_ranged, marchId);
        }
        if (Check(TroopType.class_artyfar))
        {
            troopInfo = GetItem();
            troopInfo.SetData(TroopType.class_artyfar, marchId);
        }
        // Asks the table for a reposition. After a 0.05 second delay, the scroll view is also
        // reset and the table laid out again.
        table.repositionNow = true;

        Utils.ExecuteInSecs(0.05f, () =>
        {
            scrollView.ResetPosition();
            table.Reposition();
        });
      
    }

    private void OnReposition()
    {
        table.onReposition -= OnReposition;
        table.Reposition();
    }

    /// <summary>
    /// Reads the march again on every call. Returns true at the first troop key whose unit
    /// statistics report the given class, and false when none does or the march has no troops.
    /// </summary>
    private bool Check(TroopType trooptype)
    {
        MarchData marchData = DBManager.inst.DB_March.Get(marchId);
        foreach (var item in marchData.troopsInfo.troops.Keys)
        {
            Unit_StatisticsInfo info = ConfigManager.inst.DB_Unit_Statistics.GetData(item);
            if (info.GetUnitType() != trooptype)
                continue;
            else
                return true;
        }
        return false;
    }
    public MarchTroopContainer GetItem()
    {
        // A new copy of the prefab is added on every call; Clear disposes each item's icon group
        // and destroys the item.
        GameObject go = NGUITools.AddChild(table.gameObject, troopPrefab.gameObject);
        MarchTroopContainer item = go.GetComponent<MarchTroopContainer>();
        NGUITools.SetActive(go, true);
        items.Add(item);

        return item;
    }

    /// <summary>
    /// Closes this popup by its own ID, not the current dialog.
    /// </summary>
    public void OnCloseHandler()
    {
        UIManager.inst.ClosePopup(ID);
    }
}
