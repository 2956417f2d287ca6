/*
 * Contract for any object that reports a single integer count.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface ICounter
	{
		int GetCount();
	}
}
