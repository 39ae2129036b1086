/*
 * Popup for creating an alliance. Each edit of the name field cancels any pending check, counts
 * the name's UTF-8 bytes and rejects names under 3 bytes locally. Longer names get a debounced
 * server check. The check result sets m_NameOkay, and Update copies that flag to both create
 * buttons every frame. Which create button is shown depends on the city level. Create sends the
 * name, motto and alliance language. On reply, the popup and the current dialog are closed, and a
 * success toast is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using DB;
using I2.Loc;
using UI;

public class AllianceCreatePopup : Popup
{
    public UILabel m_NameCount;
    public UILabel m_NameTip;
    public UIInput m_NameInput;
    public UISprite m_NameStatus;
    public SpriteAnimation m_NameBusyIcon;
    public UIInput m_MessageInput;

    public UIButton m_CreateButton;
    public UIButton m_CreateGoldButton;

    public UILabel m_GoldTip;

    /// <summary>
    /// The only value that enables the create buttons. It is set true only by a successful server
    /// check.
    /// </summary>
    bool m_NameOkay = false;
    /// <summary>
    /// The debounce coroutine that is still pending. It is kept so the next edit can stop it before
    /// its request goes out.
    /// </summary>
    IEnumerator m_NameCoroutine;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        ResetNameTip();
        m_NameStatus.spriteName = string.Empty;
        m_NameBusyIcon.gameObject.SetActive(false);
        m_NameOkay = false;
        // Update overwrites these two settings from m_NameOkay on every frame.
        m_CreateButton.isEnabled = false;
        m_CreateGoldButton.isEnabled = false;

        m_NameInput.defaultText = ScriptLocalization.Get("Enter an alliance name");
        m_MessageInput.defaultText = ScriptLocalization.Get("alliance_no_motto_description");

        UpdateCreateButton();
    }

    public void OnClosePopupClick()
    {
        UIManager.inst.ClosePopup(ID);
    }

    public void OnCreateClick()
    {
        AllianceManager.Instance.CreateAlliance(m_NameInput.value,
                                                string.Empty,
                                                string.IsNullOrEmpty(m_MessageInput.value) ? string.Empty : m_MessageInput.value,
                                                Language.Instance.GetAllianceLanguage(),
                                                0,
                                                false,
                                                "0",
                                                CreateAllianceCallback);
    }

    void CreateAllianceCallback(bool ret, object data)
    {
        // The popup and the dialog behind it close whether creation succeeded or failed.
        OnClosePopupClick();
        UIManager.inst.CloseDlg();

        if (ret)
        {
            // On success the player's allianceId points at the new alliance, and its name fills
            // the toast.
            AllianceData alliance = DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);

            Dictionary<string, string> param = new Dictionary<string, string>();
            param["Alliance_Name"] = alliance.allianceName;

            ToastData td = ConfigManager.inst.DB_Toast.GetData("toast_alliance_create");
            ToastArgs ta = new ToastArgs(td, param);

            ToastManager.Instance.AddToast("BASIC_TOAST", ta);
        }
    }

    public void OnNameInputChanged()
    {
        m_NameBusyIcon.gameObject.SetActive(false);
        m_NameStatus.spriteName = string.Empty;
        m_NameOkay = false;
        if (m_NameCoroutine != null)
        {
            StopCoroutine(m_NameCoroutine);
            m_NameCoroutine = null;
        }

        // The length check uses UTF-8 bytes of the trimmed name, not characters. For example, "ab"
        // is 2 bytes and fails, while one common CJK character is 3 bytes and passes.
        string newName = m_NameInput.value.Trim();
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(newName);
        m_NameCount.text = string.Format("{0}/20", bytes.Length);

        if (bytes.Length < 3)
        {
            m_NameStatus.spriteName = "red_cross";
            SetNameError("Your name must be at least 3 characters long.");
        }
        else
        {
            // The returned enumerator is stored before it starts, so the next edit can stop it.
            StartCoroutine(m_NameCoroutine = WaitAndCheckName(newName));
        }
    }

    IEnumerator WaitAndCheckName(string newName)
    {
        m_NameBusyIcon.gameObject.SetActive(true);
        m_NameBusyIcon.RebuildSpriteList();

        // Debounce: an edit within this half second stops the coroutine before the request is
        // sent.
        yield return new WaitForSeconds(0.5f);

        Hashtable htRequest = new Hashtable();
        htRequest.Add("name", newName);
        MessageHub.inst.GetPortByAction("Alliance:checkAllianceNameAvailable").SendLoader(htRequest, CheckNameCallback);

        // Once the request is sent the coroutine is finished, so it is no longer kept for
        // stopping.
        m_NameCoroutine = null;
    }

    void CheckNameCallback(bool ret, object data)
    {
        // Unity's object check is false once the popup's GameObject has been destroyed, so a late
        // reply touches no destroyed widgets.
        if (gameObject)
        {
            m_NameBusyIcon.gameObject.SetActive(false);
            if (ret)
            {
                m_NameOkay = true;

                m_NameStatus.spriteName = "green_tick";
                ResetNameTip();
            }
            else
            {
                m_NameOkay = false;
                m_NameStatus.spriteName = "red_cross";
                Hashtable called = data as Hashtable;
                // The error tip only changes when the failure reply is a Hashtable, which is where
                // errmsg is read from.
                if (called != null)
                {
                    SetNameError(called["errmsg"] as string);
                }
            }
        }
    }

    void ResetNameTip()
    {
        m_NameTip.text = ScriptLocalization.Get("alliance_name_conditions");
        // A neutral grey for the normal tip. SetNameError switches the tip to red.
        m_NameTip.color = new Color(0.69411767f, 0.69411767f, 0.69411767f, 1f);
    }

    void SetNameError(string errmsg)
    {
        m_NameTip.text = errmsg;
        m_NameTip.color = Color.red;
    }

    void Update()
    {
        m_CreateButton.isEnabled = m_NameOkay;
        m_CreateGoldButton.isEnabled = m_NameOkay;
    }

    void UpdateCreateButton()
    {
        CityData cityData = PlayerData.inst.playerCityData;
        // At city level 6 or above the normal create button is shown. Below that, the gold button
        // and its tip are shown instead.
        bool canCreate = cityData.level >= 6;

        m_CreateButton.gameObject.SetActive(canCreate);
        m_CreateGoldButton.gameObject.SetActive(!canCreate);
        m_GoldTip.gameObject.SetActive(!canCreate);
    }
}
