using UnityEngine;

/// <summary>
/// Template row of the item info panel's benefit list, comparing one benefit of the selected item.
/// </summary>
public class ItemSkillBenefitCompareSlot : MonoBehaviour
{
}
