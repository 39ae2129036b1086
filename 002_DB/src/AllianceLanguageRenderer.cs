/*
 * Shows an alliance's language: the locale is mapped to a language-name key, whose localized text
 * fills the label.
 */
using I2.Loc;
using UnityEngine;

public class AllianceLanguageRenderer : MonoBehaviour
{
    public UILabel m_Text;
    public string m_Locale;

    public void Set(string locale)
    {
        m_Locale = locale;
        m_Text.text = ScriptLocalization.Get(Language.Instance.GetLanguageName(m_Locale), false);
    }
}
