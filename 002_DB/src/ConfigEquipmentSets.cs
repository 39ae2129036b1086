/*
 * Builds the table of equipment sets and lets callers find a set by string ID or by internal id.
 * BuildDB resolves column positions from the headers. For each integer-keyed row it creates an
 * EquipmentSet with a localized name and description and up to five effects. Each effect comes
 * from a benefit id, value and condition column triplet. Add stores the set in two maps, internal
 * id to set and string ID to internal id, and registers it with ConfigManager.inst; the indexers
 * and Contains methods read those maps.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ConfigEquipmentSets
{
    /// <summary>
    /// The number of benefit id, value and condition column triplets read per row; it sets the size
    /// of the three index arrays.
    /// </summary>
    private static readonly int EFFECT_COUNT = 5;

    private Dictionary<int, EquipmentSet> EquipmentSets = new Dictionary<int, EquipmentSet>();
    /// <summary>
    /// Maps a string ID to an internal id, so a lookup by ID goes on through EquipmentSets.
    /// </summary>
    private Dictionary<string, int> EquipmentSetIDs = new Dictionary<string, int>();

    public void BuildDB(object res)
    {
        Hashtable jsonObject = res as Hashtable;
        if (jsonObject == null)
        {
            D.error("{0} load error: res is not a hashtable", this.GetType());
            return;
        }

        ArrayList headers = jsonObject["headers"] as ArrayList;
        if (headers == null)
        {
            D.error("{0} load error: headers not a hashtable", this.GetType());
            return;
        }

        int idIndex = ConfigManager.GetIndex(headers, "id");
        int nameIndex = ConfigManager.GetIndex(headers, "name");
        int descriptionIndex = ConfigManager.GetIndex(headers, "description");
        int itemCountIndex = ConfigManager.GetIndex(headers, "item_count");

        int[] effectIndex = new int[EFFECT_COUNT];
        effectIndex[0] = ConfigManager.GetIndex(headers, "benefit_id_1");
        effectIndex[1] = ConfigManager.GetIndex(headers, "benefit_id_2");
        effectIndex[2] = ConfigManager.GetIndex(headers, "benefit_id_3");
        effectIndex[3] = ConfigManager.GetIndex(headers, "benefit_id_4");
        effectIndex[4] = ConfigManager.GetIndex(headers, "benefit_id_5");

        int[] effectValueIndex = new int[EFFECT_COUNT];
        effectValueIndex[0] = ConfigManager.GetIndex(headers, "benefit_value_1");
        effectValueIndex[1] = ConfigManager.GetIndex(headers, "benefit_value_2");
        effectValueIndex[2] = ConfigManager.GetIndex(headers, "benefit_value_3");
        effectValueIndex[3] = ConfigManager.GetIndex(headers, "benefit_value_4");
        effectValueIndex[4] = ConfigManager.GetIndex(headers, "benefit_value_5");

        int[] effectConditionIndex = new int[EFFECT_COUNT];
        effectConditionIndex[0] = ConfigManager.GetIndex(headers, "condition_1");
        effectConditionIndex[1] = ConfigManager.GetIndex(headers, "condition_2");
        effectConditionIndex[2] = ConfigManager.GetIndex(headers, "condition_3");
        effectConditionIndex[3] = ConfigManager.GetIndex(headers, "condition_4");
        effectConditionIndex[4] = ConfigManager.GetIndex(headers, "condition_5");

        // Removed before the loop because a Hashtable can't change while it is being enumerated,
        // and only data rows should remain.
        jsonObject.Remove("headers");

        foreach (var internalID in jsonObject.Keys)
        {
            int internalID_int;
            if (!int.TryParse(internalID.ToString(), out internalID_int))
            {
                continue;
            }

            EquipmentSet equipmentSetEntry = new EquipmentSet();
            ArrayList item = jsonObject[internalID] as ArrayList;
            if (null == item)
            {
                continue;
            }

            equipmentSetEntry.InternalID = internalID_int;
            equipmentSetEntry.ID = ConfigManager.GetString(item, idIndex);
            // Name and description hold localization keys, which are resolved here once at build
            // time.
            equipmentSetEntry.Name = I2.Loc.ScriptLocalization.Get(ConfigManager.GetString(item, nameIndex), false);
            equipmentSetEntry.Description = I2.Loc.ScriptLocalization.Get(ConfigManager.GetString(item, descriptionIndex), false);
            equipmentSetEntry.ItemCount = ConfigManager.GetInt(item, itemCountIndex);

            for (int i = 0; i < EFFECT_COUNT; i++)
            {
                // A slot is used only when its benefit id cell is non-empty; e.g. a row that fills
                // slots 1 and 2 gets two effects. The condition text is matched to
                // Effect.ConditionType ignoring case. Enum.Parse throws when the text names no
                // member, which stops the build.
                if (ConfigManager.GetString(item, effectIndex[i]).Length > 0)
                {
                    equipmentSetEntry.Effects.Add(new Effect(ConfigManager.GetInt(item, effectIndex[i]), ConfigManager.GetFloat(item, effectValueIndex[i]),
                        Effect.SourceType.Set, equipmentSetEntry.InternalID, -1,
                        (Effect.ConditionType)Enum.Parse(typeof(Effect.ConditionType), ConfigManager.GetString(item, effectConditionIndex[i]), true)));
                }
            }

            Add(equipmentSetEntry);
        }
    }

    private void Add(EquipmentSet equipmentSet)
    {
        // A repeated internal id is ignored, and a repeated string ID keeps its first internal id,
        // so the two maps can differ in size.
        if (!EquipmentSets.ContainsKey(equipmentSet.InternalID))
        {
            EquipmentSets.Add(equipmentSet.InternalID, equipmentSet);

            if (!EquipmentSetIDs.ContainsKey(equipmentSet.ID))
            {
                EquipmentSetIDs.Add(equipmentSet.ID, equipmentSet.InternalID);
            }

            ConfigManager.inst.AddData(equipmentSet.InternalID, equipmentSet);
        }
    }

    public void Clear()
    {
        EquipmentSets.Clear();
        EquipmentSetIDs.Clear();
    }

    public EquipmentSet this[string ID]
    {
        get
        {
            return GetData(ID);
        }
    }

    public EquipmentSet this[int internalID]
    {
        get
        {
            return GetData(internalID);
        }
    }

    public bool Contains(string ID)
    {
        return EquipmentSetIDs.ContainsKey(ID);
    }

    public bool Contains(int internalID)
    {
        return EquipmentSets.ContainsKey(internalID);
    }

    /// <summary>
    /// Returns null for an unknown id, and the indexers pass that null on.
    /// </summary>
    private EquipmentSet GetData(int internalID)
    {
        if (EquipmentSets.ContainsKey(internalID))
        {
            return EquipmentSets[internalID];
        }
        return null;
    }

    private EquipmentSet GetData(string ID)
    {
        if (EquipmentSetIDs.ContainsKey(ID))
        {
            // The lookup takes two steps: string ID to internal id, then internal id to set.
            return EquipmentSets[EquipmentSetIDs[ID]];
        }
        return null;
    }
}
