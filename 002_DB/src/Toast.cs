/*
 * Shows a single on-screen message with an optional button, separate from ToastManager's queue.
 * Show activates the object and runs AnimateIn, whose handle is kept in CR so that a later Show or
 * Hide can stop it. The coroutine grows and fades in the background, fades in the text, waits,
 * fades the background out, deactivates, and calls the close callback.
 */
using UnityEngine;
using System.Collections;

public class Toast : MonoBehaviour
{
    public UISprite background;
    public UILabel label;
    public UILabel buttonLabel;

    public int _backgroundWidth = 2730;
    private bool _enabled = true;

    private System.Action _onClose = null;
    private System.Action _onButtonPressed = null;

    /// <summary>
    /// Setting false hides the toast at once, and Show ignores calls until it is set true again.
    /// </summary>
    public bool Enabled
    {
        get
        {
            return _enabled;
        }
        set
        {
            _enabled = value;

            if (!_enabled)
            {
                Hide();
            }
        }
    }

    public void Show(string toastText, System.Action onClose = null, float secondsToShow = 4f, bool onlyOne = true)
    {
        Show(toastText, onClose, string.Empty, null, secondsToShow, onlyOne);
    }

    public void Show(string toastText, System.Action onClose, string buttonText, System.Action onButtonPressed, float secondsToShow = 4f, bool onlyOne = true)
    {
        if (!_enabled)
        {
            return;
        }

        // With onlyOne, a call while the background is visible is dropped rather than replacing
        // the message.
        if (onlyOne && background.gameObject.activeSelf)
        {
            return;
        }

        _onClose = onClose;
        _onButtonPressed = onButtonPressed;

        label.text = toastText;
        buttonLabel.text = buttonText;

        label.alpha = 0;
        // The object is activated before the coroutine starts, because Unity cannot start a
        // coroutine on an inactive object.
        gameObject.SetActive(true);

        if (CR != null)
        {
            StopCoroutine(CR);
        }

        CR = null;

        StartCoroutine(CR = AnimateIn(secondsToShow));
    }

    public void Hide()
    {
        background.gameObject.SetActive(false);

        gameObject.SetActive(false);

        if (CR != null)
        {
            StopCoroutine(CR);
        }

        CR = null;

        if (_onClose != null)
        {
            _onClose();
        }
    }

    /// <summary>
    /// The button callback runs before Hide, so the close callback fires after it as well.
    /// </summary>
    public void OnButtonPressed()
    {
        if (_onButtonPressed != null)
        {
            _onButtonPressed();
        }

        Hide();
    }

    IEnumerator CR = null;

    private IEnumerator AnimateIn(float secondsToShow)
    {
        background.gameObject.SetActive(true);

        // t rises by three times the frame time, so each fade takes about a third of a second.
        for (float t = 0; t < 1; t += 3 * Time.deltaTime)
        {
            background.alpha = Mathf.Lerp(0, 1, t);
            background.width = (int)Mathf.Lerp(0, _backgroundWidth, t);
            yield return null;
        }

        background.alpha = 1;

        background.width = _backgroundWidth;

        // Fade in text after background
        for (float t = 0; t < 1; t += 3 * Time.deltaTime)
        {
            label.alpha = Mathf.Lerp(0, 1, t);
            yield return null;
        }

        background.alpha = 1;
        label.alpha = 1;

        // Zero seconds means waiting without end, until Hide is called.
        yield return new WaitForSeconds(secondsToShow == 0 ? float.MaxValue : secondsToShow);

        for (float t = 0; t < 1; t += 3 * Time.deltaTime)
        {
            background.alpha = Mathf.Lerp(1, 0, t);
            yield return null;
        }

        background.gameObject.SetActive(false);

        gameObject.SetActive(false);

        CR = null;

        if (_onClose != null)
        {
            _onClose();
        }
    }
}
