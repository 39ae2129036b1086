/*
 * Static helpers that show the shared CommonBlocker in its error layout with the given text and
 * return true.
 */
using UI;

namespace UI
{
	public class Alert
	{
		public Alert()
		{

		}

		public static bool Show(string description)
		{
			CommonBlocker.Parameter param = new CommonBlocker.Parameter();
			param.type = CommonBlocker.CommonBlockerType.error;
			// Assigned after type, because setting type resets displayType to 6; 8 writes only the
			// error description.
			param.displayType = CommonBlocker.PanelChangeType.errorWarningDescription;
			param.descriptionText = description;
			UIManager.inst.ShowSystemBlocker("CommonBlocker", param);
			
			return true;
		}
		
		public static bool Show(string description, string title)
		{
			CommonBlocker.Parameter param = new CommonBlocker.Parameter();
			param.type = CommonBlocker.CommonBlockerType.error;
			// 4|8 = 12 writes the error title label and the description; without bit 1, the header
			// keeps its default text.
			param.displayType = CommonBlocker.PanelChangeType.errorWarningTitle | CommonBlocker.PanelChangeType.errorWarningDescription;
			param.descriptionText = description;
			param.title = title;
			UIManager.inst.ShowSystemBlocker("CommonBlocker", param);
			
			return true;
		}
	}
}
