
/// <summary>
/// Wraps one benefit/value pair as the data fed to an EquipmentBenefitComponent.
/// </summary>
public class EquipmentBenefitComponentData : IComponentData
{
	public Benefits.BenefitValuePair element;		
	public EquipmentBenefitComponentData(Benefits.BenefitValuePair element)
	{
		this.element = element;
	}
}
