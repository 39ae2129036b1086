// Stand-in for the maker's SDK Facebook service (Funplus.FunplusFacebook), not rebuilt: there is no
// social network here, so no friends, no user data and no sharing, and no answer ever comes to a
// delegate. Only the delegate type that the game implements remains.
namespace Funplus
{
	public class FunplusFacebook
	{
		public interface IDelegate
		{
		}
	}
}
