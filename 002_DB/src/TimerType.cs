/// <summary>
/// What a timer counts down: a building job, training, research, healing, forging, a march and
/// the other timed states the city and the map show.
/// </summary>
public enum TimerType
{
	TIMER_CONSTRUCT,
	TIMER_UPGRADE,
	TIMER_DESTRUCT,
	TIMER_TRAIN,
	TIMER_RESEARCH,
	TIMER_HEAL,
	TIMER_FORGE,
	TIMER_MARCH,
	TIMER_PVPMarch,
	TIMER_PVE,
	TIMER_GATHER,
	TIMER_ENCAMPING,
	TIMER_QUEST,
	TIMER_PEACE_SHIELD,
	TIMER_ANTI_SCOUT,
}
