/*
 * Extends IRequestSource with access to a connection of type EXX.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IConnectionHost : IRequestSource
	{
		EXX GetConnection();
	}
}
