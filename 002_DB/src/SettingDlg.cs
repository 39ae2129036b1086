/*
 * Drives a settings dialog whose menu and panels (general settings, contact, language) are
 * switched by SelectedIndex through ChangeView. OnShow loads the menu icons and copies the stored
 * settings onto their toggles. It then opens the menu view and rebuilds one toggle per game
 * language and per translation language, checking the ones that match the saved choices. OnClose
 * releases the icons and destroys those toggles. Toggle handlers write back to SettingManager,
 * PlayerPrefs or the server, and changes to the game language or environment go through a
 * confirmation box and a restart.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Generic;
using Funplus;
using I2.Loc;
using UI;
using UnityEngine;

public class SettingDlg : Dialog
{
    public UIToggle musicOff;
    public UIToggle sfxOff;
    public UIToggle environmentOff;
    public UIToggle equipmentOn;
	public GameObject tabSettingContent;
	public GameObject tabAccountContent;
	public GameObject tabSettingMenuContent;
    public GameObject tabContactUsContent;
    public GameObject tabLanguageContent;
	public UIButton backBt;

    public UITexture settingIcon;
    public UITexture accountIcon;
    public UITexture helpIcon;
    public UITexture moreGameIcon;
    public UITexture newsIcon;
    public UITexture notificationIcon;
    public UITexture languageIcon;

    public UIScrollView scrollView;

    public GameObject languageTemplate;
    public UIGrid languageGrid;

    public GameObject translatorTemplate;
    public UIGrid translatorGrid;

    public UITable languageTable;
    public UIScrollView languageScrollView;

    /// <summary>
    /// Holds one generated toggle per entry of Language.Instance.Localization, in the same order,
    /// so list indexes are what _languageIndex and the lookups use. translatorToggles follows
    /// Language.Instance.Translator the same way.
    /// </summary>
    private List<UIToggle> languageToggles = new List<UIToggle>();
    private List<UIToggle> translatorToggles = new List<UIToggle>();

    /// <summary>
    /// The -1 start means no view is chosen, so the first SelectedIndex assignment differs and runs
    /// ChangeView. _languageIndex and _translatorIndex hold the committed choices that the toggle
    /// handlers compare against.
    /// </summary>
    private int _selectedIndex = -1;
    private int _languageIndex = -1;
    private int _translatorIndex = -1;
    public int SelectedIndex
    {
        get {return _selectedIndex;}
        set {
            // Only a new value below 5 is accepted, covering views 0 to 4; assigning the current
            // value does not rerun ChangeView.
            if (_selectedIndex != value && value < 5)
            {
                _selectedIndex = value;
                ChangeView();
            }
        }
    }

    void LoadIcon()
    {
        string path = "Texture/SettingsIcons/";
        
        BuilderFactory.Instance.HandyBuild(settingIcon, path + "icon_settings", null);
        BuilderFactory.Instance.HandyBuild(helpIcon, path + "icon_game_help", null);
        BuilderFactory.Instance.HandyBuild(moreGameIcon, path + "icon_more_games", null);
        BuilderFactory.Instance.HandyBuild(newsIcon, path + "icon_news", null);
        BuilderFactory.Instance.HandyBuild(accountIcon, path + "icon_account", null);
        BuilderFactory.Instance.HandyBuild(notificationIcon, path + "icon_notification", null);
        BuilderFactory.Instance.HandyBuild(languageIcon,path+"icon_language",null);
    }
	
    void RealseIcon()
    {
        BuilderFactory.Instance.Release(settingIcon);
        BuilderFactory.Instance.Release(helpIcon);
        BuilderFactory.Instance.Release(moreGameIcon);
        BuilderFactory.Instance.Release(newsIcon);
        BuilderFactory.Instance.Release(accountIcon);
        BuilderFactory.Instance.Release(notificationIcon);
    }

	/// <summary>
	/// Hides every panel and the dialog's own back button and shows the UI manager's back button,
	/// then each case turns on its own content. Views 0, 3 and 4 swap to the dialog's back button.
	/// View 1 only opens the account user centre and leaves every panel hidden.
	/// </summary>
	void ChangeView()
    {
        NGUITools.SetActive(tabSettingContent, false);
		NGUITools.SetActive(tabAccountContent, false);
		NGUITools.SetActive(tabSettingMenuContent, false);
        NGUITools.SetActive(tabContactUsContent, false);
        NGUITools.SetActive(backBt.gameObject, false);
        NGUITools.SetActive(tabLanguageContent, false);
        NGUITools.SetActive(uiManagerPanel.BT_Back.gameObject, true);

        switch (_selectedIndex)
        {
            case 0:
				NGUITools.SetActive(tabSettingContent, true);
                NGUITools.SetActive(backBt.gameObject, true);
                NGUITools.SetActive(uiManagerPanel.BT_Back.gameObject, false);

                // The scroll reset is scheduled a moment later instead of run here, after the
                // panel turned on above has become active.
                Utils.ExecuteInSecs(0.001f, () =>
                {
                    scrollView.ResetPosition();
                });

                break;
            case 1:
                FunplusAccount.Instance.ShowUserCenter();
                break;
            case 2:
				NGUITools.SetActive(tabSettingMenuContent, true);
                break;
            case 3:
                NGUITools.SetActive(tabContactUsContent, true);
                NGUITools.SetActive(backBt.gameObject, true);
                NGUITools.SetActive(uiManagerPanel.BT_Back.gameObject, false);
                break;
            case 4:
                NGUITools.SetActive(tabLanguageContent, true);
                NGUITools.SetActive(backBt.gameObject, true);
                NGUITools.SetActive(uiManagerPanel.BT_Back.gameObject, false);

                languageGrid.Reposition();
                translatorGrid.Reposition();

                Utils.ExecuteInSecs(0.001f, () =>
                {
                    languageScrollView.ResetPosition();
                });
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Order matters here. The toggle lists are rebuilt before any index is looked up. Each saved
    /// index is stored in its field before its toggle is set, so if the toggle's change handler
    /// runs it sees no change and raises no prompt or save.
    /// </summary>
    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        UpdateUI();
        LoadIcon();
        SelectedIndex = 2;
        UpdateLanguages();
        _languageIndex = GetLanguageIndexByLocale(PlayerData.inst.userData.language);
        // A stored language missing from the list falls back to English: an unknown locale gives
        // -1 and then the index of "en" is used.
        _languageIndex = _languageIndex < 0 ? GetLanguageIndexByLocale("en") : _languageIndex;
        languageToggles[_languageIndex].Set(true);

        UpdateTranslators();
        // The translation language is read back from the PlayerPrefs key that OnTranslatorChanged
        // writes.
        _translatorIndex = GetTranslatorIndexByLocale(PlayerPrefs.GetString("Translator Locale", ""));
        _translatorIndex = _translatorIndex < 0 ? GetTranslatorIndexByLocale("en") : _translatorIndex;
        translatorToggles[_translatorIndex].Set(true);

        languageTable.Reposition();
        languageScrollView.ResetPosition();
    }

    /// <summary>
    /// Generated toggles are destroyed here, and OnShow builds them again.
    /// </summary>
    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        RealseIcon();

        ClearLanguages();
        ClearTranslators();
    }

    #region Language
    /// <summary>
    /// Rebuilds the language list. Old toggles are removed, then one copy of the template is made
    /// per locale, activated, parented under the grid and given its renderer's locale.
    /// </summary>
    private void UpdateLanguages()
    {
        ClearLanguages();

        List<string> locales = Language.Instance.Localization;
        for (int i = 0; i < locales.Count; i++)
        {
            GameObject obj = (GameObject)Object.Instantiate(languageTemplate);
            obj.SetActive(true);
            obj.transform.parent = languageGrid.transform;
            // Assigning transform.parent keeps the world scale, so the local scale is reset to one
            // to match the grid.
            obj.transform.localScale = Vector3.one;
            AllianceLanguageRenderer renderer = obj.GetComponent<AllianceLanguageRenderer>();
            renderer.Set(locales[i]);
            UIToggle toggle = obj.GetComponent<UIToggle>();
            languageToggles.Add(toggle);
        }

        languageGrid.Reposition();
    }

    private void ClearLanguages()
    {
        foreach (UIToggle toggle in languageToggles)
        {
            // Deactivated and unparented before Destroy, which only takes effect at the end of the
            // frame, so the grid stops counting the row at once.
            toggle.gameObject.SetActive(false);
            toggle.transform.parent = null;
            Object.Destroy(toggle.gameObject);
        }
        languageToggles.Clear();
    }

    private void UpdateTranslators()
    {
        ClearTranslators();

        List<string> translators = Language.Instance.Translator;
        for (int i = 0; i < translators.Count; i++)
        {
            GameObject obj = (GameObject)Object.Instantiate(translatorTemplate);
            obj.SetActive(true);
            obj.transform.parent = translatorGrid.transform;
            obj.transform.localScale = Vector3.one;
            AllianceLanguageRenderer renderer = obj.GetComponent<AllianceLanguageRenderer>();
            renderer.Set(translators[i]);
            UIToggle toggle = obj.GetComponent<UIToggle>();
            translatorToggles.Add(toggle);
        }

        translatorGrid.Reposition();
    }

    private void ClearTranslators()
    {
        foreach (UIToggle toggle in translatorToggles)
        {
            toggle.gameObject.SetActive(false);
            toggle.transform.parent = null;
            Object.Destroy(toggle.gameObject);
        }
        translatorToggles.Clear();
    }

    /// <summary>
    /// Does a linear search by exact locale string and returns -1 when no generated toggle has it;
    /// OnShow treats -1 as a cue to look up "en".
    /// </summary>
    private int GetLanguageIndexByLocale(string locale)
    {
        for (int i = 0; i < languageToggles.Count; i++)
        {
            AllianceLanguageRenderer renderer = languageToggles[i].GetComponent<AllianceLanguageRenderer>();
            if (renderer.m_Locale == locale)
            {
                return i;
            }
        }
        return -1;
    }

    private int GetTranslatorIndexByLocale(string locale)
    {
        for (int i = 0; i < translatorToggles.Count; i++)
        {
            AllianceLanguageRenderer renderer = translatorToggles[i].GetComponent<AllianceLanguageRenderer>();
            if (renderer.m_Locale == locale)
            {
                return i;
            }
        }
        return -1;
    }

    private int GetSelectedLanguageIndex()
    {
        for (int i = 0; i < languageToggles.Count; i++)
        {
            if (languageToggles[i].value)
            {
                return i;
            }
        }
        return -1;
    }

    private int GetSelectedTranslatorIndex()
    {
        for (int i = 0; i < translatorToggles.Count; i++)
        {
            if (translatorToggles[i].value)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Runs on each language toggle change. A newly checked language that differs from the
    /// committed one raises a restart prompt. Yes sends Player:setLanguage with the locale; only if
    /// the server accepts does it commit the index, set the I2 language code and mark the game for
    /// restart. No re-checks the committed toggle.
    /// </summary>
    public void OnToggleChanged()
    {
        int languageIndex = GetSelectedLanguageIndex();
        if (_languageIndex != languageIndex && languageIndex != -1)
        {
            MessageBoxWith2Buttons.Parameter parameter = new MessageBoxWith2Buttons.Parameter();
            parameter.title = ScriptLocalization.Get("alliance_confirm_title", false);
            parameter.content = ScriptLocalization.Get("settings_changed_restart_game_prompt", false);
            parameter.yes = ScriptLocalization.Get("id_uppercase_yes", false);
            parameter.no = ScriptLocalization.Get("id_uppercase_no", false);
            // languageIndex is captured here, so the callback uses the choice made when the prompt
            // opened even if toggles change before it is answered.
            parameter.yesCallback = () =>
            {
                AllianceLanguageRenderer renderer = languageToggles[languageIndex].GetComponent<AllianceLanguageRenderer>();
                Hashtable data = new Hashtable();
                data["lang"] = renderer.m_Locale;
                MessageHub.inst.GetPortByAction("Player:setLanguage").SendRequest(data, (ret, result) =>
                {
                    if (ret)
                    {
                        _languageIndex = languageIndex;
                        LocalizationManager.CurrentLanguageCode = renderer.m_Locale;
                        GameEngine.Instance.MarkRestartGame();
                    }
                });
            };
            parameter.noCallback = () =>
            {
                // If re-checking the committed toggle fires this handler again, the index then
                // matches _languageIndex, so no second prompt opens.
                languageToggles[_languageIndex].Set(true);
            };
            UIManager.inst.OpenPopup("MessageBoxWith2Buttons", parameter);
        }
    }

    /// <summary>
    /// Translation language changes need no confirmation: the new index is committed and its locale
    /// is saved to PlayerPrefs right away.
    /// </summary>
    public void OnTranslatorChanged()
    {
        int translatorIndex = GetSelectedTranslatorIndex();
        if (_translatorIndex != translatorIndex && translatorIndex != -1)
        {
            _translatorIndex = translatorIndex;
            AllianceLanguageRenderer renderer = translatorToggles[translatorIndex].GetComponent<AllianceLanguageRenderer>();
            PlayerPrefs.SetString("Translator Locale", renderer.m_Locale);
        }
    }
    #endregion

    /// <summary>
    /// Menu buttons map to views: 2 is the menu, 0 settings, 3 contact and 4 language. The
    /// notification and account buttons open a separate popup or dialog instead.
    /// </summary>
    public void OnViewSettingMenu()
    {
        SelectedIndex = 2;
    }
    
    public void OnViewSettingHandler()
    {
        SelectedIndex = 0;
    }

    public void OnViewNotificationHandler()
    {
        UIManager.inst.OpenPopup("NotificationSettingPopup", null);
    }

    public void OnViewAccountHandler()
    {

        UIManager.inst.OpenDlg("Account/AccountDialog",null,
				    true, true, true);
    }

    public void OnViewContractUSHandler()
    {
        SelectedIndex = 3;
    }

    public void OnViewLanguageHandler()
    {
        SelectedIndex = 4;
    }
    
    /// <summary>
    /// The sound and environment toggles are checked when the feature is on, so they show the
    /// inverse of SettingManager's Off flags. The equipment toggle mirrors user setting 1.
    /// </summary>
    void UpdateUI()
    {
        musicOff.Set(!SettingManager.Instance.IsMusicOff);
        sfxOff.Set(!SettingManager.Instance.IsSFXOff);
        environmentOff.Set(!SettingManager.Instance.IsEnvironmentOff);
        equipmentOn.Set(PlayerData.inst.userData.IsSettingOn(1));
    }

    public void OnViewMoreGame()
    {
        Utils.PopUpCommingSoon();
    }
    
    public void OnViewHelp()
    {
        AccountManager.Instance.ShowFASQs();
    }
    
    public void OnViewNews()
    {
        Utils.PopUpCommingSoon();
    }

    public void OnMusicOffHandler()
    {
        // A checked toggle means music plays, so the Off flag gets the negated value;
        // OnSFXOffHandler does the same for effects.
        SettingManager.Instance.IsMusicOff = !musicOff.value;
    }

    public void OnSFXOffHandler()
    {
        SettingManager.Instance.IsSFXOff = !sfxOff.value;
    }

    /// <summary>
    /// Acts only when the toggle disagrees with the stored flag. Yes stores the new flag and
    /// restarts the game. No flips the toggle back, and if that re-runs this handler the two agree,
    /// so no second prompt opens.
    /// </summary>
    public void OnEnvironmentDetails()
    {
        if (SettingManager.Instance.IsEnvironmentOff != !environmentOff.value)
        {
            MessageBoxWith2Buttons.Parameter parameter = new MessageBoxWith2Buttons.Parameter();
            parameter.title = ScriptLocalization.Get("alliance_confirm_title", false);
            parameter.content = ScriptLocalization.Get("settings_changed_restart_game_prompt", false);
            parameter.yes = ScriptLocalization.Get("id_uppercase_yes", false);
            parameter.no = ScriptLocalization.Get("id_uppercase_no", false);
            parameter.yesCallback = () =>
            {
                SettingManager.Instance.IsEnvironmentOff = !environmentOff.value;
                GameEngine.Instance.RestartGame();
            };
            parameter.noCallback = () =>
            {
                environmentOff.value = !environmentOff.value;
            };
            UIManager.inst.OpenPopup("MessageBoxWith2Buttons", parameter);
        }
    }

    /// <summary>
    /// Sends only when the toggle differs from user setting 1; turning it on while it is off sends
    /// {"setting": {"1": 1}}. No reply callback is given, and this method does not change the local
    /// user data.
    /// </summary>
    public void OnShowEquipment()
    {
        if (equipmentOn.value != PlayerData.inst.userData.IsSettingOn(1))
        {
            Hashtable innerData = new Hashtable();
            innerData[1.ToString()] = equipmentOn.value ? 1 : 0;
            Hashtable data = new Hashtable();
            data["setting"] = innerData;

            MessageHub.inst.GetPortByAction("Player:setSetting").SendRequest(data, null, false);
        }
    }
}
