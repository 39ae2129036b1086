/*
 * Collapsible section. The expand button toggles isExpanded, which plays the scale and rotation
 * tweens forward when opening and backward when closing. ResetExpandArea sets a new height and
 * collapses the area.
 */
using UnityEngine;

public class ContactExpendTool : MonoBehaviour
{
    private bool _isExpanded = false;

    [System.Serializable]
    protected class Panel
    {
        public Transform staticArea;
        public UIWidget expandArea;
        public TweenScale expandAreaScale;
        public UIButton expandButton;
        public TweenRotation expandButtonRotate;
    }
    [SerializeField]
    Panel panel;

    public bool isExpanded
    {
        get
        {
            return _isExpanded;
        }
        set
        {
            // Tweens play only on a real change, so setting the same value twice does not restart
            // them.
            if (_isExpanded != value)
            {
                _isExpanded = value;
                if (panel.expandAreaScale != null)
                {
                    panel.expandAreaScale.Play(_isExpanded);
                }
                if (panel.expandButtonRotate != null)
                {
                    panel.expandButtonRotate.Play(_isExpanded);
                }

            }
        }
    }

    private bool _isExpandEnable = true;
    public bool isExpandEnable
    {
        get
        {
            return _isExpandEnable;
        }
        set
        {
            _isExpandEnable = value;
            // This sets only the button component's enabled flag and leaves isExpanded untouched.
            panel.expandButton.enabled = value;
        }
    }


    public void OnExpandButtonClick()
    {
        isExpanded = !isExpanded;
    }

    public void ResetExpandArea(int height)
    {
        panel.expandArea.height = height;
        // Zero scale hides the area at once. Because the flag is set afterwards, resetting an open
        // section also plays the tweens backward.
        panel.expandArea.transform.localScale = Vector3.zero;
        isExpanded = false;
    }
}
