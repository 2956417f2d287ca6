/*
 * Queries the state of an asynchronous job by its id and reports the returned tag. BuildRequest
 * keeps the context and builds a JSON body from the JobId value. It gives that body and the
 * job-status endpoint to a gov request, registers this object through request.P.zE and calls G
 * with post. ProcessJobStatus later reads _tag from the first row and hands it to wh as Status
 * through the saved context.
 */
using System.Linq.Expressions;

namespace AmazonS3Metadata
{
	internal class DropboxJobStatusRequest : ActionBase, IAuthenticatedAction
	{
		private IActionContext context;

		public void BuildRequest(IActionContext actionContext)
		{
			this.context = actionContext;
			string jobId = actionContext.pk("JobId");
			IntStack body = new IntStack();
			bool hasJobId = jobId != null;
			if (!hasJobId)
			{
				// A null JobId throws a FlattenException before any body or request is created.
				throw new FlattenException("Execute Request", "To query this table you must specify a file Id.");
			}

			// For example, a JobId of abc produces the body {"async_job_id":"abc"}.
			body.Oh("{\"async_job_id\":\"").Oh(jobId).Oh("\"}");
			gov request = new gov(actionContext);
			request.i(body.ToString(), "https://api.dropboxapi.com/2/sharing/check_job_status");
			request.P.zE(this);
			request.G("post");
		}

		public string GetLabel()
		{
			string result = null;
			return result;
		}

		public void OnResponseHeader(IActionContext actionContext)
		{
		}

		public void ProcessJobStatus(StringCollection<IPropertyBag> rows)
		{
			// Only row 0 is read. When its _tag is null, neither wh nor Ob runs.
			string status = rows.hI(0).pz("_tag");
			bool missing = status == null;
			if (!missing)
			{
				context.wh("Status", status);
				context.Ob();
			}
		}
	}

}
