/*
 * Holds a shared UTF-8 encoding, created once when the type is first used, that writes no
 * byte-order mark.
 */
using System.Text;
using Ciphers;

namespace MelmeTro.core.j2cs ;

public class OutputStreamWriter
{
	private static readonly Encoding DefaultEncoding;

	[System.Security.SecuritySafeCritical]
	static OutputStreamWriter()
	{
		ResourceProvider.RegisterResourceResolver();
		DefaultEncoding = new UTF8Encoding(false);
	}
}
