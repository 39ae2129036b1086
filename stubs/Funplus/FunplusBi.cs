// Stand-in for the maker's SDK analytics (Funplus.FunplusBi), not rebuilt: events are accepted and
// dropped.
namespace Funplus
{
	public class FunplusBi
	{
		static FunplusBi instance;

		public static FunplusBi Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new FunplusBi();
				}
				return instance;
			}
		}

		public void TraceEvent(string eventName, string properties)
		{
		}
	}
}
