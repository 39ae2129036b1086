/*
 * Shows a new-item marker driven by ItemBag. It subscribes to OnNewItemChange only while enabled
 * and sets the marker on each change.
 */
using UnityEngine;

public class ItemCounTip : MonoBehaviour
{
    public GameObject newItem;
    public UILabel count;
    // Use this for initialization
    void Start()
    {

    }
    void OnEnable()
    {
        AddEventHandler();
    }
    void AddEventHandler()
    {
        ItemBag.Instance.OnNewItemChange += Refresh;
    }

    void RemoveEventHandler()
    {
        ItemBag.Instance.OnNewItemChange -= Refresh;
    }

    /// <summary>
    /// Runs only on the event, not on enable. The marker is left alone until GameEngine is ready,
    /// while the count label is always blanked.
    /// </summary>
    void Refresh()
    {
        if (GameEngine.IsReady())
        {
            NGUITools.SetActive(newItem, ItemBag.Instance.HadNewItems());
        }
        count.text = string.Empty;
    }

    
    void OnDisable()
    {
        RemoveEventHandler();
    }
}
