// Stand-in for the maker's SDK network monitoring (Funplus.FunplusRum), not rebuilt: service timings
// are accepted and dropped.
namespace Funplus
{
	public class FunplusRum
	{
		static FunplusRum instance;

		public static FunplusRum GetIntance()
		{
			if (instance == null)
			{
				instance = new FunplusRum();
			}
			return instance;
		}

		public void TraceServiceMonitoring(string serviceName, string url, string status, int latency, int requestSize, int responseSize)
		{
		}
	}
}
