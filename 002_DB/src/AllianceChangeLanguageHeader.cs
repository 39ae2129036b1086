/*
 * Provides the alliance language picker inside a customize header. The first UpdatePanel builds
 * one toggle per communication language, and later calls only lay them out again. UpdateUI checks
 * the toggle matching the alliance's language and records its index. OnToggleChanged sends a setup
 * request only when the checked index differs from that record.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;

public class AllianceChangeLanguageHeader : AllianceCustomizeHeader
{
    public GameObject m_ItemPrefab;
    public UIGrid m_Grid;
    public UITable m_Table;

    /// <summary>
    /// Index of the toggle last applied; OnToggleChanged compares against it to avoid resending an
    /// unchanged language.
    /// </summary>
    private int m_LanguageIndex = 0;
    /// <summary>
    /// Guards toggle creation so repeated UpdatePanel calls don't add duplicate toggles.
    /// </summary>
    private bool m_Init = false;
    private List<UIToggle> m_Languages = new List<UIToggle>();

    protected override void UpdatePanel()
    {
        base.UpdatePanel();
        UpdateLanguages();
    }

    void UpdateLanguages()
    {
        if (!m_Init)
        {
            m_Init = true;
            List<string> languages = Language.Instance.Communication;
            for (int i = 0; i < languages.Count; ++i)
            {
                GameObject go = GameObject.Instantiate(m_ItemPrefab) as GameObject;
                go.SetActive(true);
                go.transform.parent = m_Grid.transform;
                go.transform.localScale = Vector3.one;
                AllianceLanguageRenderer render = go.GetComponent<AllianceLanguageRenderer>();
                render.Set(languages[i]);
                UIToggle toggle = go.GetComponent<UIToggle>();
                m_Languages.Add(toggle);
            }
        }
        m_Grid.Reposition();
        // The callback is set before Reposition so the changed event fires after the table has its
        // new layout.
        m_Table.onReposition = OnReposition;
        m_Table.Reposition();
    }

    private void OnReposition()
    {
        FireChangedEvent();
    }

    protected override void UpdateUI()
    {
        base.UpdateUI();
        SetLanguage(allianceData.language);
        // Recorded after SetLanguage, so this is the index of the toggle matching the alliance's
        // language, or -1 if none matches.
        m_LanguageIndex = GetLanguageIndex();
    }

    public void OnToggleChanged()
    {
        int index = GetLanguageIndex();
        // -1 means no toggle is on and is ignored, as is reselecting the current index.
        if(m_LanguageIndex != index && index != -1)
        {
            m_LanguageIndex = index;
            // The public message and privacy flag are sent back unchanged, so only the language
            // changes.
            AllianceManager.Instance.SetupAllianceInfo(GetLanguage(m_LanguageIndex), allianceData.publicMessage, allianceData.isPirvate, SetupAllianceCallback);
        }
    }

    void SetupAllianceCallback(bool ret, object data)
    {
        if (ret)
        {
            // A failed request shows no toast.
            UIManager.inst.toast.Show(Utils.XLAT("toast_alliance_language_changed"));
        }
    }

    private void SetLanguage(string locale)
    {
        for (int i = 0; i < m_Languages.Count; ++i)
        {
            AllianceLanguageRenderer render = m_Languages[i].GetComponent<AllianceLanguageRenderer>();
            // If no toggle's locale matches, all toggles end up off and GetLanguageIndex returns
            // -1.
            if (render.m_Locale == locale)
                m_Languages[i].value = true;
            else
                m_Languages[i].value = false;
        }
    }

    private string GetLanguage(int index)
    {
        AllianceLanguageRenderer render = m_Languages[index].GetComponent<AllianceLanguageRenderer>();
        return render.m_Locale;
    }

    private int GetLanguageIndex()
    {
        for (int i = 0; i < m_Languages.Count; ++i)
        {
            if (m_Languages[i].value)
            {
                return i;
            }
        }
        return -1;
    }
}
