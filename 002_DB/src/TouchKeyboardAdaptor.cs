using UnityEngine;

/// <summary>
/// Moves this widget's bottom anchor up while the on-screen keyboard is visible and puts it back
/// when the keyboard hides.
/// </summary>
public class TouchKeyboardAdaptor : UIWidget
{
    bool _keyboardState;

    protected override void Awake()
    {
        base.Awake();
        _keyboardState = false;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        // The keyboard is polled every update, and work is done only when its visibility flips.
        bool state = TouchScreenKeyboard.visible;
        if (_keyboardState != state)
        {
            _keyboardState = state;
            if (state)
            {
                ResizeWithKeyboard();
            }
            else
            {
                Revert();
            }
        }
    }

    void ResizeWithKeyboard()
    {
        Rect keyboardArea = TouchScreenKeyboard.area;
        // Converts the keyboard's pixel height into widget units. For example, a 400 px keyboard
        // on an 800 px screen with height 600 gives 300.
        bottomAnchor.Set(0, (keyboardArea.height / Screen.height) * height);
    }

    void Revert()
    {
        bottomAnchor.Set(0, 0);
    }
}
