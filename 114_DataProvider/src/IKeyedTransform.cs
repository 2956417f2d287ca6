/*
 * Extends ICryptoTransform with getting and setting the key as a byte array.
 */
using System.Security.Cryptography;

namespace DataProvider
{
	internal interface IKeyedTransform : ICryptoTransform
	{
		byte[] GetKey();
		void SetKey(byte[] key);
	}
}
