/*
 * GetEncoded returns a byte form; each DSA, EC and RSA public and private key interface includes
 * it.
 */
namespace DataProvider
{
	internal interface IEncodable
	{
		byte[] GetEncoded();
	}
}
