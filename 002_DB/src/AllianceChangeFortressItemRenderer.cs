/*
 * Drives one row of the fortress rename list. The row shows the fortress's current name, or a
 * default name when it has no fortress, and validates a new name as the user types. The header
 * reads FortressId, isOkay and Name from each row.
 */
using UnityEngine;
using System.Text;
using System.Text.RegularExpressions;
using DB;

public class AllianceChangeFortressItemRenderer : MonoBehaviour
{
    public UILabel m_NameLabel;
    public UIInput m_NameInput;
    public UISprite m_NameStatus;
    public UISprite m_NameGrey;

    private AllianceFortressData m_FortressData;
    private bool m_IsOkay;

    public void SetData(AllianceFortressData fortressData)
    {
        m_FortressData = fortressData;
        UpdateUI();
    }

    public void OnNameInputChanged()
    {
        m_NameStatus.spriteName = string.Empty;
        m_IsOkay = false;
        // Length is measured in UTF-8 bytes after trimming, so a CJK character counts as 3 bytes.
        // For example, "abc" is 3 bytes and allowed, three CJK characters are 9 bytes and allowed,
        // and four are 12 bytes and rejected. An empty input is valid and shows no status sprite.
        string name = m_NameInput.value.Trim();
        byte[] chars = Encoding.UTF8.GetBytes(name);
        if (chars.Length == 0)
        {
            m_IsOkay = true;
        }
        else if (chars.Length < 3 || chars.Length > 10)
        {
            m_NameStatus.spriteName = "red_cross";
        }
        else
        {
            // Only characters in the CJK unified ideograph range, ASCII letters, digits and spaces
            // are accepted.
            m_IsOkay = Regex.IsMatch(name, "^[\u4E00-\u9FFFA-Za-z0-9 ]+$");
            if (m_IsOkay)
                m_NameStatus.spriteName = "green_tick";
            else
                m_NameStatus.spriteName = "red_cross";
        }
    }

    public bool isOkay
    {
        get
        {
            return m_IsOkay;
        }
    }

    public string Name
    {
        get
        {
            // This tests the raw input value, not the trimmed one. An empty input yields the
            // localized default name.
            return string.IsNullOrEmpty(m_NameInput.value) ? Utils.XLAT("alliance_fortress_name") : m_NameInput.value;
        }
    }

    public long FortressId
    {
        get 
        { 
            if (m_FortressData != null)
            {
                return m_FortressData.fortressId; 
            }
            else
            {
                // 0 marks a placeholder row; the header skips such rows when sending and
                // validating.
                return 0;
            }
        }
    }

    private void UpdateUI()
    {
        if (m_FortressData != null)
        {
            // Falls back to the localized default name when the stored fortress name is empty.
            m_NameLabel.text = !string.IsNullOrEmpty(m_FortressData.Name) ? m_FortressData.Name : Utils.XLAT("alliance_fortress_name");
            m_NameInput.gameObject.SetActive(true);
            m_NameGrey.gameObject.SetActive(false);
            m_NameInput.value = string.Empty;
            m_NameStatus.spriteName = string.Empty;
        }
        else
        {
            m_NameLabel.text = Utils.XLAT("alliance_fortress_name");
            // A placeholder row hides the input and shows the grey cover instead, so it cannot be
            // edited.
            m_NameInput.gameObject.SetActive(false);
            m_NameGrey.gameObject.SetActive(true);
            m_NameInput.value = string.Empty;
            m_NameStatus.spriteName = string.Empty;
        }
    }
}
