using System;

/// <summary>
/// Builds 64-bit ids locally: server timestamp in the high 32 bits, a rolling counter in bits 16-31
/// and the IdType in the low bits.
/// </summary>
public class ClientIdCreater{
	public enum IdType{
		BUILDING,
		ITEM,
		EVENT,
		EFFECT,
        SKILL_EFFECT
    }


	/// <summary>
	/// Shared by every id type, so two ids made in the same second differ only by this counter.
	/// </summary>
	static int _idCreateCount = 0;

	/// <summary>
	/// Creates the long identifier.
	/// </summary>
	/// <returns>The long identifier.</returns>
	/// <param name="inType">In type.</param>
	public static long CreateLongId(IdType inType)
	{
		long result = NetServerTime.inst.ServerTimestamp;
		result<<=32;
		_idCreateCount++;
		// The counter wraps to 0 after 65535, so an id can repeat only once 65536 ids have been
		// made within one timestamp second.
		if(_idCreateCount>UInt16.MaxValue)
			_idCreateCount = 0;
		// Example: timestamp 100, count 1, ITEM gives (100 << 32) + (1 << 16) + 1 = 429496795137.
		result += ((long)_idCreateCount<<16) + (int)inType;
		return result;
	}

	/// <summary>
	/// Checks the identifier count.
	/// </summary>
	/// <returns>The identifier count.</returns>
	/// <param name="id">Identifier.</param>
	public static long CheckIdCount(long id)
	{
		// Masks bits 16-31 and shifts them down, giving the counter back.
		return (((((1L<<16)-1)<<16) & id)>>16);
	}

	/// <summary>
	/// Checks the type of the identifier.
	/// </summary>
	/// <returns>The identifier type.</returns>
	/// <param name="id">Identifier.</param>
	public static IdType CheckIdType(long id)
	{
		// Reads only the low 4 bits, so IdType can hold at most 16 values before types collide.
		return (IdType)(((1L<<4)-1) & id);
	}

	/// <summary>
	/// Checks the identifier time stamp.
	/// </summary>
	/// <returns>The identifier time stamp.</returns>
	/// <param name="id">Identifier.</param>
	public static int CheckIdTimeStamp(long id)
	{
		// The high 32 bits are the server timestamp taken when the id was made.
		return (int)(id >> 32);
	}
}
