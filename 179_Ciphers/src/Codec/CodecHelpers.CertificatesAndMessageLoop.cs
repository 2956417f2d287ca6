/*
 * Thin static wrappers around Application.MessageLoop, an X509Certificate2's PrivateKey and
 * CertMgrLib.GetIssuerBlob. Each returns the wrapped value directly and ignores its trailing
 * short, char or int parameters.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

#pragma warning disable 1591
namespace Codec
{
	sealed partial class CodecHelpers : SizedEncoder
	{
		internal static bool IsMessageLoopRunning(short b, char c)
		{
			bool result = Application.MessageLoop;
			return result;
		}

		internal static System.Security.Cryptography.AsymmetricAlgorithm GetPrivateKey<T0>(T0 b, int c, short e) where T0 : X509Certificate2
		{
			System.Security.Cryptography.AsymmetricAlgorithm result = b.PrivateKey;
			return result;
		}

		internal static nsoftware.Sys.Internal.Public.CRYPT_BLOB GetIssuerBlob(IntPtr b, int c, short e)
		{
			nsoftware.Sys.Internal.Public.CRYPT_BLOB result = nsoftware.Sys.Internal.Public.CertMgrLib.GetIssuerBlob(b);
			return result;
		}
	}
}
