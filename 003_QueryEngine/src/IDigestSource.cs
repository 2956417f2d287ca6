/*
 * Contract that returns a digest as a byte array.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IDigestSource
	{
		byte[] GetDigest();
	}
}
