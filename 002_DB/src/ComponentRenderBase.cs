/*
 * Base for view components that take an IComponentData, either directly or from a Hashtable turned
 * into JSON and deserialized as T. Both FeedData paths store the data, then call Init, which
 * subclasses override to render it.
 */
using System.Collections;
using UnityEngine;

public abstract class ComponentRenderBase:MonoBehaviour,IComponentRender 
{
    public IComponentData  data;

    public virtual void FeedData<T>(Hashtable source)
    {
        var json = Utils.Object2Json(source);
        data = (IComponentData)Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<T>(json);

        //after feed data, call init
        Init();
    }

    public virtual void FeedData(IComponentData data)
    {
        this.data = data;

        Init();
    }

    public virtual void Init()
    {

    }

    public virtual void Dispose()
    {
        
    }
}
