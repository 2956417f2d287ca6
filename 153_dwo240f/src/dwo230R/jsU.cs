/*
 * Checks a Dropbox sharing job. Exec requires JobId and posts it as async_job_id to
 * check_job_status with this as callback. jx then writes the _tag of the first returned item as
 * Status and pushes it to the context saved in jobContext.
 */
using MelmeTro;

namespace dwo230R
{
	internal class jsU : RSBOperation, Qx
	{
		private RSBContext jobContext;

		public void Exec(RSBContext context)
		{
			jobContext = context;
			string JobId = context.GetInput("JobId");
			
			jNx j = new jNx();

			if (JobId != null)
			{
				j.Kw("{\"async_job_id\":\"").Kw(JobId).Kw("\"}");
			}
			else
			{
				throw new RSBException("Execute Request", "To query this table you must specify a file Id.");
			}

			jsx hWebRequest = new jsx(context);
			hWebRequest.b(j.ToString(), "https://api.dropboxapi.com/2/sharing/check_job_status");
			hWebRequest.P.sy(this);
			hWebRequest.k("post");
		}
		public string Info() {
			string s = null;
			return s;
		}
		
		public void jt(RSBContext context)
		{

		}
		public void jx(BmU<MelmeTro.RSBItem> rsbitems)
		{
			// Only the first item is read, and nothing is pushed when it has no _tag.
			string status = rsbitems.iu(0).GetAttr("_tag");
			if (status != null)
			{
				jobContext.SetOutput("Status", status);
				jobContext.PushItem();
			}
		}
	}
}
