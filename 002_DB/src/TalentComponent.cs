/*
 * Shows a table of talent bonuses in rows of two columns. Each Hashtable entry becomes a key with
 * a parsed float value. The entries are sorted by the Priority of the property definition found
 * through each key's benefit long id. One element row is added for every two entries, and an odd
 * last entry hides the second column. TableContainer then lays out the rows and sizes the
 * background.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DB;

public class TalentComponent : ComponentRenderBase
{
    public GameObject parent;
    public GameObject element;
    public GameObject container;

    public override void Init()
    {
        base.Init();
        var local = data as TalentComponentData;
        Hashtable table = local.talentTable;
        List<TalentElement> elements = new List<TalentElement>();
        foreach (DictionaryEntry item in table)
        {
            // float.Parse uses the current culture and throws on a value that is not numeric.
            elements.Add(new TalentElement(item.Key.ToString(), float.Parse(item.Value.ToString())));
        }

        // Both definitions are looked up again on every comparison. Equal priorities have no fixed
        // order, because List.Sort is not stable.
        elements.Sort(new System.Comparison<TalentElement>((x, y) => {
            string xLongId = DBManager.inst.DB_Local_Benefit.GetLongID(x.key);
            string yLongId = DBManager.inst.DB_Local_Benefit.GetLongID(y.key);
            PropertyDefinition xInfo = ConfigManager.inst.DB_Properties[xLongId];
            PropertyDefinition yInfo = ConfigManager.inst.DB_Properties[yLongId];
            return xInfo.Priority.CompareTo(yInfo.Priority);
        }));

        GameObject containerGO = NGUITools.AddChild(parent, container);
        // Example: 3 entries give two rows, and the second row shows only key0 and value0.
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
                // Hiding the second label pair keeps an odd last row from showing the prefab's
                // placeholder text.
                go.transform.Find("key1").gameObject.SetActive(false);
                go.transform.Find("value1").gameObject.SetActive(false);
            }
        }
        containerGO.GetComponent<TableContainer>().ResetPosition();
    }

    private class TalentElement
    {
        public string key;
        public float value;
        public TalentElement(string key, float value)
        {
            this.key = key;
            this.value = value;
        }
    }
}

public class TalentComponentData : IComponentData
{
    /// <summary>
    /// Keys go to GetLongID, and values must parse as floats.
    /// </summary>
    public Hashtable talentTable;
    public TalentComponentData(Hashtable table)
    {
        talentTable = table;
    }
    public TalentComponentData() { }
}
