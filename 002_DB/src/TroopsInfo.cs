/*
 * Holds the march shown by a troops view and mirrors its march id and owner uid into serialized
 * fields. A value of -1 means nothing was ever assigned, and 0 means the data was cleared.
 */
using UnityEngine;

public class TroopsInfo : MonoBehaviour {

	public MarchViewControler troopsView;

    private DB.MarchData _marchData;

    public DB.MarchData marchData
    {
        get 
        { 
            return _marchData;
        }
        set
        {
            // Setting null, as Dispose does, zeroes both mirrored ids.
            _marchData = value;
            if (_marchData != null)
            {
                marchIdShowed = _marchData.marchId;
                ownerIdShowed = _marchData.ownerUid;
            }
            else
            {
                marchIdShowed = 0;
                ownerIdShowed = 0;
            }
        }
    }

    [SerializeField]
    public long marchIdShowed = -1;
    [SerializeField]
    public long ownerIdShowed = -1;

	public void Dispose()
	{
		marchData = null;
	}
}
