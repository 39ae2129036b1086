/*
 * Shows the current hero's percentage bonuses in three groups: hero stats, city output and times,
 * and troop stats per unit type. Each bonus becomes a clone of a template slot placed in that
 * group's UITable. Refresh rebuilds the list on enable, or when Refreshed is set to false. It does
 * nothing while the _refreshed flag is set, so a rebuild happens only after something marks the
 * list dirty. After a rebuild it hides empty group containers, keeps the enclosing UIPanel at
 * alpha 0 until the end of the frame, and queues a later reposition of the outer table.
 */
#pragma warning disable 169, 649

using UnityEngine;
using System.Collections;

public class HeroStatDlg : MonoBehaviour
{
    /// <summary>
    /// Inspector references: a container and its UITable for each group, the outer table that
    /// stacks the groups, the slot used as the clone template, and the scroll view passed to every
    /// clone.
    /// </summary>
    [System.Serializable]
    protected class Panel
    {
        public GameObject properitesConatiner;
        public UITable propertiesTable;
        public GameObject propertiesOverallContainer;
        public UITable propertiesOverallTable;
        public GameObject propertiesCityContainer;
        public UITable propertiesCityTable;
        public GameObject propertiesTroopsContainer;
        public UITable propertiesTroopsTable;
        public ItemSkillBenefitSlot benefitSlotOrg;
        public UIScrollView scrollView;
    }

    [SerializeField]
    Panel panel;

    //Dirty才刷新
    bool _refreshed = false;

    /// <summary>
    /// Write-only. Setting false marks the list dirty and tries to rebuild at once. If the object
    /// is inactive or no hero is selected, the flag stays false, so the next OnEnable rebuilds.
    /// Setting true only suppresses rebuilds.
    /// </summary>
    public bool Refreshed
    {
        set
        {
            _refreshed = value;
            if (!_refreshed)
                Refresh();
        }
    }

    /// <summary>
    /// Taken from two levels above the city container. If nothing is found, the lookup is repeated
    /// on each rebuild and the alpha step is skipped.
    /// </summary>
    private UIPanel _uipanel;

    public void Refresh()
    {
        // Slot values read CurrentHero.ID, so a hero is required. An inactive dialog leaves
        // _refreshed false, which hands the work to OnEnable.
        if (PlayerData.inst.CurrentHero != null && !_refreshed && gameObject.activeSelf)
        {
            if (!_uipanel)
            {
                _uipanel = panel.propertiesCityContainer.transform.parent.parent.GetComponent<UIPanel>();
            }

            var slots = panel.propertiesOverallTable.GetComponentsInChildren<ItemSkillBenefitSlot>();
            foreach (var slot in slots)
                Destroy(slot.gameObject);

            var slots2 = panel.propertiesCityTable.GetComponentsInChildren<ItemSkillBenefitSlot>();
            foreach (var slot in slots2)
                Destroy(slot.gameObject);

            var slots3 = panel.propertiesTroopsTable.GetComponentsInChildren<ItemSkillBenefitSlot>();
            foreach (var slot in slots3)
                Destroy(slot.gameObject);

            // Counts the rows added to each group. A count of 0 hides that group's container
            // below: if none of the six city keys exists in the property table, count2 stays 0 and
            // propertiesCityContainer is deactivated.
            int count1 = 0;
            int count2 = 0;
            int count3 = 0;

            if (AddPercentPropertyToPanel(Property.HERO_HEALTH, panel.propertiesOverallTable))
                count1++;
            if (AddPercentPropertyToPanel(Property.HERO_ATTACK, panel.propertiesOverallTable))
                count1++;
            if (AddPercentPropertyToPanel(Property.HERO_DEFENSE, panel.propertiesOverallTable))
                count1++;

            if (AddPercentPropertyToPanel(Property.FOOD_GENERATION, panel.propertiesCityTable))
                count2++;
            if (AddPercentPropertyToPanel(Property.WOOD_GENERATION, panel.propertiesCityTable))
                count2++;
            if (AddPercentPropertyToPanel(Property.ORE_GENERATION, panel.propertiesCityTable))
                count2++;
            if (AddPercentPropertyToPanel(Property.SILVER_GENERATION, panel.propertiesCityTable))
                count2++;
            if (AddPercentPropertyToPanel(Property.CONSTRUCTION_TIME, panel.propertiesCityTable))
                count2++;
            if (AddPercentPropertyToPanel(Property.RESEARCH_TIME, panel.propertiesCityTable))
                count2++;

            if (AddPercentPropertyToPanel(Property.INFANTRY_HEALTH, panel.propertiesTroopsTable))
                count3++;
            if (AddPercentPropertyToPanel(Property.INFANTRY_ATTACK, panel.propertiesTroopsTable))
                count3++;
            if (AddPercentPropertyToPanel(Property.INFANTRY_DEFENSE, panel.propertiesTroopsTable))
                count3++;
            if (AddPercentPropertyToPanel(Property.INFANTRY_UPKEEP, panel.propertiesTroopsTable))
                count3++;

            if (AddPercentPropertyToPanel(Property.CAVALRY_HEALTH, panel.propertiesTroopsTable))
                count3++;
            if (AddPercentPropertyToPanel(Property.CAVALRY_ATTACK, panel.propertiesTroopsTable))
                count3++;
            if (AddPercentPropertyToPanel(Property.CAVALRY_DEFENSE, panel.propertiesTroopsTable))
                count3++;
            if (AddPercentPropertyToPanel(Property.CAVALRY_UPKEEP, panel.propertiesTroopsTable))
                count3++;

            if (AddPercentPropertyToPanel(Property.RANGED_HEALTH, panel.propertiesTroopsTable))
                count3++;
            if (AddPercentPropertyToPanel(Property.RANGED_ATTACK, panel.propertiesTroopsTable))
                count3++;
            if (AddPercentPropertyToPanel(Property.RANGED_DEFENSE, panel.propertiesTroopsTable))
                count3++;
            if (AddPercentPropertyToPanel(Property.RANGED_UPKEEP, panel.propertiesTroopsTable))
                count3++;

            if (AddPercentPropertyToPanel(Property.ARTYCLOSE_HEALTH, panel.propertiesTroopsTable))
                count3++;
            if (AddPercentPropertyToPanel(Property.ARTYCLOSE_ATTACK, panel.propertiesTroopsTable))
                count3++;
            if (AddPercentPropertyToPanel(Property.ARTYCLOSE_DEFENSE, panel.propertiesTroopsTable))
                count3++;
            if (AddPercentPropertyToPanel(Property.ARTYCLOSE_UPKEEP, panel.propertiesTroopsTable))
                count3++;

            if (AddPercentPropertyToPanel(Property.ARTYFAR_HEALTH, panel.propertiesTroopsTable))
                count3++;
            if (AddPercentPropertyToPanel(Property.ARTYFAR_ATTACK, panel.propertiesTroopsTable))
                count3++;
            if (AddPercentPropertyToPanel(Property.ARTYFAR_DEFENSE, panel.propertiesTroopsTable))
                count3++;
            if (AddPercentPropertyToPanel(Property.ARTYFAR_UPKEEP, panel.propertiesTroopsTable))
                count3++;

            panel.propertiesOverallContainer.SetActive(count1 > 0);
            panel.propertiesCityContainer.SetActive(count2 > 0);
            panel.propertiesTroopsContainer.SetActive(count3 > 0);

            //刷新
            panel.propertiesOverallTable.repositionNow = panel.propertiesCityTable.repositionNow = panel.propertiesTroopsTable.repositionNow = true;

            if (_uipanel)
            {
                // Alpha 0 keeps the rebuilt panel hidden while the tables are flagged to
                // reposition. UpdateVisibilty restores alpha 1 once this frame has been rendered.
                _uipanel.alpha = 0;
                StartCoroutine(UpdateVisibilty());
            }
            _refreshed = true;

            //刷新后Reposition
            StartCoroutine(_DelayReposition(panel.propertiesTable));
        }
    }

    /// <summary>
    /// Same as AddPercentPropertyToPanel, but looks up the prefix with Property.VALUE appended and
    /// writes the bonus with plain {0} formatting.
    /// </summary>
    private bool AddValuePropertyToPanel(string propertyPrefix, UITable table)
    {
        if (ConfigManager.inst.DB_Properties.Contains(propertyPrefix + Property.VALUE))
        {
            var go = NGUITools.AddChild(table.gameObject, panel.benefitSlotOrg.gameObject);
            ItemSkillBenefitSlot item = go.GetComponent<ItemSkillBenefitSlot>();
            item.SetScrollView(panel.scrollView);
            item.Setup(ConfigManager.inst.DB_Properties[propertyPrefix + Property.VALUE].InternalID, string.Format("{0}",
                Property.EffectiveBonus(propertyPrefix + Property.VALUE, PlayerData.inst.CurrentHero.ID, Effect.ConditionType.all)));
            return true;
        }
        return false;
    }

    /// <summary>
    /// Adds one slot when the property table has an entry for the prefix plus Property.PERCENT, and
    /// returns whether it did. The clone is parented to the given table and set up with the entry's
    /// InternalID. Its value is the hero's effective bonus under ConditionType.all, formatted with
    /// {0:P}, which multiplies by 100: 0.15 shows as 15.00 %, with spacing and separators following
    /// the current culture.
    /// </summary>
    private bool AddPercentPropertyToPanel(string propertyPrefix, UITable table)
    {
        if (ConfigManager.inst.DB_Properties.Contains(propertyPrefix + Property.PERCENT))
        {
            var go = NGUITools.AddChild(table.gameObject, panel.benefitSlotOrg.gameObject);
            ItemSkillBenefitSlot item = go.GetComponent<ItemSkillBenefitSlot>();
            item.SetScrollView(panel.scrollView);
            item.Setup(ConfigManager.inst.DB_Properties[propertyPrefix + Property.PERCENT].InternalID, string.Format("{0:P}",
                Property.EffectiveBonus(propertyPrefix + Property.PERCENT, PlayerData.inst.CurrentHero.ID, Effect.ConditionType.all)));
            return true;
        }
        return false;
    }

    private IEnumerator _DelayReposition(UITable table)
    {
        // A zero-second wait still resumes on a later frame, so the outer table is flagged only
        // after the group tables have had a frame to lay out their new rows.
        yield return new WaitForSeconds(0.0f);
        table.repositionNow = true;
    }

    private IEnumerator UpdateVisibilty()
    {
        yield return new WaitForEndOfFrame();
        _uipanel.alpha = 1;
    }

    void OnEnable()
    {
        // Runs on every enable, but rebuilds only if the list was marked dirty or has never been
        // built.
        Refresh();
    }
}
