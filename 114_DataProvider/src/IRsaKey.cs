/*
 * RSA key base that exposes the modulus as a BigNumber.
 */
namespace DataProvider
{
	internal interface IRsaKey
	{
		BigNumber GetModulus();
	}
}
