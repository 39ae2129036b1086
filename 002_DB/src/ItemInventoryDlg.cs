using UnityEngine;

/// <summary>
/// The item inventory panel of the older hero screen; HeroDlg slides it in and out and shows or
/// hides it.
/// </summary>
public class ItemInventoryDlg : MonoBehaviour
{
}
