/*
 * Callback that receives an array of request parameters as results.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IResultSink
	{
		void OnResults(IRequestParameters[] results);
	}
}
