/*
 * Loads crafting recipes, where each ItemComposeInfo names a result item, its amount, and a map of
 * ingredient item ids to counts. BuildDB first registers ParseDict under the key that the
 * ComposeItems attribute names, then runs ConfigParse to fill the lookups by string id and by
 * internal id. CanCompose searches the recipes for one that lists a given ingredient.
 */
using System.Collections.Generic;
using Server;
using System.Collections;

public class ItemComposeInfo  {
    public long internalId;
    [Config(Name = "id")]
    public string id;
    [Config(Name = "compose_result_item_id")]
    public long compose_result_item_id;
    [Config(Name = "compose_result_item_value")]
    public int compose_result_item_value;
    [Config(Name = "ComposeItems", CustomParse = true, ParseFuncKey = "ParseComposeItems")]
    public Dictionary<long, int> ComposeItems = null;
}

public class ConfigItemCompose {
    private Dictionary<string, ItemComposeInfo> datas;
    private Dictionary<long, ItemComposeInfo> dicByUniqueId;
	
	ConfigParse parse = new ConfigParse();

    /// <summary>
    /// Converts a raw hashtable into a map of ingredient id to count. An entry is dropped when its
    /// key is not a long or its value is not an int, and null input gives an empty map. Two keys
    /// that parse to the same number, such as "5" and "05", make Add throw.
    /// </summary>
    public object ParseDict(object rs) {
        Hashtable h = rs as Hashtable;
        Dictionary<long, int> dict = new Dictionary<long, int>();
        if (h == null)
            return dict;

        IEnumerator it = h.Keys.GetEnumerator();
        while (it.MoveNext()) {
            string key = it.Current.ToString();

            long keyId;
            bool ret = long.TryParse(key, out keyId);
            if (ret) {
                key = h[it.Current].ToString();
                int value;
                ret = int.TryParse(key, out value);
                if (ret) {

                    dict.Add(keyId, value);

                }
            }
        }

        return dict;
    }
	
	public void BuildDB(object res) {
        // Registered before Parse so that the custom ComposeItems column can be converted while
        // rows are read.
        parse.AddParseFunc("ParseComposeItems", ParseDict);
        parse.Parse<ItemComposeInfo, string>(res as Hashtable, "id", out datas, out dicByUniqueId);
	}
	
	public void Clear() {
		if (datas != null) {
            datas.Clear();
            datas = null;
        }

        if (dicByUniqueId != null) {
            dicByUniqueId.Clear();
            dicByUniqueId = null;
        }
	}

	public ItemComposeInfo GetItemComposeInfo(long internalId) {
		if (dicByUniqueId != null && dicByUniqueId.ContainsKey(internalId))
			return dicByUniqueId[internalId];
			
		return null;
	}

 	public ItemComposeInfo GetItemComposeInfo(string id) {
		if (datas.ContainsKey(id))
			return datas[id];
			
		return null;
	}

    /// <summary>
    /// Returns the internal id of the first recipe, in enumeration order, whose ingredient keys
    /// contain item_id, or -1 when none does. Only whether the ingredient is listed is checked, not
    /// its count.
    /// </summary>
    internal long CanCompose(long item_id) {
        foreach (ItemComposeInfo composeInfo in datas.Values) {
            foreach (long v1 in composeInfo.ComposeItems.Keys) {
                if (item_id == v1) {
                    return composeInfo.internalId;
                }
            }
        }
        return -1;
    }

}
