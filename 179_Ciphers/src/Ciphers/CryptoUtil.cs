/*
 * Groups static helpers: a one-call symmetric transform over a whole buffer, thin wrappers around
 * string and interop calls, and a nested holder for a word array.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;

namespace Ciphers
{
	internal sealed class CryptoUtil
	{
		/// <summary>
		/// Builds the algorithm from a resolved name with PKCS7 padding and uses c as the key and a
		/// new copy of e as the IV. It then runs all of b through one TransformFinalBlock call, so
		/// b must hold the complete data.
		/// </summary>
		public static byte[] DecryptBlock(byte[] b, byte[] c, byte[] e)
		{
			SymmetricAlgorithm rijndael = CryptoHelper2.CreateSymmetricAlgorithm(CertificateSlot.ResolveString(4L, 4, 417225761)) as SymmetricAlgorithm;
			StreamCryptoAdapter.ApplyPadding<SymmetricAlgorithm>(rijndael, PaddingMode.PKCS7, 'ÿ', 148);
			byte[] iv = new byte[e.Length];
			Sha384Provider.CopyRange<Array, Array>(e, 0, iv, 0, e.Length, 152, 'ê');
			ICryptoTransform decryptor = CryptoTransformFactory.CreateEncryptor<SymmetricAlgorithm>(rijndael, c, iv, 907, 897) as ICryptoTransform;
			return decryptor.TransformFinalBlock(b, 0, b.Length);
		}

        [SecuritySafeCritical]
        static CryptoUtil()
        {
            ResourceProvider.RegisterResourceResolver();
        }

        [SecuritySafeCritical]
        internal static int IndexOfChar<T>(T b, char c, char e, short h) where T : class
        {
            // Throws InvalidCastException if b is not a string; only c is used, and e and h are
            // ignored.
            return ((string)(object)b).IndexOf(c);
        }

        [SecuritySafeCritical]
        internal static object FromNativeVariant(IntPtr b, int c, short e)
        {
            return Marshal.GetObjectForNativeVariant(b);
        }

        internal sealed class KeyBuffer
        {
            internal uint[] Words;
        }
    }
}
