/*
 * Base class for system blockers, adding only a nested parameter type.
 */
using UI;

namespace UI
{
	public class SystemBlocker : UIControler
	{
		public class SystemBlockerParameter : UIParameter
		{
		}
	}
}
