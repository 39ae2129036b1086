// Stand-in for the maker's SDK session (Funplus.FunplusSession): the signed-in account's id and
// session key, which the game sends to its server, and its profile (empty for a local account).
namespace Funplus
{
	public class FunplusSession
	{
		readonly string fpid;
		readonly string sessionKey;

		internal FunplusSession(string fpid, string sessionKey, FunplusAccountType type)
		{
			this.fpid = fpid;
			this.sessionKey = sessionKey;
			AccountType = type;
		}

		public FunplusAccountType AccountType { get; private set; }

		public string GetFpid()
		{
			return fpid;
		}

		public string GetSessionKey()
		{
			return sessionKey;
		}

		public FunplusAccountType GetAccountType()
		{
			return AccountType;
		}

		public string GetEmail()
		{
			return string.Empty;
		}

		public string GetSnsId()
		{
			return string.Empty;
		}

		public string GetSnsName()
		{
			return string.Empty;
		}
	}
}
