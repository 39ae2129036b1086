/// <summary>
/// The kind of a timed job. The numbers are the server's "event_type" of a job (the job table's
/// rows, the job_complete push and an alliance help's trace): 30 building, 31 demolishing, 32
/// training.
/// </summary>
public enum JobEvent
{
	JOB_UNKNOWN = 0,

	JOB_BUILDING_CONSTRUCTION = 30,
	JOB_BUILDING_DECONSTRUCTION = 31,
	JOB_TRAIN_TROOP = 32,
	JOB_RESEARCH = 33,
	JOB_HEALING_TROOPS = 34,
	JOB_FORGE = 35,
	JOB_ONE_MORE_BUILD_QUEUE = 36,
	JOB_PEACE_SHIELD = 37,
	JOB_VIP = 38,
	JOB_VIP_REMOVE_TIME = 39,
	JOB_TEMP_HIGHLORD = 40,
	JOB_TIMER = 41,

	JOB_PVP_MARCHING = 50,
	JOB_PVP_RETURNING = 51,
	JOB_PVP_GATHERING = 52,
	JOB_PVP_ENCAMPING = 53,
	JOB_PVP_REINFORCING = 54,
	JOB_PVP_WAIT_RALLY = 55,
	JOB_PVP_HODING_WONDER = 56,
	JOB_PVP_DEMOLISHING_FORTRESS = 57,
	JOB_PVP_DEFENDING_FORTRESS = 58,
	JOB_PVP_STAY = 59,

	/// <summary>A boost's run; Utils.BoostType2JobEvent names each BoostType's event "JOB_BOOST_" and the type in capitals (the peace shield's is JOB_PEACE_SHIELD).</summary>
	JOB_BOOST_GATHERSPEED = 60,
	JOB_BOOST_ANTISCOUT = 61,
	JOB_BOOST_MARCHSIZE = 62,
}
