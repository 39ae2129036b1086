// Stand-in for the maker's SDK help-desk (Funplus.FunplusHelpshift), not rebuilt: the FAQ and the
// conversation with support are accepted and dropped; nothing is shown.
namespace Funplus
{
	public class FunplusHelpshift
	{
		static FunplusHelpshift instance;

		public static FunplusHelpshift Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new FunplusHelpshift();
				}
				return instance;
			}
		}

		public void ShowFAQs()
		{
		}

		public void ShowConversation()
		{
		}
	}
}
