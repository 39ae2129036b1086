// Stand-in for the maker's SDK social profile (Funplus.FunplusSocialUser). The Facebook stand-in has
// no users, so none is ever made.
namespace Funplus
{
	public class FunplusSocialUser
	{
	}
}
