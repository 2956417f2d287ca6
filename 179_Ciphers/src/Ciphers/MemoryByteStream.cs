/*
 * Wraps a byte array, either whole or as a slice, in a MemoryStream that serves as the CoreStream
 * base. Static helpers pass through to date formatting and certificate field lookups.
 */
using System.IO;

namespace Ciphers ;

internal sealed class MemoryByteStream : MelmeTro.core.j2cs.CoreStream
{
	internal MemoryByteStream(byte[] buffer) : base(new MemoryStream(buffer))
	{
	}

	/// <summary>
	/// The slice covers count bytes starting at index.
	/// </summary>
	internal MemoryByteStream(byte[] buffer, int index, int count) : base(new MemoryStream(buffer, index, count))
	{
	}

	[System.Security.SecuritySafeCritical]
	static MemoryByteStream()
	{
		ResourceProvider.RegisterResourceResolver();
	}

	[System.Security.SecuritySafeCritical]
	internal static string FormatDate<T0>(ref System.DateTime date, T0 format, short key1, short key2) where T0 : class
	{
		return date.ToString((string)(object)format);
	}

	[System.Security.SecuritySafeCritical]
	internal static string GetCertificateInfo(nint certificate, char key1, char key2)
	{
		// The XOR of the two keys minus 124 picks the field. An XOR of 125 gives 1 and returns the
		// signature algorithm, and any XOR outside 124 to 126 returns null.
		switch ((key1 ^ key2) - 124)
		{
			case 0:
				return nsoftware.Sys.Internal.Public.CertLib.GetSerialNumber(certificate);
			case 1:
				return nsoftware.Sys.Internal.Public.CertLib.GetSignatureAlgorithm(certificate);
			case 2:
				return nsoftware.Sys.Internal.Public.CertLib.GetPrivateKeyContainer(certificate);
			default:
				return null;
		}
	}
}
