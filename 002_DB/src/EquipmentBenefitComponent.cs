/*
 * Renders one equipment benefit row: the property name, its value formatted for display, and an
 * icon built from the property's image path, which Dispose releases.
 */
using UnityEngine;
using UI;
using Mail;

public class EquipmentBenefitComponent : ComponentRenderBase
{

    public UITexture icon;
    public UILabel descriptionLabel;
    public UILabel valueLabel;

    public override void Init()
    {
        // data must be an EquipmentBenefitComponentData; any other type leaves benefitData null.
        EquipmentBenefitComponentData benefitData = data as EquipmentBenefitComponentData;
        this.descriptionLabel.text = benefitData.element.propertyDefinition.Name;
        this.valueLabel.text = benefitData.element.propertyDefinition.ConvertToDisplayString(benefitData.element.value, true, true);

        BuilderFactory.Instance.Build(this.icon, benefitData.element.propertyDefinition.ImagePath, null, true);
    }

    public override void Dispose()
    {
        BuilderFactory.Instance.Release(this.icon);
    }


}
