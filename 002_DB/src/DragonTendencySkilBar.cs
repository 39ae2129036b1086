/*
 * Rebuilds a grid of tendency skill icons, one per tendency skill id from DragonUtils, each filled
 * with its boost config and the player's dragon data. Start builds the grid the first time, and
 * later enables rebuild it.
 */
using UnityEngine;
using System.Collections.Generic;

public class DragonTendencySkilBar : MonoBehaviour {

    public GameObject m_ItemPrefab;
    public UIGrid m_Grid;

    private List<DragonTendencySkillItemRenderer> m_ItemList = new List<DragonTendencySkillItemRenderer>();
    private bool m_Start = false;

    /// <summary>
    /// Start sets the flag and builds. OnEnable also runs before the first Start, so the flag keeps
    /// the grid from being built twice on first activation.
    /// </summary>
    void Start()
    {
        m_Start = true;
        UpdateUI();
    }

    void OnEnable()
    {
        if(m_Start)
        {
            UpdateUI();
        }
    }

    /// <summary>
    /// Items are deactivated before Destroy because Destroy only takes effect at the end of the
    /// frame, and the new items are added in the same frame.
    /// </summary>
    private void ClearData()
    {
        for (int i = 0; i < m_ItemList.Count; ++i)
        {
            var renderer = m_ItemList[i];
            renderer.gameObject.SetActive(false);
            GameObject.Destroy(renderer.gameObject);
        }
        m_ItemList.Clear();
    }

    public void UpdateUI()
    {
        ClearData();
        var total = DragonUtils.GetDragonTendencySkillCount();
        for(int i = 0; i < total; ++i)
        {
            var tendencyBoost = ConfigManager.inst.DB_ConfigDragonTendencyBoost.Get(DragonUtils.DRAGON_TENDENCY_SKILL_IDS[i]);

            // Each item is parented under the grid and its scale reset to one so NGUI lays it out
            // at prefab size; Index records its position for the popup opened on click.
            var prefab = UnityEngine.Object.Instantiate(m_ItemPrefab) as GameObject;
            prefab.transform.parent = m_Grid.transform;
            prefab.transform.localScale = Vector3.one;
            prefab.SetActive(true);

            DragonTendencySkillItemRenderer item = prefab.GetComponent<DragonTendencySkillItemRenderer>();
            item.Index = i;
            item.SetData(tendencyBoost, PlayerData.inst.dragonData);
            m_ItemList.Add(item);
        }

        m_Grid.Reposition();
    }
}
