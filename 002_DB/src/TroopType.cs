/// <summary>
/// A unit's class, as the unit table's "class" column names it; the first five march.
/// </summary>
public enum TroopType
{
	class_infantry,
	class_ranged,
	class_cavalry,
	class_artyclose,
	class_artyfar,
	class_trap,
	invalid
}
