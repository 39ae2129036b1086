/*
 * Typed row of the equipment_scroll table. The class-level Config name matches the key that
 * ConfigManager.AddData uses for DB_EquipmentScroll, and each field names its column.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

//生成的Info类需要添加该attribute才能被正常解析
/// <summary>
/// Config equipment scroll info.
/// </summary>
[ConfigAttribute(Name = "equipment_scroll")]
public class ConfigEquipmentScrollInfo
{
    /// <summary>
    /// Carries no Config attribute, unlike the column fields below.
    /// </summary>
    public int internalId;
    [ConfigAttribute(Name = "id")]//Length
    public string ID;
    [ConfigAttribute(Name = "item_id")]//Length
    public int itemID;
    [ConfigAttribute(Name = "level")]//Length
    public int level;
    [ConfigAttribute(Name = "quality")]//Length
    public int quality;
    [ConfigAttribute(Name = "equipment_id")]//Length
    public int equipmenID;
    [ConfigAttribute(Name = "combine_premium")]//Length
    public int combinePremium;
    [ConfigAttribute(Name = "sell_points")]//Length
    public int sellPoints;
    [ConfigAttribute(Name = "combine_req_chip")]//Length
    public int combineReqChip;
    [ConfigAttribute(Name = "combine_req_value")]//Length
    public int combineReqValue;
} // ConfigEquipmentScrollInfo
