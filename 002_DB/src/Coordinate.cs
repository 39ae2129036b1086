/*
 * Value type for a tile position as kingdom K plus X and Y, with text formatting, change-tracking
 * decoders from a Hashtable or from loose objects, and a static default of K 1, X 0, Y 0.
 */
using System.Collections;
using UnityEngine;

public struct Coordinate 
{
	public int K;
	public int X;
	public int Y;

    public Coordinate(int k, int x, int y)
    {
        this.K = k;
        this.X = x;
        this.Y = y;
    }

	public struct Params
	{
		public const string KEY = "location";
		public const string LOCATION_K = "k";
		public const string LOCATION_X = "x";
		public const string LOCATION_Y = "y";
	}

	public override string ToString()
	{
		string text = "K:" + K.ToString() + " X:" + X.ToString() + " Y:" + Y.ToString();
		return text;
    }

    public string ToShortString()
    {
        var replaceTable = new System.Collections.Generic.Dictionary<string, string>();

        replaceTable.Add("0", X.ToString());
        replaceTable.Add("1", Y.ToString());
        string tmpString = I2.Loc.ScriptLocalization.GetWithPara("kingdom_coordinates_x_y", replaceTable);
        return tmpString;
    }

	/// <summary>
	/// Hashes the same text ToString builds, so coordinates with equal K, X and Y get equal hashes,
	/// as Equals requires.
	/// </summary>
	public override int GetHashCode()
	{
		return ToString().GetHashCode();
	}

	public bool Equals(Coordinate other)
	{
		return K == other.K && X == other.X && Y == other.Y;
	}

	/// <summary>
	/// Returns false for null or non-Hashtable input; otherwise true if any of the k, x, y updates
	/// reported a change.
	/// </summary>
	public bool Decode(object orgData)
	{
		if (orgData == null) return false;

		var data = orgData as Hashtable;
		if (data == null) return false;

		bool changed = false;
		changed |= DB.DatabaseTools.UpdateData(data, "k", ref K);
		changed |= DB.DatabaseTools.UpdateData(data, "x", ref X);
		changed |= DB.DatabaseTools.UpdateData(data, "y", ref Y);

		return changed;
    }

	/// <summary>
	/// Null or unparsable inputs leave that field as it is; for example X 5 with inX "12" sets X to
	/// 12 and returns true, while inX "12" with X already 12 returns false.
	/// </summary>
	public bool Decode(object inK, object inX, object inY)
	{
		int value;
        bool changed = false;
		if (inK != null)
		{
			if (int.TryParse(inK.ToString(), out value))
			{
				if (value != K)
				{
					K = value;
					changed = true;
				}
			}
		}

		if (inX != null)
		{
			if (int.TryParse(inX.ToString(), out value))
			{
				if (value != X)
				{
					X = value;
					changed = true;
				}
            }
        }

		if (inY != null)
		{
			if (int.TryParse(inY.ToString(), out value))
			{
				if (value != Y)
				{
					Y = value;
					changed = true;
				}
			}
		}

		return changed;
	}

	public string ShowInfo()
	{
	    return string.Format("({0}, {1}, {2})", K, X, Y);
	}

    public static Coordinate zero = new Coordinate(1, 0, 0);
}
