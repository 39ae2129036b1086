/*
 * Holds the scrolling grid of learned skill groups for one side, light or dark, of the skill
 * config dialog. UpdateUI destroys the previous slots, creates one prefab copy per group, gives
 * each the usability and the OnEquip callback, then repositions the grid and resets the scroll.
 * While enabled it listens for dragon data changes and, when a change is for the local player's
 * uid, asks every slot to redraw its equipped mark.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;

public class DragonSkillConfigContainer : MonoBehaviour
{
    public OnDragonSkillEquipCallback OnEquip;
    public UIGrid                     m_Grid;
    public UIScrollView               m_ScrollView;
    public GameObject                 m_ItemPrefab;

    /// <summary>
    /// Tracks created slots so Clear can destroy them and data changes can refresh them.
    /// </summary>
    private List<DragonSkillConfigSlot> m_SkillConfigList = new List<DragonSkillConfigSlot>();

    private void OnEnable()
    {
        DB.DBManager.inst.DB_Dragon.onDataChanged += OnDragonDataChanged;
    }

    private void OnDisable()
    {
        if(GameEngine.IsAvailable && !GameEngine.IsShuttingDown)
        {
            DB.DBManager.inst.DB_Dragon.onDataChanged -= OnDragonDataChanged;
        }
    }

    private void OnDragonDataChanged(long generalID)
    {
        // Changes for other uids are ignored.
        if(generalID == PlayerData.inst.uid)
        {
            for(int i = 0; i < m_SkillConfigList.Count; ++i)
            {
                m_SkillConfigList[i].UpdateUI();
            }
        }
    }

    public void UpdateUI(string usability, List<ConfigDragonSkillGroupInfo> dragonSkillGroupList)
    {
        Clear();


        for(int i = 0; i < dragonSkillGroupList.Count; i++)
        {
            ConfigDragonSkillGroupInfo info = dragonSkillGroupList[i];
            GameObject go = GameObject.Instantiate(m_ItemPrefab) as GameObject;
            go.SetActive(true);
            go.transform.parent = m_Grid.transform;
            // Changing the parent can alter the local scale, so it is set back to one.
            go.transform.localScale = Vector3.one;

            DragonSkillConfigSlot slot = go.GetComponent<DragonSkillConfigSlot>();

            slot.SetData(usability, info, OnEquip);

            m_SkillConfigList.Add(slot);
        }

        m_Grid.Reposition();
        m_ScrollView.ResetPosition();
    }

    public void Clear()
    {
        for (int i = 0; i < m_SkillConfigList.Count; i++)
        {
            DragonSkillConfigSlot item = m_SkillConfigList[i];

            // Detaching first takes the item out of the grid right away, since Destroy only takes
            // effect at the end of the frame and Reposition runs before then.
            item.transform.parent = null;
            GameObject.Destroy(item.gameObject);
        }
        m_SkillConfigList.Clear();
    }
}
