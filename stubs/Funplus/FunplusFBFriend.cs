// Stand-in for the maker's SDK Facebook friend (Funplus.FunplusFBFriend). The Facebook stand-in has
// no friends, so none is ever made.
namespace Funplus
{
	public class FunplusFBFriend
	{
	}
}
