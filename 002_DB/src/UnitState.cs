/// <summary>
/// What a hero is doing, one of the states that Effect.ConditionType combines.
/// </summary>
public enum UnitState
{
	guarding,
	marching,
	rallying,
	occupying,
	gathering,
	captive,
}
