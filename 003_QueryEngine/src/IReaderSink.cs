/*
 * Contract that attaches an IHostContext to the implementing object.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IReaderSink
	{
		void Attach(IHostContext context);
	}
}
