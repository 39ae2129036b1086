using UnityEngine;

/// <summary>
/// One item slot of the newer hero screen: the equipment list, the item info panel and the help
/// popup each hold one.
/// </summary>
public class ItemSlot_New : MonoBehaviour
{
}
