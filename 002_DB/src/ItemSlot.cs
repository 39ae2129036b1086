using UnityEngine;

/// <summary>
/// One equipment slot of the hero screen (helm, chest, legs, weapon, gloves, accessories); the
/// screen fills it with the item worn there.
/// </summary>
public class ItemSlot : MonoBehaviour
{
}
