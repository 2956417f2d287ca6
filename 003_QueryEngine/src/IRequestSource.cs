/*
 * Returns another IRequestSource for a name, or an EzN request for a name and index.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IRequestSource
	{
		IRequestSource Select(string name);
		EzN GetRequest(string name, int index);
	}
}
