using UnityEngine;

public class EffectPlayManager
{

    private const string RESOURCE_PATH = "Prefab/VFX/SkillEffect";

    private static EffectPlayManager _instance;

    public static EffectPlayManager inst
    {
        get
        {
            if (_instance == null)
            {
                _instance = new EffectPlayManager();
            }

            return _instance;
        }
    }

    public void Init()
    {

    }

    public void Dispose()
    {

    }

    public void Play(EffectData data)
    {
        string resourceName = data.GetEffectResourceName();

        if (!string.IsNullOrEmpty(resourceName))
        {
            var fx = VfxManager.Instance.Create(string.Format("{0}/{1}", RESOURCE_PATH, resourceName)) as SimpleVfx;
            fx.offset = PVPSystem.inst.Map.transform.InverseTransformPoint(data.GetPosition());
            fx.duration = data.GetDuration();
            fx.Play(PVPSystem.inst.Map.transform);
        }
        else
        {
#if UNITY_EDITOR
            Debug.Log("== No effect to play ==");
#endif
        }
    }
}
