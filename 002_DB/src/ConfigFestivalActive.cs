/*
 * Loads festival event display data and offers lookup by string ID or by internal id. BuildDB lets
 * ConfigParse fill one FestivalInfo per row and both dictionaries. It then copies the four reward
 * id fields of each entry into that entry's innerItems array. FestivalInfo builds texture paths
 * and translated texts on every property read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FestivalInfo
{
    // 最大展示道具数量
    public const int INNER_ITEM_MAX_COUNT = 4;

    // 主键索引
    public int internalId;
    [ConfigAttribute(Name = "id")]
    public string ID;

    // event图片
    [ConfigAttribute(Name = "image_big")]
    public string outImage;

    // event图标
    [ConfigAttribute(Name = "image_icon")]
    public string outIcon;

    // event说明标题 
    [ConfigAttribute(Name = "entry_title")]
    public string outTitle;

    // event说明
    [ConfigAttribute(Name = "entry_description")]
    public string outDescription;

    // event标题
    [ConfigAttribute(Name = "event_drop_out")]
    public string innerTitleId;

    // event描述
    [ConfigAttribute(Name = "event_background")]
    public string innerDescriptionId;

    // 展示道具
    [ConfigAttribute(Name = "reward_id_1")]
    public int innerItemId1;
    [ConfigAttribute(Name = "reward_id_2")]
    public int innerItemId2;
    [ConfigAttribute(Name = "reward_id_3")]
    public int innerItemId3;
    [ConfigAttribute(Name = "reward_id_4")]
    public int innerItemId4;

    // 展示道具列表
    public int[] innerItems = new int[INNER_ITEM_MAX_COUNT];


    // event图片
    public string outImagePath
    {
        get
        {

            // Event images sit under the Texture/Events/ folder; an outImage of "x" gives
            // "Texture/Events/x".
            return string.Format("Texture/Events/{0}", outImage);
        }
    }

    // event图标
    public string outIconPath
    {
        get
        {

            return string.Format("Texture/Events/{0}", outIcon);
        }
    }

    // event说明标题
    public string Loc_outTitle
    {
        get
        {
            // The text is translated on every read and not cached.
            return Utils.XLAT(outTitle);
        }
    }

    // event说明描述
    public string Loc_outDescription
    {
        get
        {
            return Utils.XLAT(outDescription);
        }
    }
}

public class ConfigFestivalActives
{
    // 以ID为主键
    Dictionary<string, FestivalInfo> datas;
    // 以internalId为主键
    Dictionary<int, FestivalInfo> dicByUniqueId;

    public void BuildDB(object res)
    {
        ConfigParse parse = new ConfigParse();
        parse.Parse<FestivalInfo, string>(res as Hashtable, "ID", out datas, out dicByUniqueId);
        
        var enumerator = datas.Values.GetEnumerator();
        while (enumerator.MoveNext())
        {
            // The array has INNER_ITEM_MAX_COUNT slots, which the four fields fill in order.
            // Adding a reward column means raising that constant and adding a line here.
            enumerator.Current.innerItems[0] = enumerator.Current.innerItemId1;
            enumerator.Current.innerItems[1] = enumerator.Current.innerItemId2;
            enumerator.Current.innerItems[2] = enumerator.Current.innerItemId3;
            enumerator.Current.innerItems[3] = enumerator.Current.innerItemId4;
        }
    }

    public void Clear()
    {
        datas.Clear();
        dicByUniqueId.Clear();
    }

    public FestivalInfo GetData(string id)
    {
        // Both GetData overloads return null when the key is absent.
        if (datas.ContainsKey(id))
        {
            return datas[id];
        }
        return null;
    }

    public FestivalInfo GetData(int internalId)
    {
        if (dicByUniqueId.ContainsKey(internalId))
        {
            return dicByUniqueId[internalId];
        }
        return null;
    }
}
