/*
 * Extends ICryptoTransform with getting and setting the initialization vector as a byte array.
 */
using System.Security.Cryptography;

namespace DataProvider
{
	internal interface ICipherTransform : ICryptoTransform
	{
		byte[] GetIV();
		void SetIV(byte[] iv);
	}
}
