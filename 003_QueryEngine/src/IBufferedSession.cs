/*
 * Combines the tY, digest and stream-factory contracts and adds a getter that returns a tt value.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IBufferedSession : tY, IDigestSource, IStreamFactory
	{
		tt GetBuffer();
	}
}
