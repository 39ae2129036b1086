using UnityEngine;

/// <summary>
///  Messenger helper class
///  Add this to any scene that uses the Messenger class with
///  either the Message Attribute or Editor support--otherwise leaks between scenes ocurr.
/// </summary>
[AddComponentMenu("Messenger/Messenger Helper")]
public sealed class MessengerHelper : MonoBehaviour {
    void Awake()
    {
        // Keeping this object across scene loads means Messenger cleanup runs on each level load
        // and when it is disabled or destroyed, including on quit.
        DontDestroyOnLoad(gameObject);
    }
    public void OnDisable()
    {
        Messenger.Cleanup();
    }
    void OnLevelWasLoaded(int level)
    {
        Messenger.Cleanup();
    }
}
