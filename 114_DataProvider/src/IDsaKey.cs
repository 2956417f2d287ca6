/*
 * DSA key base that exposes the domain parameter set through GetParameters.
 */
namespace DataProvider
{
	internal interface IDsaKey
	{
		IDsaParameters GetParameters();
	}
}
