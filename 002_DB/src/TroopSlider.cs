/*
 * One troop row for choosing how many units of a type to send, with a slider, a count label and
 * increase and decrease buttons. Setting troopInfo loads the portrait, tier and name. Setting
 * troopCount updates the label and, while no button is held, moves the slider to count over max.
 * Dragging the slider rounds its value times max into troopCount and raises onValueChange with the
 * id and count, and onValueChangeByType with the id. Holding a button plays a tween on the slider
 * toward the target count or toward zero until release.
 */
using UnityEngine;
using System;
using NewHomeCity.DB;

public class TroopSlider : MonoBehaviour
{
    public event Action<string, int> onValueChange;
    public event Action<string> onValueChangeByType;

    private const string TEXTURE_PATH_PRE = "Texture/Unit/portrait_unit_";
    public UISlider SLD_troopSlider;
	public UILabel LB_troopTier;
	public UILabel LB_troopName;
	public UILabel LB_troopCurrentCount;
	public UIButton BT_increase;
	public UIButton BT_decrease;
	public UITexture TT_troopIcon;
    private EventDelegate onChangeEvent;

    private Unit_StatisticsInfo _troopInfo;
    private int _troopCount;
    private int _troopMaxCount;
    private int _targetCount;
    private bool _isEnable;

    #region process bar tween to target value
    private int _tmpTroopCount = 0;
    ProgressBarTweenProxy proxy = new ProgressBarTweenProxy();
    /// <summary>
    /// False while an increase or decrease button is held, so the troopCount setter leaves the
    /// tweening slider alone.
    /// </summary>
    private bool autoFix = true;
    #endregion

    public void Awake()
    {
        // The delegate binds to the method by name, so OnSliderValueChanged must keep that name.
        onChangeEvent = new EventDelegate(this, "OnSliderValueChanged");
    }

    void OnEnable()
    {
        
    }

    void OnDisable()
    { 
    }

    private void OnButtonPhaseChange()
    {
        if (null != onValueChange)
        {
            onValueChange(troopInfo.ID, troopCount);
        }

        if (null != onValueChangeByType)
        {
            onValueChangeByType(troopInfo.ID);
        }
    }

	#region setter and getter
	public Unit_StatisticsInfo troopInfo
	{
		get{
			return _troopInfo;
		}
		set{
			_troopInfo = value;
            if (null != _troopInfo)
            {
                BuilderFactory.Instance.HandyBuild(this.TT_troopIcon, string.Format("{0}{1}", TEXTURE_PATH_PRE, troopInfo.Image), null, true);
                this.LB_troopTier.text = Utils.GetRomaNumeralsBelowTen(_troopInfo.Troop_Tier);

                var string1 = string.Format("{0}{1}", _troopInfo.ID, "_name");
                // The name label joins the unit's own name key and its type's name key as "unit /
                // type".
                var string2 = string.Format("{0}_name", troopInfo.Type);

                this.LB_troopName.text = string.Format("{0} / {1}", I2.Loc.ScriptLocalization.Get(string1), I2.Loc.ScriptLocalization.Get(string2));
            } 
            else
            {
                TT_troopIcon.mainTexture = null;
            }


		}
	}

	public int troopCount
	{
		get{
			return _troopCount;
		}
		set{
			_troopCount = value;
			this.LB_troopCurrentCount.text = _troopCount.ToString();
            if (autoFix)
            {
                // onChange is detached while the slider is moved, so this assignment does not call
                // OnSliderValueChanged, which would set troopCount again.
                SLD_troopSlider.onChange.Clear();
                // With a max count of 0 the slider is set to zero.
                SLD_troopSlider.value = (_troopMaxCount > 0) ? (float)_troopCount / (float)_troopMaxCount : 0f;
                SLD_troopSlider.onChange.Add(onChangeEvent);
            }
		}
	}

	public int troopMaxCount
	{
		get{
			return _troopMaxCount;
		}
		set{
			_troopMaxCount = value;
		}
	}

    public int targetCount
    {
        get
        {
            return _targetCount;
        }
        set
        {
            // Capped at the max count, with no lower bound; set troopMaxCount first, since the cap
            // uses its current value.
            _targetCount = (value > _troopMaxCount) ? _troopMaxCount : value;
        }
    }

	public bool isEnable
	{
		get{
			return _isEnable;
		}
		set{
			SLD_troopSlider.enabled = value;
			_isEnable = value;
		}
	}

    public bool isFull
    {
        get
        {
            // True only on exact equality, so a count above the max reads as not full.
            return _troopCount == _troopMaxCount;
        }
    }

	#endregion

	#region events
	public void IncreaseButtonClick()
	{

	}

    public void OnIncreaseButtonDown()
    {
        autoFix = false;
        proxy.MaxSize = troopMaxCount;
        proxy.Slider = SLD_troopSlider;
        // Tweens from the current value toward target over max. For example, target 300 with max
        // 1000 ends at 0.3.
        proxy.Play(1, (float)targetCount / (float)troopMaxCount);
    }

    public void OnIncreaseButtonUp()
    {
        proxy.Stop();
        autoFix = true;
    }

    public void OnDecreaseButtonDown()
    {
        autoFix = false;
        proxy.MaxSize = troopMaxCount;
        proxy.Slider = SLD_troopSlider;
        // Tweens toward 0; autoFix returns to true on release.
        proxy.Play(-1, 0);
    }

    public void OnDecreaseButtonUp()
    {
        autoFix = true; 
        proxy.Stop();
    }

	public void DecreaseButtonClick()
	{

	}

	public void OnSliderValueChanged(float value)
	{
		// The count comes from the slider's own value, not the argument. For example, max 1000 at
		// 0.4567 gives 457.
		troopCount = Mathf.RoundToInt(troopMaxCount * SLD_troopSlider.value);
        if (null != onValueChange)
        {
            onValueChange(troopInfo.ID, troopCount);
        }
        if (null != onValueChangeByType)
        {
            onValueChangeByType(troopInfo.ID);
        }
    }

    #endregion

    public void Update()
	{
		// Runs every frame: increase is enabled only below the max, decrease only above 0.
		BT_increase.isEnabled = troopCount < _troopMaxCount;
		BT_decrease.isEnabled = troopCount > 0;
	}

	/// <summary>
	/// The slider is set directly before troopCount; Max uses the full max count.
	/// </summary>
	public void Zero()
	{
		SLD_troopSlider.value = 0;
		troopCount = 0;
	}

	public void Max()
	{
        SLD_troopSlider.value = 1;
		troopCount = troopMaxCount;
	}
}
