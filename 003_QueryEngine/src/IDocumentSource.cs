/*
 * Combines the tY, digest and record-provider contracts and adds a getter that returns a KA
 * document.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IDocumentSource : tY, IDigestSource, IRecordProvider
	{
		KA GetDocument();
	}
}
