/*
 * Runs the Dropbox sharing check_job_status call for one job and reports the job's tag as the
 * Status output. Exec builds the request and stores the context; lS later reads the first result
 * item and writes to that stored context, so it depends on Exec having run first.
 */
using System;
using uTnkHe7;
using MelmeTro;
using slahdb.utils;

namespace dwo220T {
	internal class CheckJobStatusOperation: MelmeTro.RSBOperation, QH {

		public void Exec(MelmeTro.RSBContext o) {
			context = o;
			string JobId = o.GetInput("JobId");
			Pkl postdata = new Pkl();
			// JobId is required, and a null input throws before any request is built; the three
			// pieces form the body {"async_job_id":"<JobId>"}.
			if (JobId != null) {
				postdata.hA("{\"async_job_id\":\"").hA(JobId).hA("\"}");
			} else {
				throw new MelmeTro.RSBException("Execute Request", "To query this table you must specify a file Id.");
			}
			DropboxRequest q = new DropboxRequest(o);
			q.F(postdata.ToString(), "https://api.dropboxapi.com/2/sharing/check_job_status");
			q.H.mZ(this);
			q.U("post");
		}

		public string Info() {
			String result = null;
			return result;
		}

		public void ln(MelmeTro.RSBContext o) {
		}

		public void lS(gCx<MelmeTro.RSBItem> o) {
			// Only the first result item is read, and a row is pushed only when that item carries
			// a _tag value.
			string Status = o.wj(0).GetAttr("_tag");
			
			if (Status != null) { 
				context.SetOutput("Status", Status);
				context.PushItem();
			}
		}
		MelmeTro.RSBContext context;
	}
}
