/// <summary>
/// 掉落组的定义
/// </summary>

using System.Collections.Generic;

/// <summary>
/// 掉落组的数据
/// </summary>
public class DropGroupData
{
    /// <summary>
    /// 内部ID
    /// </summary>
    public int internalId;

    /// <summary>
    /// 唯一ID
    /// </summary>
    [Config(Name = "id")]
    public string ID;

    /// <summary>
    /// 类型
    /// </summary>
    [Config(Name = "type")]
    public int Type;
}

/// <summary>
/// 掉落组表
/// </summary>
public class ConfigDropGroup
{
    /// <summary>
    /// ID索引
    /// </summary>
    private Dictionary<int, DropGroupData> m_DropGroupDataDictByInternalId = null;

    /// <summary>
    /// Key索引
    /// </summary>
    private Dictionary<string, DropGroupData> m_DropGroupDataDictByUniqueId = null;

    /// <summary>
    /// 构建配置表
    /// </summary>
    /// <param name="result"></param>
    public void BuildDB(System.Object result)
    {
        ConfigParse parse = new ConfigParse();
        // Builds the string ID index and the internal id index at the same time; both stay null
        // until this runs.
        parse.Parse<DropGroupData, string>(result as System.Collections.Hashtable, "ID", out m_DropGroupDataDictByUniqueId, out m_DropGroupDataDictByInternalId);
    }

    /// <summary>
    /// 通过内部ID获取
    /// </summary>
    /// <param name="internalId"></param>
    public DropGroupData GetByInternalId(int internalId)
    {
        DropGroupData result = null;
        // Returns null when the internal id is not present.
        m_DropGroupDataDictByInternalId.TryGetValue(internalId, out result);

        return result;
    }

    /// <summary>
    /// 通过唯一ID获取
    /// </summary>
    /// <param name="uniqueId"></param>
    public DropGroupData GetByUniqueId(string uniqueId)
    {
        DropGroupData result = null;
        // Returns null for an unknown key; a null key throws ArgumentNullException.
        m_DropGroupDataDictByUniqueId.TryGetValue(uniqueId, out result);

        return result;
    }
}
