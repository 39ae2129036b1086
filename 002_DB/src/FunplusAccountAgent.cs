/*
 * Receives callbacks from the Funplus account SDK, keeps the current session's values in read-only
 * properties and passes results on to the rest of the game as C# events. A successful login fills
 * every session property and reports true to the init callback once. Opening a session without a
 * login reports false instead. Bind and unbind refresh only the linked-account properties and
 * leave the session key and id untouched. Each error passes the SDK's localized message to the
 * matching failure event.
 */
using UnityEngine;
using Funplus;
using System;

public class FunplusAccountAgent : FunplusAccount.IDelegate
{
    #region private fields
    private string fpid;
    private bool isSwitchAccount = false;
    private FunplusAccountType type = FunplusAccountType.FPAccountTypeUnknown;

    public Action<bool> OnInitCompleteCallBack;
    #endregion
    #region events
    public event Action OnSwitchAccountSuccess;
    public event Action<bool> OnBindAccountCallBack;
    public event Action<string> OnLoginAccountFail;
    public event Action<string> OnBindAccountFail;
    public event Action<string> OnUnbindAccountFail;
    public event Action OnUnbindAccountSuccessDelegate;
    #endregion

    #region FunplusAccount.IDelegate
    /// <summary>
    /// Only a session that is not logged in is reported here, with false. A logged-in session
    /// leaves the init callback assigned so that OnLoginSuccess can report true later.
    /// </summary>
    public void OnOpenSession(bool isLoggedIn)
    {
        this.IsLoggedIn = isLoggedIn;
        if (!this.IsLoggedIn && OnInitCompleteCallBack != null)
        {
            OnInitCompleteCallBack(false);
        }
    }
    #endregion
    #region Login&&Bind

    public Boolean IsLoggedIn
    {
        get;
        private set;
    }

    public String SessionKey
    {
        get;
        private set;
    }
    public String Email
    {
        get;
        private set;
    }
    public String SNS
    {
        get;
        private set;
    }
    public String SNSName
    {
        get;
        private set;
    }

    /// <summary>
    /// A change from one non-empty id to a different one counts as an account switch. For example,
    /// if fpid is "A" and a login brings "B", the flag is set, fpid becomes "B", the flag is reset
    /// and OnSwitchAccountSuccess fires. A first login from null or empty, or the same id again,
    /// raises nothing.
    /// </summary>
    public String FunplusID
    {
        get
        {
            return fpid;
        }
        private set
        {
            if (!string.IsNullOrEmpty(fpid) && fpid != value)
            {
                isSwitchAccount = true;
            }
            // The field is assigned before the event fires, so switch handlers already read the
            // new id.
            fpid = value;
            if (isSwitchAccount)
            {
                isSwitchAccount = false;
                if (OnSwitchAccountSuccess != null)
                {
                    OnSwitchAccountSuccess();
                }
            }
        }
    }


    public void OnLoginSuccess(FunplusSession session)
    {
        this.IsLoggedIn = true;
        SessionKey = session.GetSessionKey();
        // FunplusID is set after SessionKey but before the other fields. A switch handler
        // therefore sees the new key and id but still the previous account's type, email and SNS
        // values.
        FunplusID = session.GetFpid();
        AccountType = session.GetAccountType();
        Email = session.GetEmail();
        SNS = session.GetSnsId();
        SNSName = session.GetSnsName();
        if (OnInitCompleteCallBack != null)
        {
            OnInitCompleteCallBack(true);
            // Clearing the callback after it runs means it fires at most once per assignment, so
            // later logins do not report to it.
            OnInitCompleteCallBack = null;
        }
    }

    public void OnLoginError(FunplusError error)
    {
        this.IsLoggedIn = false;
        if (OnLoginAccountFail != null)
        {
            OnLoginAccountFail(error.GetErrorLocalizedMsg());
        }
    }

    public void OnLogout()
    {
        this.IsLoggedIn = false;
    }

    /// <summary>
    /// Binding updates only the linked-account fields. IsLoggedIn, SessionKey and FunplusID keep
    /// their current values.
    /// </summary>
    public void OnBindAccountSuccess(FunplusSession session)
    {
        AccountType = session.GetAccountType();
        Email = session.GetEmail();
        SNS = session.GetSnsId();
        SNSName = session.GetSnsName();
        if (OnBindAccountCallBack != null)
        {
            OnBindAccountCallBack(true);
        }
    }

    public void OnBindAccountError(FunplusError error)
    {
        if (OnBindAccountFail != null)
        {
            OnBindAccountFail(error.GetErrorLocalizedMsg());
        }
    }
    #endregion

    #region account type
    public FunplusAccountType AccountType
    {
        get
        {
            return type;
        }
        set
        {
            if (type != value)
            {
                type = value;
            }
        }
    }
    #endregion

    #region OnAccountCenter

    public void OnCloseUserCenter()
    {

    }

    public void OnResetPasswordSuccess(string fpid)
    {

    }

    public void OnResetPasswordError(FunplusError error)
    {

    }

    public void OnSwitchAccountError(FunplusSession session)
    {

    }

    public void OnUnbindAccountSuccess(FunplusSession session)
    {
        AccountType = session.AccountType;
        Email = session.GetEmail();
        SNS = session.GetSnsId();
        SNSName = session.GetSnsName();
        if (OnUnbindAccountSuccessDelegate != null)
        {
            OnUnbindAccountSuccessDelegate();
        }
    }

    public void OnUnbindAccountError(FunplusError error)
    {
        if (OnUnbindAccountFail != null)
        {
            OnUnbindAccountFail(error.GetErrorLocalizedMsg());
        }
    }
    #endregion
}
