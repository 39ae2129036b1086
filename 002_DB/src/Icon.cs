/*
 * Icon renders an image and a set of labels from IconData. IconGroup lays out a list of icons in a
 * UITable, using the preset icons first and drawing extra ones from a GameObjectPool.
 * IconListComponent feeds a fixed list of icons and hides the ones without data. Textures are
 * built through BuilderFactory, and Dispose releases them. IconGroup.CreateIcon clears the
 * previous set, fills icons in order, then repositions the table after a short delay, and reports
 * completion through OnRepositionComplete.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class Icon : ComponentRenderBase {

    public UILabel[] labels;
    public UITexture texture;
    public override void Init()
    {
        // data must be an IconData; otherwise d is null and this throws.
        var d = data as IconData;
        SetData(d.contents,d.image);
    }

    public void Empty() {
        NGUITools.SetActive(gameObject, false);
    }
    public override void Dispose()
    {
        if (texture != null)
        {
            BuilderFactory.Instance.Release(texture);
        }
    }

    /// <summary>
    /// Writes only the first label, so labels must have at least one element.
    /// </summary>
    public void SetSingleData(string content, string path)
    {
        labels[0].text = content;
        if (texture != null)
        {
            BuilderFactory.Instance.HandyBuild(texture, path, null, true);
        }
    }

    /// <summary>
    /// A convenience form that takes the path first and the label texts as params.
    /// </summary>
    public void SetData(string path, params string[] contents)
    {
        SetData(contents, path);
    }

    /// <summary>
    /// Labels past the end of contents keep their old text, and extra contents are ignored: with 3
    /// labels and 2 contents, the third label is unchanged.
    /// </summary>
    public virtual void SetData(string[] contents, string path)
    {
        for (int i = 0; i < labels.Length; i++)
        {
            if (i < contents.Length)
            {
                labels[i].text = contents[i];
            }
        }
        if (texture != null)
        {
            BuilderFactory.Instance.HandyBuild(texture, path, null, true);
        }
    }

 
}

public class IconData:IComponentData
{
    public string[] contents;
    public string image;

    public IconData()
    {
    }

    public IconData(string path,params string[] contents)
    {
        this.contents = contents;
        this.image = path;
    }


    public object Data { get; set; }
}

/// <summary>
/// 容纳一组icon的容器
/// these icons are orginaized by UITable
/// </summary>
public class IconGroup:MonoBehaviour
{
    public UITable table;
    public Icon iconPrefab;
    /// <summary>
    /// Icons in use, in data order; the first icons.Length entries are the preset icons, and the
    /// rest come from the pool.
    /// </summary>
    private List<Icon> list = new List<Icon>();
    public Icon[] icons;
    /// <summary>
    /// Initialized lazily in GetIcon, guarded by init, the first time data outnumbers the preset
    /// icons.
    /// </summary>
    private GameObjectPool pools = new GameObjectPool();
    private bool init = false;
    public Action OnRepositionComplete;
    /// <summary>
    /// Set in OnDestroy so the delayed reposition in CreateIcon skips a destroyed group.
    /// </summary>
    private bool isDestroy = false;

    public List<Icon> TotalIcons { get { return list; } }
    public void Clear()
    {
        for (int i = 0; i < list.Count; i++)
        {
            // Each icon's texture is released; only pooled icons go back to the pool, the preset ones stay.
            list[i].Dispose();
            if (i >= icons.Length)
                pools.Release(list[i].gameObject);
        }

        if(table != null){
            table.repositionNow = true;
            table.Reposition();
            // Removed here because CreateIcon adds the handler on every call, and it would
            // otherwise fire once per earlier call.
            table.onReposition -= OnReposition;
        }

        list.Clear();
    }

    void OnReposition() {
        if (OnRepositionComplete != null)
            OnRepositionComplete();
    }

	public void Dispose(){
		Clear();
		pools.Clear ();
        OnRepositionComplete = null;
	}

    public void CreateIcon(List<IconData> datas)
    {
        Clear();
        for (int i = 0; i < datas.Count; i++)
        {
            var data = datas[i];

            var icon = GetIcon(i);
            icon.FeedData(data);
            NGUITools.SetActive(icon.gameObject, true);
            list.Add(icon);
        }

        // Unused preset icons are hidden; unused pooled icons were already released by Clear.
        if (icons.Length > datas.Count )
        {
            for (int i = datas.Count; i < icons.Length; i++)
            {
                Icon icon = icons[i];
                NGUITools.SetActive(icon.gameObject,false);
            }
        }

        if (table != null)
        {
	    	table.onReposition += OnReposition;
            table.repositionNow = true;
        }

        // Repositions again after a short delay, checking that the group and table still exist.
        Utils.ExecuteInSecs(0.001f,()=>{
            if (!isDestroy && table != null && table.gameObject != null)
            {
                table.Reposition();
            }
        });
    }
    void OnDestroy ()
    {
        isDestroy = true;
    }
    private Icon GetIcon(int index)
    {
        Icon icon = null;
        if (icons.Length > index)
        {
            return icons[index];
        }
        //try to find from pool
        if (!init)
        {
            init = true;
            pools.Initialize(iconPrefab.gameObject, gameObject);
        }

        // Pooled icons are parented under the table's object, so table must be set once data
        // outnumbers the preset icons.
        GameObject item = pools.AddChild(table.gameObject);

        NGUITools.SetActive(item, true);

        icon = item.GetComponent<Icon>();
            
        return icon;
    }
}

public class IconListComponent : ComponentRenderBase
{
    public List<Icon> icons;
    public override void Init()
    {
        // With fewer data items than icons the rest are hidden; data beyond icons.Count is
        // ignored.
        List<IconData> incomeData = (data as IconListComponentData).data;
        
        for (int i = 0; i < icons.Count; i++)
        {
            if (i < incomeData.Count)
            {
                icons[i].FeedData(incomeData[i]);
            }
            else
            {
                icons[i].gameObject.SetActive(false);
            }
        }
    }

    public override void Dispose()
    {
        foreach (Icon icon in icons)
        {
            icon.Dispose();
        }
    }
}

public class IconListComponentData : IComponentData
{
    public List<IconData> data;
    public IconListComponentData(List<IconData> data)
    {
        this.data = data;
    }

    public IconListComponentData()
    {
    }
}
