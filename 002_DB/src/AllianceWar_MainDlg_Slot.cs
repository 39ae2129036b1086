using UnityEngine;

/// <summary>
/// Base of the entries of the alliance war list (AllianceWar_MainDlg): each kind sets itself up
/// from the id of its march or rally.
/// </summary>
public class AllianceWar_MainDlg_Slot : MonoBehaviour
{
	/// <summary>
	/// Base of what an entry kind needs beyond the id.
	/// </summary>
	public class SlotParameter
	{
	}

	public virtual void Setup(long id)
	{
	}

	/// <summary>
	/// An entry kind that needs no more than the id sets itself up from the id alone.
	/// </summary>
	public virtual void Setup(long id, SlotParameter param)
	{
		Setup(id);
	}
}
