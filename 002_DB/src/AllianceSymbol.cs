/*
 * Draws an alliance emblem from three sprite layers (flag, shield, pattern) and attaches a
 * particle effect chosen by the pattern sprite. A symbol int holds one byte per layer index:
 * GetSymbol packs them, and GetFlag, GetShield and GetPattern unpack them for SetSymbols(int).
 * When the pattern changes, the old effect instance is destroyed and a new one is loaded, parented
 * here, given this object's layer and sorting settings, and scaled for the screen aspect.
 */
using UnityEngine;

public class AllianceSymbol : MonoBehaviour
{
    /// <summary>
    /// Width-to-height ratio of the design resolution, 16:9.
    /// </summary>
    private const float DEFAULT_DESIGN_RATIO = 1.7777778f;
    [SerializeField] private UISprite m_Flag;
    [SerializeField] private UISprite m_Shield;
    [SerializeField] private UISprite m_Pattern;

    public int SortingOrder;
    private GameObject m_VFX;
    private string m_VfxName;

    public static string[] FLAG_SPRITES = new string[]{
        "icon_alliance_flag_01",
        "icon_alliance_flag_02",
        "icon_alliance_flag_03",
        "icon_alliance_flag_04",
        "icon_alliance_flag_05",
        "icon_alliance_flag_06",
        "icon_alliance_flag_07",
        "icon_alliance_flag_08",
        "icon_alliance_flag_09",
        "icon_alliance_flag_10"
    };

    public static string[] SHIELD_SPRITES = new string[]{
        "icon_alliance_shield_01",
        "icon_alliance_shield_02",
        "icon_alliance_shield_03",
        "icon_alliance_shield_04",
        "icon_alliance_shield_05",
        "icon_alliance_shield_06",
        "icon_alliance_shield_07",
        "icon_alliance_shield_08",
        "icon_alliance_shield_09",
        "icon_alliance_shield_10"
    };

    public static string[] PATTERN_SPRITES = new string[]{
        "icon_alliance_pattern_01",
        "icon_alliance_pattern_02",
        "icon_alliance_pattern_03",
        "icon_alliance_pattern_04",
        "icon_alliance_pattern_05",
        "icon_alliance_pattern_06",
        "icon_alliance_pattern_07",
        "icon_alliance_pattern_08",
        "icon_alliance_pattern_09",
        "icon_alliance_pattern_10"
    };

    /// <summary>
    /// Returns 1 on screens at least as wide as 16:9 and shrinks in proportion on narrower ones.
    /// For example, 4:3 (1.333) gives 1.333 / 1.778 = 0.75.
    /// </summary>
    private float AdjustResolution()
    {
        float currentRatio = 1.0f * Screen.width / Screen.height;
        float scale = currentRatio / DEFAULT_DESIGN_RATIO;
        if (currentRatio >= DEFAULT_DESIGN_RATIO)
        {
            scale = 1.0f;
        }
        return scale;
    }

    [SerializeField]
    private float m_ParticleScale = 0.4f;

    [SerializeField]
    private float m_ParticleRootScale = 0.4f;

    [SerializeField]
    private bool m_ScaleGameObject = true;

    public void SetSymbols(int flag, int shield, int pattern)
    {
        // Indices past the end of a table fall back to a fixed sprite per layer: flag 0, shield 1,
        // pattern 2. Unpacked indices are 0 to 255, so only the upper bound comes into play.
        m_Flag.spriteName = (flag < FLAG_SPRITES.Length) ? FLAG_SPRITES[flag] : FLAG_SPRITES[0];
        m_Shield.spriteName = (shield < SHIELD_SPRITES.Length) ? SHIELD_SPRITES[shield] : SHIELD_SPRITES[1];
        m_Pattern.spriteName = (pattern < PATTERN_SPRITES.Length) ? PATTERN_SPRITES[pattern] : PATTERN_SPRITES[2];
        var newVfxName = string.Format("Prefab/VFX/fx_{0}", m_Pattern.spriteName);
        // The effect is rebuilt only when the pattern's effect path changes, so re-applying the
        // same pattern keeps the running effect.
        if (m_VfxName != newVfxName)
        {
            m_VfxName = newVfxName;
            if (m_VFX)
            {
                m_VFX.SetActive(false);
                // Detached before Destroy, which only takes effect later in the frame, so the old
                // instance does not stay under this object meanwhile.
                m_VFX.transform.parent = null;
                Destroy(m_VFX);
                m_VFX = null;
            }

            var vfx = AssetManager.Instance.HandyLoad(m_VfxName, null) as GameObject;
            if (vfx)
            {
                m_VFX = Instantiate(vfx) as GameObject;
                // Sorting layer and order are copied from the public fields when the effect is
                // created, so set them before calling SetSymbols. Later changes do not reach an
                // existing effect.
                ParticleSortingOrderModifier order = m_VFX.AddComponent<ParticleSortingOrderModifier>();
                order.SortingLayerName = SortingLayerName;
                order.SortingOrder = SortingOrder;
                var scale = AdjustResolution();
                m_VFX.transform.parent = gameObject.transform;
                m_VFX.transform.localPosition = Vector3.zero;
                m_VFX.transform.localRotation = Quaternion.identity;
                m_VFX.transform.localScale = new Vector3(scale * m_ParticleRootScale, scale * m_ParticleRootScale, scale * m_ParticleRootScale);
                NGUITools.SetLayer(m_VFX, gameObject.layer);
                // The loaded prefab needs a ParticleScaler component. The root is scaled by
                // m_ParticleRootScale and the particles by m_ParticleScale, both times the aspect
                // scale.
                ParticleScaler parScaler = m_VFX.GetComponent<ParticleScaler>();
                parScaler.particleScale = scale * m_ParticleScale;
                parScaler.alsoScaleGameobject = m_ScaleGameObject;
            }
        }
    }

    public string SortingLayerName = "Default";
    public void SetSymbols(int symbolCode)
    {
        var flag = GetFlag(symbolCode);
        var shield = GetShield(symbolCode);
        var pattern = GetPattern(symbolCode);

        SetSymbols(flag, shield, pattern);
    }

    /// <summary>
    /// The low byte is the flag. For example, symbol 0x020105 gives flag 5, shield 1 and pattern 2.
    /// </summary>
    public static int GetFlag(int symbol)
    {
        return symbol & 0xFF;
    }

    public static int GetShield(int symbol)
    {
        return (symbol >> 8) & 0xFF;
    }

    public static int GetPattern(int symbol)
    {
        return (symbol >> 16) & 0xFF;
    }

    /// <summary>
    /// Each index is masked to 8 bits, so a value above 255 wraps instead of spilling into the next
    /// field.
    /// </summary>
    public static int GetSymbol(int flag, int shield, int pattern)
    {
        var result = 0;
        result |= flag & 0xFF;
        result |= (shield & 0xFF) << 8;
        result |= (pattern & 0xFF) << 16;
        return result;
    }
}
