/*
 * Formats one VIP effect into bonus-amount and name labels, according to the effect's property
 * format type.
 */
using UnityEngine;

public class VIPStatEntry : MonoBehaviour
{
    public UILabel statBonusAmount;
    public UILabel statBonusName;
    public UILabel rightSideStatBonusAmount;

    public void SetData(Effect effect)
    {
		float modifyValue = effect.Modifier;
		// Without a property there is no format to apply, so only the name is shown.
		if (effect.Property == null) {
			this.statBonusAmount.text = string.Empty;
			this.statBonusName.text   = effect.Name;
			this.rightSideStatBonusAmount.gameObject.SetActive(false);
			return;
		}

		switch (effect.Property.Format) {
		case PropertyDefinition.FormatType.Boolean:
			// Shows "True" when the integer part is nonzero, so 1.0 gives True and 0.6 gives
			// False.
			this.statBonusAmount.text = ((int)modifyValue != 0).ToString();
			this.statBonusName.text   = effect.Name;
			this.rightSideStatBonusAmount.gameObject.SetActive(false);
			break;
		case PropertyDefinition.FormatType.Integer:
			// Truncates toward zero, so 12.9 shows "+12".
			this.statBonusAmount.text = "+"+((int)modifyValue).ToString();
			this.statBonusName.text   = effect.Name;
			this.rightSideStatBonusAmount.gameObject.SetActive(false);
			break;
		case PropertyDefinition.FormatType.Percent:
			// Scales the fraction to a percentage and truncates it, so 0.155 shows "+15%".
			this.statBonusAmount.text = "+"+((int)(modifyValue * 100f)).ToString() + "%";
			this.statBonusName.text   = effect.Name;
			this.rightSideStatBonusAmount.gameObject.SetActive(false);
			break;
		case PropertyDefinition.FormatType.Seconds:
			this.statBonusAmount.text = string.Empty;
			// Seconds values go to the right-hand label, and the main amount label is left empty.
			this.rightSideStatBonusAmount.text = ((int)modifyValue).ToString();
			this.statBonusName.text   = effect.Name;
			break;
		}
    }
}
