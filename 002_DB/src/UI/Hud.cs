/*
 * Abstract base for HUD controllers, adding only a nested parameter type.
 */
using UI;

namespace UI
{
	public abstract class Hud : UIControler
	{
		public class HUDPrarameter : UIParameter
		{
		}
	}
}
