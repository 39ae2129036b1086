/// <summary>
/// The forge dialog's tab row: tab 0 lists the blueprints the player owns, tab N the blueprints of
/// equipment type N. Selection and its report work as in UIButtonBar.
/// </summary>
public class EquipmentForgeTabBar : UIButtonBar
{
}
