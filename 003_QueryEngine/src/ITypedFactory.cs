/*
 * Combines page-reader access with the tD and digest contracts and adds a factory method that
 * returns a tt value.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface ITypedFactory : IContextProvider, tD, IDigestSource
	{
		tt CreateTyped();
	}
}
