/// <summary>
/// Holds two public integers, len and val, with no logic of its own.
/// </summary>
internal class BitString
{
	public int len;
	public int val;
}
