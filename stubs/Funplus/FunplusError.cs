// Stand-in for the maker's SDK error (Funplus.FunplusError): a code and its message, as the SDK
// handed to a delegate's error callback.
namespace Funplus
{
	public class FunplusError
	{
		readonly long code;
		readonly string message;

		internal FunplusError(long code, string message)
		{
			this.code = code;
			this.message = message;
		}

		public long GetErrorCode()
		{
			return code;
		}

		public string GetErrorLocalizedMsg()
		{
			return message;
		}
	}
}
