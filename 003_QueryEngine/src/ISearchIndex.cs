/*
 * Searches with a query and parameters, either pushing the results to an IResultSink or returning
 * them as an array.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface ISearchIndex
	{
		void Search(string query, IRequestParameters parameters, IResultSink sink);
		IRequestParameters[] Search(string query, IRequestParameters parameters);
	}
}
