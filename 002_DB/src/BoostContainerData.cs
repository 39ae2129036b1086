/*
 * Holds the boosts of one category and tracks which of them have a running job. The constructor
 * collects one entry per BoostType in the category from the boost config, keeping the first icon
 * and name seen for each type. It also subscribes to JobManager's create and remove events. On any
 * job change it rechecks every sub-boost and raises OnUpdateBoostState for each type whose running
 * state flipped. Clear unsubscribes those handlers and empties the lists.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class BoostContainerData
{
	public event Action<BoostType> OnUpdateBoostState;
	public BoostCategory Type;
	private List<BoostStaticInfo> _subBoost;
	/// <summary>
	/// Types whose job was running at the last check. They are compared against JobManager on each
	/// job event to detect starts and stops.
	/// </summary>
	private List<BoostType>		  _CurrentStartBoosts;
	private Dictionary<BoostType, string> _BoostType2Icon;
	private Dictionary<BoostType, string> _BoostType2Name;

	public BoostContainerData(BoostCategory Type)
	{
		this.Type = Type;
		_subBoost = new List<BoostStaticInfo> ();
		Init ();
	}

	public bool IsEmpty()
	{
		return _subBoost.Count == 0;
	}

	public string GetIcon(BoostType type)
	{
		if (_BoostType2Icon.ContainsKey (type))
			return _BoostType2Icon [type];
		return string.Empty;
	}

	public string GetName(BoostType type)
	{
		if (_BoostType2Name.ContainsKey (type))
			return _BoostType2Name [type];
		return string.Empty;
	}


	public List<BoostStaticInfo> GetSubBoost()
	{
		return _subBoost;
	}

	private void Init()
	{
		// Keeps only the first config entry for each BoostType, so several items that grant the
		// same boost produce one row.
		Dictionary<BoostType,bool> records = new Dictionary<BoostType, bool> ();
		_CurrentStartBoosts = new List<BoostType> ();
		_BoostType2Icon		= new Dictionary<BoostType, string> ();
		_BoostType2Name		= new Dictionary<BoostType, string> ();
		foreach (var kv in ConfigManager.inst.DB_Boosts.Item2Boosts) {
			if(kv.Value.Category == Type)
			{
				if(!records.ContainsKey(kv.Value.Type))
				{
					_subBoost.Add(kv.Value);
					records.Add(kv.Value.Type,true);

					JobHandle job = GetJob(kv.Value.Type);
					if(job != null && !_CurrentStartBoosts.Contains(kv.Value.Type))
					{
						_CurrentStartBoosts.Add(kv.Value.Type);
					}
				}
				if(!_BoostType2Icon.ContainsKey(kv.Value.Type))
				{
					_BoostType2Icon.Add(kv.Value.Type,kv.Value.Image);
				}
				if(!_BoostType2Name.ContainsKey(kv.Value.Type))
				{
					_BoostType2Name.Add(kv.Value.Type,kv.Value.Loc_Name);
				}
			}
		}
		JobManager.Instance.OnJobCreated += OnJobCreate;
		JobManager.Instance.OnJobRemove	 += OnJobRemove;
	}

	public void Clear()
	{
		JobManager.Instance.OnJobCreated -= OnJobCreate;
		JobManager.Instance.OnJobRemove -= OnJobRemove;
		_subBoost.Clear ();
		_CurrentStartBoosts.Clear ();
		_BoostType2Icon.Clear ();
		_BoostType2Name.Clear ();
	}

	private void OnJobRemove(long jobId)
	{
		RefreshBoostState ();
	}

	/// <summary>
	/// Events fire only on changes; a type already listed as started whose job is still present
	/// raises nothing.
	/// </summary>
	private void RefreshBoostState()
	{
		foreach (BoostStaticInfo info in _subBoost)
		{
			JobHandle job = GetJob (info.Type);
			if (job != null)
			{
				if (!_CurrentStartBoosts.Contains (info.Type)) {
					_CurrentStartBoosts.Add (info.Type);
					//dispatch update boost
					if (OnUpdateBoostState != null)
						OnUpdateBoostState (info.Type);	
				}
			}
			else if(_CurrentStartBoosts.Contains(info.Type))
			{
				_CurrentStartBoosts.Remove (info.Type);
				//dispatch update boost
				if (OnUpdateBoostState != null)
					OnUpdateBoostState (info.Type);	
			}
		}
	}

	public bool CheckBoostIsStart(BoostType type)
	{
		return _CurrentStartBoosts.Contains (type);
	}

	/// <summary>
	/// Returns the fraction of time left, not the time elapsed. A job with 300 left of a 1200
	/// duration gives 0.25; with no job the result is 0.
	/// </summary>
	public float GetProgreeValue(BoostType type)
	{
		JobHandle job = GetJob (type);
		if (job != null) {
			float value = (float)job.LeftTime () / (float)job.Duration ();
			return value;
		}
		return 0;
	}

	/// <summary>
	/// Looks up the single job of the JobEvent that Utils maps this boost type to. A null result
	/// means the boost is not running.
	/// </summary>
	private JobHandle GetJob(BoostType type)
	{
		JobEvent jobEvent = Utils.BoostType2JobEvent (type);
		JobHandle job = JobManager.Instance.GetSingleJobByClass(jobEvent);
		return job;
	}

	public int GetBoostRemainTime(BoostType type)
	{
		JobHandle job = GetJob (type);
		if (job != null) {
			return job.LeftTime ();
		}
		return 0;
	}

	private void OnJobCreate(long jobId)
	{
		RefreshBoostState ();
	}

}
