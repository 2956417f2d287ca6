/*
 * Holds a key and an IV together as two public byte arrays.
 */
namespace DataProvider
{
	internal sealed class KeyIvPair
	{
		public byte[] Key;

		public byte[] Iv;
	}
}
