/*
 * Checks a Dropbox sharing job: DD posts async_job_id to the job-status endpoint with this object
 * as the parser listener, and Hy emits the first row's _tag as Status.
 */
namespace rxo200P
{
	internal class WBk : qL, WV
	{
		private iVj request;

		public void DD(iVj request)
		{
			this.request = request;
			string jobId = request.Lu("JobId");
			iPT body = new iPT();
			// Only a null JobId is rejected here; an empty string is still sent.
			if (jobId != null)
			{
				body.bz("{\"async_job_id\":\"").bz(jobId).bz("\"}");
			}
			else
			{
				throw new HB("Execute Request", "To query this table you have to specify a file Id.");
			}
			WBO client = new WBO(request);
			client.F(body.ToString(), "https://api.dropboxapi.com/2/sharing/check_job_status");
			client.P.Nx(this);
			client.X("post");
		}

		public string Dx()
		{
			string result = null;
			return result;
		}

		public void Hw(iVj request)
		{
		}

		public void Hy(ked<iBq> rows)
		{
			// The row is emitted only when _tag is present.
			string status = rows.GD(0).bP("_tag");
			if (status != null)
			{
				this.request.Rv("Status", status);
				this.request.KP();
			}
		}
	}
}
