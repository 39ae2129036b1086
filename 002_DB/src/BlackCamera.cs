using UnityEngine;

// A Dummy script, a black canvas receive inputevent and a tmpview to detect the mouse pad
public class BlackCamera : MonoBehaviour
{
    /// <summary>
    /// The instance.
    /// </summary>
    public static GameObject Instance = null;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        // Kept across scene loads; Instance exposes the object rather than the component.
        DontDestroyOnLoad(gameObject);
        Instance = gameObject;
    }

    void OnDestory()
    {
        Instance = null;
    }
}
