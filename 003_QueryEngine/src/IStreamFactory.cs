/*
 * Parameterless factory contract that returns a tt value.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IStreamFactory
	{
		tt CreateStream();
	}
}
