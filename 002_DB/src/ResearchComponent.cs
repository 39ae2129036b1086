/*
 * Shows a table of research bonuses as rows of two columns. Init turns each Hashtable entry into a
 * key with a float value, then sorts the entries by the Priority of their property definition.
 * Each definition is found through the benefit long id for its key. One row is added per pair of
 * entries, showing each property's name and display value. The last row hides its second column
 * when the count is odd, and TableContainer then lays out the rows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DB;

public class ResearchComponent : ComponentRenderBase
{
    public GameObject parent;
    public GameObject element;
    public GameObject container;

    public override void Init()
    {
        base.Init();
        var local = data as ResearchComponentData;
        Hashtable table = local.researchTable;
        List<ReaearchElement> elements = new List<ReaearchElement>();
        foreach (DictionaryEntry item in table)
        {
            // float.Parse uses the current culture and throws on text that is not a number.
            elements.Add(new ReaearchElement(item.Key.ToString(), float.Parse(item.Value.ToString())));
        }

        // Ascending Priority; List.Sort is not stable, so entries with equal priority may come out
        // in any order.
        elements.Sort(new System.Comparison<ReaearchElement>((x, y) =>
        {
            string xLongId = DBManager.inst.DB_Local_Benefit.GetLongID(x.key);
            string yLongId = DBManager.inst.DB_Local_Benefit.GetLongID(y.key);
            PropertyDefinition xInfo = ConfigManager.inst.DB_Properties[xLongId];
            PropertyDefinition yInfo = ConfigManager.inst.DB_Properties[yLongId];
            return xInfo.Priority.CompareTo(yInfo.Priority);
        }));

        GameObject containerGO = NGUITools.AddChild(parent, container);
        // Steps two entries at a time. For example, 5 entries give rows at i = 0, 2 and 4, and the
        // third row has only key0 and value0.
        for (int i = 0; i < elements.Count; i += 2)
        {
            GameObject go = NGUITools.AddChild(containerGO, element);
            string longId = DBManager.inst.DB_Local_Benefit.GetLongID(elements[i].key);
            PropertyDefinition info = ConfigManager.inst.DB_Properties[longId];
            go.transform.Find("key0").GetComponent<UILabel>().text = info.Name;
            go.transform.Find("value0").GetComponent<UILabel>().text = info.ConvertToDisplayString(elements[i].value, true, true);

            if (i + 1 < elements.Count)
            {
                string longId1 = DBManager.inst.DB_Local_Benefit.GetLongID(elements[i + 1].key);
                PropertyDefinition info1 = ConfigManager.inst.DB_Properties[longId1];
                go.transform.Find("key1").GetComponent<UILabel>().text = info1.Name;
                go.transform.Find("value1").GetComponent<UILabel>().text = info1.ConvertToDisplayString(elements[i + 1].value, true, true);
            }
            else
            {
                // The last row of an odd count has no second entry, so its labels are hidden, not
                // blanked.
                go.transform.Find("key1").gameObject.SetActive(false);
                go.transform.Find("value1").gameObject.SetActive(false);
            }
        }
        containerGO.GetComponent<TableContainer>().ResetPosition();
    }

    private class ReaearchElement
    {
        public string key;
        public float value;
        public ReaearchElement(string key, float value)
        {
            this.key = key;
            this.value = value;
        }
    }
}

public class ResearchComponentData : IComponentData
{
    /// <summary>
    /// The keys are passed to GetLongID, and the values must parse as floats.
    /// </summary>
    public Hashtable researchTable;
    public ResearchComponentData(Hashtable table)
    {
        researchTable = table;
    }
    public ResearchComponentData() 
    {
    }
}
