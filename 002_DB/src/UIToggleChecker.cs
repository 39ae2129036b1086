/*
 * Shows the check sprite when the toggle is on and the uncheck sprite when off, syncing once at
 * Start and on every toggle change.
 */
using UnityEngine;

public class UIToggleChecker : MonoBehaviour
{

    public UIToggle m_Toggle;
    public UISprite m_CheckSprite;
    public UISprite m_UncheckSprite;
    // Use this for initialization
    void Start()
    {
        EventDelegate.Add(m_Toggle.onChange, OnToggleChanged);
        OnToggleChanged();
    }
    private void OnToggleChanged()
    {
        m_CheckSprite.gameObject.SetActive(m_Toggle.value);
        m_UncheckSprite.gameObject.SetActive(!m_Toggle.value);
    }
}
