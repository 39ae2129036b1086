/*
 * A popup with a title and a description that raises one of two events when a button is clicked,
 * then clears both events and hides itself. Show only activates the object, so the caller sets the
 * text and handlers before calling it.
 */
using UnityEngine;

public class PopupConfirmDialog : MonoBehaviour
{

    public UILabel LB_Title;
    public UILabel LB_Description;

    public event System.Action onCloseButtonClick;
    public event System.Action onOkeyButtonClick;

    /// <summary>
    /// Write-only setters that skip a label that is not assigned.
    /// </summary>
    public string TEXT_title { set { if (LB_Title != null) LB_Title.text = value; } }
    public string TEXT_Description { set { if (LB_Description != null) LB_Description.text = value; } }

    public void Show()
    {
        this.gameObject.SetActive(true);
    }

    public void OnCloseButtonClick()
    {
        if (onCloseButtonClick != null)
        {
            onCloseButtonClick();
        }
        // Both events are cleared after either button is pressed, so a dialog that is shown again
        // needs fresh handlers.
        this.Dispose();
        this.gameObject.SetActive(false);
    }

    public void OnOkeyButtonClick()
    {
        if (onOkeyButtonClick != null)
        {
            onOkeyButtonClick();
        }
        this.Dispose();
        this.gameObject.SetActive(false);
    }

    public void Dispose()
    {
        onCloseButtonClick = null;
        onOkeyButtonClick = null;
    }

}
