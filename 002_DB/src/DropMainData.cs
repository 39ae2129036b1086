/// <summary>
/// 掉落事件定义
/// </summary>

using System.Collections.Generic;

/// <summary>
/// 掉落数据
/// </summary>
public class DropMainData
{
    /// <summary>
    /// 内部ID
    /// </summary>
    public int internalId;

    /// <summary>
    /// ID
    /// </summary>
    [Config(Name = "id")]
    public string ID;

    /// <summary>
    /// 掉落组别ID
    /// </summary>
    [Config(Name = "drop_group_id")]
    public int DropGroupId;

    /// <summary>
    /// 概率
    /// </summary>
    [Config(Name = "chance")]
    public int Chance;

    /// <summary>
    /// 物品ID
    /// </summary>
    [Config(Name = "item_id")]
    public int ItemId;

    /// <summary>
    /// 最小值
    /// </summary>
    [Config(Name = "min_value")]
    public int MinValue;

    /// <summary>
    /// 最大值
    /// </summary>
    [Config(Name = "max_value")]
    public int MaxValue;
}

/// <summary>
/// 掉落主表
/// </summary>
public class ConfigDropMain
{
    /// <summary>
    /// ID索引
    /// </summary>
    private Dictionary<int, DropMainData> m_DropMainDataDictByInternalId = null;

    /// <summary>
    /// Key索引
    /// </summary>
    private Dictionary<string, DropMainData> m_DropMainDataDictByUniqueId = null;

    /// <summary>
    /// 构建配置表
    /// </summary>
    /// <param name="result"></param>
    public void BuildDB(System.Object result)
    {
        ConfigParse parse = new ConfigParse();
        // Builds two indexes over the same rows: one keyed by the string ID column and one by
        // internal id.
        parse.Parse<DropMainData, string>(result as System.Collections.Hashtable, "ID", out m_DropMainDataDictByUniqueId, out m_DropMainDataDictByInternalId);
    }

    /// <summary>
    /// 通过内部ID获取
    /// </summary>
    /// <param name="internalId"></param>
    public DropMainData GetByInternalId(int internalId)
    {
        DropMainData result = null;
        // TryGetValue leaves result null when the id is absent, so callers get null rather than an
        // exception.
        m_DropMainDataDictByInternalId.TryGetValue(internalId, out result);

        return result;
    }

    /// <summary>
    /// 通过唯一ID获取
    /// </summary>
    /// <param name="uniqueId"></param>
    public DropMainData GetByUniqueId(string uniqueId)
    {
        DropMainData result = null;
        // Returns null for an unknown key. A null key throws, because Dictionary does not accept
        // null keys.
        m_DropMainDataDictByUniqueId.TryGetValue(uniqueId, out result);

        return result;
    }

    /// <summary>
    /// 通过掉落组ID获取DropMainData列表
    /// </summary>
    /// <param name="groupId"></param>
    /// <returns></returns>
    public List<DropMainData> GetDropMainDataListByDropGroupId(int groupId)
    {
        // Scans every row on each call, so the cost grows with the whole table, not the group
        // size. An unknown group gives an empty list, not null.
        List<DropMainData> result = new List<DropMainData>();

        foreach (var item in m_DropMainDataDictByInternalId)
        {
            if(item.Value.DropGroupId == groupId)
            {
                result.Add(item.Value);
            }
        }

        return result;
    }
}
