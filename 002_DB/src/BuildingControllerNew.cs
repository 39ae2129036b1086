/*
 * On each level change, replaces the level-number flag, the static building model and the optional
 * animation model with the prefabs for the new level. The model paths use the GameObject name
 * without "(Clone)" plus an icon level from CityManager. For example, a name "Forge(Clone)" with
 * icon level 2 loads "Prefab/City/Forge_l2" and requests "Prefab/City/Forge_l2_anim". hasloadanim
 * stays true while an animation exists or a request is pending, and it is reset when a request
 * yields nothing.
 */
using UnityEngine;

public class BuildingControllerNew : BuildingController
{
    private bool hasloadanim = false;
    private GameObject oldlevelbuild;
    private GameObject oldlevelbuildanim;
    private GameObject oldlevelflag;

    public override void SetLevel(int value)
    {
        // Level 0 is treated as level 1 for the flag and the model.
        if (value == 0)
        {
            value = 1;
        }
        _level = value;
        if (null != oldlevelflag)
        {
            oldlevelflag.transform.parent = null;
            Object.Destroy(oldlevelflag);
        }
        string levelflagpath = "Prefab/City/level_" + Utils.ZeroPad(value, 3);
        var obj = Object.Instantiate(AssetManager.Instance.HandyLoad(levelflagpath)) as GameObject;

        // Without mLevelNr the flag is still placed and kept, just left without that parent.
        if (null == mLevelNr)
        {
            Debug.LogWarning("null mLevelNr ~~~~~~" + gameObject.name);
        }
        else
        {
            obj.transform.parent = mLevelNr.transform;
        }

        obj.transform.localPosition = Vector3.zero; ;
        obj.transform.localScale = Vector3.one;
        oldlevelflag = obj;
        if (null != oldlevelbuild)
        {
            oldlevelbuild.transform.parent = null;
            Object.Destroy(oldlevelbuild);
            oldlevelbuild = null;
        }

        // The model follows the icon level, which CityManager derives from the building level and
        // type; the type is null when no building item is set.
        int level = CityManager.inst.GetIconLevelFromBuildingLevel(_level, mBuildingItem == null ? null : mBuildingItem.mType);

        string prefabName = gameObject.name.Replace("(Clone)", string.Empty);

        var _buildpath = "Prefab/City/" + prefabName + "_l" + level;
        var buildobj = Object.Instantiate(AssetManager.Instance.HandyLoad(_buildpath)) as GameObject;
        buildobj.transform.parent = transform;
        buildobj.transform.localPosition = Vector3.zero;
        buildobj.transform.localScale = Vector3.one;
        oldlevelbuild = buildobj;
        // The old animation is destroyed and the flag cleared, so a fresh animation is requested
        // for the new level.
        if (null != oldlevelbuildanim)
        {
            oldlevelbuildanim.transform.parent = null;
            Object.Destroy(oldlevelbuildanim);
            oldlevelbuildanim = null;
            hasloadanim = false;
        }
        string fullanimpath = "Prefab/City/" + prefabName + "_l" + level + "_anim";
        if (!hasloadanim)
        {
            hasloadanim = true;
            AssetManager.Instance.LoadAsync(fullanimpath, (animobj, ret) =>
            {
                if (null != animobj)
                {
                    var bobj = Object.Instantiate(animobj) as GameObject;
                    bobj.transform.parent = transform;
                    bobj.transform.localPosition = Vector3.zero;
                    bobj.transform.localScale = Vector3.one;
                    oldlevelbuildanim = bobj;
                    AssetManager.Instance.UnLoadAsset(fullanimpath);
                }
                else
                {
                    // No animation for this level, so the next level requests its own again.
                    hasloadanim = false;
                }
            });
        }
    }
}
