/*
 * Displays one legend in a selectable slot. Assigning legendId loads the legend into the item view
 * and clears the check mark, and a click reports the current id through onSlotClick.
 */
using UnityEngine;
using DB;

public class LegendSlot : MonoBehaviour
{
    public System.Action<long> onSlotClick;

	[System.Serializable]
	protected class Panel
	{
		public LegendItem legend;
        public GameObject Checker;
	}

	[SerializeField]
	private Panel panel;
    private long _legendId;
    public long legendId
    {
        get
        {
            return _legendId;
        }

        set
        {
            // Assigning the same id again is ignored, so a redundant set keeps the current check
            // state.
            if (_legendId == value)
            {
                return;
            }
            _legendId = value;
            SetHeroInfo();
        }
    }
    private bool _isChecked;
    public bool isChecked
    {
        get
        {
            return _isChecked;
        }
        set
        {
            _isChecked = value;
            panel.Checker.SetActive( _isChecked);
        }
    }

    public void SetHeroInfo()
    {
        LegendData data = DBManager.inst.DB_Legend.GetLegend(legendId);
        LegendInfo info =  ConfigManager.inst.DB_Legend.GetLegendInfo(data.LegendID);
        // Stops before touching the view when the legend has no config entry, which leaves the
        // previous display and check state.
        if (info == null)
            return;

        panel.legend.SetData(legendId);
        isChecked = false;
    }

    public void OnSlotClick()
    {
        if (onSlotClick != null)
        {
            onSlotClick(_legendId);
        }
    }
}
