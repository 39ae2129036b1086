// Stand-in for the maker's SDK account kinds (Funplus.FunplusAccountType). The stand-in signs in
// only local (express) accounts, so those are the only kinds it uses besides Unknown.
namespace Funplus
{
	public enum FunplusAccountType
	{
		FPAccountTypeUnknown,
		FPAccountTypeExpress
	}
}
