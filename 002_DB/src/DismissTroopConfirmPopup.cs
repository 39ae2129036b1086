/*
 * Shows a confirmation popup for dismissing troops through the UI popup system. OnShow receives a
 * Parameter, calls the base show, then passes the Parameter's keys and callbacks to Initialize.
 * Initialize fills the localized labels and stores the callbacks. OnOK and OnNo each run their
 * callback and then ask the UI manager to close this popup by its ID.
 */
using UnityEngine;
using I2.Loc;
using UI;

public class DismissTroopConfirmPopup : UI.Popup
{
    public System.Action onOK;
    public System.Action onNO;
    [SerializeField] UILabel m_TitleLabel;
    [SerializeField] UILabel m_ContentLabel;
    [SerializeField] UILabel m_OkayLabel;
    [SerializeField] UIButton m_OkayButton;
    [SerializeField] UILabel m_NoayLabel;
    [SerializeField] UIButton m_NoayButton;
    [SerializeField] UIButton m_CloseButton;

    public override void OnShow(UI.UIControler.UIParameter orgParam)
    {
        // The "as" cast yields null for any other parameter type, and reading its fields below
        // would then throw.
        Parameter param = orgParam as Parameter;

        // The base show runs first, and only then are the labels and callbacks filled in.
        base.OnShow(orgParam);

        Initialize(param.titleKey, param.contentKey,
            param.okKey, param.noKey, param.okCallback, param.noCallBack, param.unit);
    }

    public void Initialize(string titleKey, string contentKey, 
	    string okKey, string noKey, System.Action okCallback, System.Action noCallBack, Unit_StatisticsInfo unit)
    {
        m_TitleLabel.text = ScriptLocalization.Get(titleKey, false);

        m_ContentLabel.text = ScriptLocalization.Get(contentKey, false);
        m_OkayLabel.text = ScriptLocalization.Get(okKey, false);
        m_NoayLabel.text = ScriptLocalization.Get(noKey, false);

        this.onOK = okCallback;
        this.onNO = noCallBack;
    }

    public void OnOK()
    {
        if (this.onOK != null)
        {
            // The callback runs before the close request, so it acts while the popup is still
            // shown.
            this.onOK();
        }

        this.OnClose();
    }

    public void OnNo()
    {
        if (this.onNO != null)
        {
            this.onNO();
        }

        this.OnClose();
    }

    public void OnClose()
    {
        // Closing goes through the UI manager by this popup's ID, not through a local Close call.
        UIManager.inst.ClosePopup(ID, null);
    }

    /// <summary>
    /// Carries the Initialize arguments into OnShow, which is the route for opening this popup
    /// through the UI manager.
    /// </summary>
    public class Parameter : PopupParameter
    {
        public string titleKey;
        public string contentKey;
        public string okKey;
        public string noKey;
        public System.Action okCallback;
        public System.Action noCallBack;
        public Unit_StatisticsInfo unit;
    }
}
