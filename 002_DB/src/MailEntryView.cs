/*
 * Shows one entry of a player conversation. UpdateUI stores the entry, fills the text label and
 * the portrait texture, and wires the portrait button to a popup with profile, add-contact and
 * block actions. The translate toggle swaps the label between the original text and an
 * asynchronous translation. Clicking the content opens a clipboard popup holding the original
 * text, and a private loader can fetch the sender's basic info from the server before refreshing
 * the portrait.
 */
using System.Collections;
using System.Collections.Generic;
using DB;
using UI;
using UnityEngine;

public class MailEntryView : MonoBehaviour
{
	public UILabel contentLabel = null;
	public UIButton portraitBtn;
    public UITexture icon;
    public UILabel translateTip;
    private PlayerMessageEntry currentEntry;
    private const string POPUP_PATH = "Mail/MailContactFunctionPopUp";
    private string originContent;
    /// <summary>
    /// True while the label shows the untranslated text; OnTranslateClick flips it.
    /// </summary>
    private bool displayOriginalContent = true;

    public void UpdateUI(PlayerMessageEntry entry)
    {
        currentEntry = entry;
        contentLabel.text = currentEntry.content;
        originContent = currentEntry.content;
        if(portraitBtn != null)
            portraitBtn.onClick.Add(new EventDelegate(OnPortraitClick));
        // Messages sent by the current player use the player's own portrait instead of the one
        // stored on the entry.
        string portrait = currentEntry.fromUID == PlayerData.inst.uid ? 
            PlayerData.inst.userData.portrait.ToString() : currentEntry.fromPortrait;
        BuilderFactory.Instance.HandyBuild(icon, "Texture/Hero/Portrait_Icon/player_portrait_icon_" + portrait, null);
        if (translateTip != null)
            translateTip.text = Utils.XLAT("language_status_original");
    }

    public void OnTranslateClick()
    {
        if (displayOriginalContent)
        {
            // The flag flips before the translation arrives, and the callback sets the label and
            // tip whenever the translation completes.
            displayOriginalContent = false;
            // The text is sent together with the locale stored under the Translator Locale pref
            // (en when unset), "en" and the player's uid.
            NLPTrans.NLPUtils.Instance.TranslateAsyc(currentEntry.content, 
                PlayerPrefs.GetString("Translator Locale", "en"), "en", 
                PlayerData.inst.uid.ToString(), (originalLanguage, translation) =>
            {
                contentLabel.text = translation;
                translateTip.text = Utils.XLAT("language_status_translated");
            });
        }
        else
        {
            displayOriginalContent = true;
            contentLabel.text = currentEntry.content;
            translateTip.text = Utils.XLAT("language_status_original");
        }
    }

    public void OnContentLabelClick()
    {
        UIManager.inst.OpenPopup("ClipboardPopup", 
                new ClipboardPopup.Parameter() {str = currentEntry.content});
    }

    private void OnPortraitClick()
    {
        var popup = PopupManager.Instance.Open<MailContactFunctionPopUp>(POPUP_PATH);
        popup.Initailize(
            new EventDelegate(OnProfileClick),
            new EventDelegate(OnAddContactClick),
            new EventDelegate(OnBlockClick)
        );
    }

    private void OnProfileClick()
    {
        UIManager.inst.OpenDlg("PlayerProfile/PlayerProfileDlgDetail",
                               new PlayerProfileDlgDetail.Parameter() { uid = currentEntry.fromUID }, true, true);
    }

    private void OnAddContactClick()
    {
        List<long> contacts = DBManager.inst.DB_Contacts.friends;
        // The sender is added only when not already in the friends list.
        if (!contacts.Contains(currentEntry.fromUID))
            ContactManager.AddContact(currentEntry.fromUID);
    }

    private void OnBlockClick()
    {
        ContactManager.BlockUser(currentEntry.fromUID);
    }

    private void LoadUserBasicInfo(long uid)
    {
        UserData ud = DBManager.inst.DB_User.Get(uid);
        // When the user is not cached, the server is asked and OnBasicInfoLoaded runs on the
        // reply; when cached, the icon refreshes at once.
        if (ud == null)
        {
            HubPort port = MessageHub.inst.GetPortByAction("Player:loadUserBasicInfo");
            Hashtable loader = new Hashtable();
            loader["target_uid"] = uid;
            port.SendLoader(loader, OnBasicInfoLoaded);
        }
        else
        {
            OnBasicInfoLoaded(true, null);
        }
    }

    private void OnBasicInfoLoaded(bool result, object args)
    {
        // Looks up the current entry's sender rather than the uid that was loaded, and keeps the
        // existing icon when the portrait is negative.
        UserData ud = DBManager.inst.DB_User.Get(currentEntry.fromUID);

        if (ud.portrait >= 0)
        {
            BuilderFactory.Instance.HandyBuild(icon, ud.PortraitIconPath, null);
        }
    }
}
