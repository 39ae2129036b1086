using UnityEngine;

/// <summary>
/// One worn-equipment slot (helm, chest, glove, leg, weapon) of the hero main panel.
/// </summary>
public class EquipmentSlot : MonoBehaviour
{
}
