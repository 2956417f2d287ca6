/*
 * Contract for handling paging within a host context and for processing a batch of request
 * parameters.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IQueryExecutor2
	{
		void HandlePaging(IHostContext context);
		void ProcessBatch(ResultList<IRequestParameters> batch);
	}
}
