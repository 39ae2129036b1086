/*
 * Announces an activity start with a title and description, chosen by the parameter's isKnight
 * flag. The action button closes the popup and, if a GameObject named "activity" is found, mounts
 * a hint on it. The close button only closes the popup. Reset looks up the two labels by child
 * path and stores them in the serialized Panel.
 */
using System;
using UnityEngine;
using UI;

public class ActivityStartNotifyPopup : Popup
{
    [SerializeField] private Panel panel;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Parameter param = orgParam as Parameter;
        // Without a Parameter, the labels keep whatever text they already had.
        if(param != null)
        {
            if(param.isKnight)
            {
                this.panel.title.text = Utils.XLAT("event_fallen_knight_name");
                this.panel.description.text = Utils.XLAT("event_fallen_knight_description");
            }
            else
            {
                this.panel.title.text = Utils.XLAT("event_gold_event_name");
                this.panel.description.text = Utils.XLAT("event_gold_event_description");
            }
        }
    }

    public void OnButtonClick()
    {
        UIManager.inst.ClosePopup(this.ID);
        // The lookup happens after the popup is closed, and GameObject.Find returns only active
        // objects.
        GameObject go = GameObject.Find("activity");
        if(go != null)
        {
            LinkerHub.Instance.MountHint(go.transform, 0, null);
        }
    }

    public void OnCloseClick ()
    {
        UIManager.inst.ClosePopup(this.ID);
    }

    /// <summary>
    /// Labels are found by fixed child paths. A missing child makes transform.Find return null, and
    /// the GetComponent call on it then throws.
    /// </summary>
    public void Reset()
    {
        var transTemp = this.transform.Find("LittleTitle/rewards");
        this.panel.title = transTemp.GetComponent<UILabel>();
        transTemp = this.transform.Find("DiscriptionLabel");
        this.panel.description = transTemp.GetComponent<UILabel>();
    }

    [Serializable]
    public class Panel
    {
        public UILabel title;
        public UILabel description;
    }

    public class Parameter : Popup.PopupParameter
    {
        public long activityId;
        public bool isKnight;
    }
}
