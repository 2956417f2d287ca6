/*
 * Combines the tD, digest and stream-factory contracts and adds a getter that returns a tt hash.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IHashSource : tD, IDigestSource, IStreamFactory
	{
		tt GetHash();
	}
}
