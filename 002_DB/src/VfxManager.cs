/*
 * Tracks live effects under a generated long id. Create loads a prefab by path, spawns it through
 * PrefabManager, requires an IVfx component on the root, assigns the id and registers it.
 * CreateAndPlay also plays the effect and returns the id, or -1 on failure. After Startup, a
 * once-per-second Oscillator event sweeps the map and deletes effects that are no longer alive,
 * returning their objects to PrefabManager. Terminate destroys everything and unsubscribes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VfxManager
{
    private static VfxManager _instance;
    private Dictionary<long, IVfx> _vfxMap = new Dictionary<long, IVfx>();
    private Queue<IVfx> _deleteCache = new Queue<IVfx>();

    public static VfxManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = new VfxManager();
            return _instance;
        }
    }

    public void Startup()
    {
        Oscillator.Instance.secondEvent += this.OnUpdate;
    }

    public void Terminate()
    {
        DeleteAll();
        Oscillator.Instance.secondEvent -= this.OnUpdate;
    }

    /// <summary>
    /// Dead entries are queued and removed after the loop, because removing from a dictionary while
    /// enumerating it throws.
    /// </summary>
    private void OnUpdate(int delta)
    {
        IVfx vfx = null;

        //Delete zombie object
        var e = this._vfxMap.GetEnumerator();

        while (e.MoveNext())
        {
            vfx = e.Current.Value;

            if ((vfx == null) || !vfx.IsAlive)
            {
                this._deleteCache.Enqueue(vfx);
            }
        }
        while (this._deleteCache.Count > 0)
        {
            vfx = this._deleteCache.Dequeue();
            this.Delete(vfx);
        }
    }

    public bool IsAlive(long guid)
    {
        IVfx v = null;
        if (this._vfxMap.TryGetValue(guid, out v))
            return null != v && v.IsAlive;
        return false;
    }

    /// <summary>
    /// Returns -1 when the target is null or creation fails; Delete(long) ignores negative ids.
    /// </summary>
    public long CreateAndPlay(string uri, IVfxTarget target)
    {
        if (null == target)
            return -1;

        IVfx v = this.Create(uri);
        if (null == v)
            return -1;

        v.Play(target);
        return v.Guid;
    }

    /// <summary>
    /// Gives the same result as GetVfxByGuid: null for unknown ids.
    /// </summary>
    public IVfx Get(long uid)
    {
        if (this._vfxMap.ContainsKey(uid))
        {
            return _vfxMap[uid];
        }
        return null;
    }

    public long CreateAndPlay(string uri, Transform target)
    {
        if (target == null)
            return -1;

        IVfx v = this.Create(uri);
        if (null == v)
            return -1;

        v.Play(target);
        return v.Guid;
    }

    public IVfx Create(string uri)
    {
        if (string.IsNullOrEmpty(uri))
            return null;

        //load prefab
        UnityEngine.Object obj = AssetManager.Instance.HandyLoad(uri, null);
        GameObject o = obj as GameObject;
        // The id is drawn before spawning, so a failed spawn simply discards it.
        long uid = ClientIdCreater.CreateLongId(ClientIdCreater.IdType.EFFECT);
        GameObject go = PrefabManager.Instance.Spawn(o, PrefabManager.Instance.transform, null);
        
        if (null == go)
            return null;
        
        // The spawned root must carry a component implementing IVfx; otherwise null is returned
        // and nothing is registered.
        IVfx v = go.GetComponent(typeof (IVfx)) as IVfx;
        if (null == v)
            return null;

        v.Guid = uid;
        this._vfxMap.Add(uid, v);

        return v;
    }

    public void Delete(long guid)
    {
        if (guid < 0)
            return;

        if (this._vfxMap.ContainsKey(guid))
        {
            this.Delete(this._vfxMap[guid]);
        }
    }

    public IVfx GetVfxByGuid(long guid)
    {
        IVfx result = null;

        this._vfxMap.TryGetValue(guid, out result);

        return result;
    }

    public void Delete(IVfx vfx)
    {
        if (null == vfx)
            return;

        // Remove returns false for an effect that is not in the map, so a second delete of the
        // same effect does nothing.
        if (this._vfxMap.Remove(vfx.Guid))
        {
            // The cast test also fails for a destroyed component, which is then logged as an error
            // instead of being destroyed again.
            if (vfx as Component)
            {
                PrefabManager.Instance.Destroy((vfx).gameObject, true);
            }
            else
            {
                D.error("vfx has destoryed without PrefabManager.");
            }
        }
    }

    /// <summary>
    /// Destroys every registered effect's object first and clears the map afterwards, since the map
    /// must not change while it is being enumerated.
    /// </summary>
    public void DeleteAll()
    {
        var e = this._vfxMap.GetEnumerator();

        while (e.MoveNext())
        {
            PrefabManager.Instance.Destroy(e.Current.Value.gameObject, true);
        }

        this._vfxMap.Clear();
    }
}
