/*
 * GetDomain returns a KeyDomain; both elliptic-curve key interfaces include this one.
 */
namespace DataProvider
{
	internal interface IDomainKey
	{
		KeyDomain GetDomain();
	}
}
