/*
 * Same shape as ITypedFactory, but built on tY instead of tD.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface ITypedSession : IContextProvider, tY, IDigestSource
	{
		tt CreateTyped();
	}
}
