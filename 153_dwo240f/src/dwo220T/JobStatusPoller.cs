/*
 * Posts a Dropbox request and, when the reply reports an async job, polls check_job_status until
 * the job completes or the attempts run out. ln records the _tag and the first async_job_id seen
 * in each parsed reply, and Run reads those fields after each parse.
 */
using uTnkHe7;
using MelmeTro;
using slahdb.utils;

namespace dwo220T {
	internal class JobStatusPoller: QH {	
		
		public void ln(MelmeTro.RSBContext o) {
			status = o.GetOutputItem().GetAttr("_tag");

			// Only the first job id is kept; later replies do not overwrite it.
			if (Wv.gm(jobId)) {
				jobId = o.GetOutputItem().GetAttr("async_job_id");
			}
		}

		internal void Run(MelmeTro.RSBContext o, string url, Pkl body) {
			DropboxRequest q = new DropboxRequest(o);
			q.F(body.ToString(), url);
			q.H.mZ(this);

			string response = q.r("post");
			QE parser = new QE(o);
			parser.lZ(this);
			parser.D(response, "/json");
			
			if (Wv.wq(status, "async_job_id") && !Wv.gm(jobId)) {
				// At most 20 polls one second apart, about twenty seconds, ending early once the
				// tag is complete; an unfinished job simply reports its last tag.
				for (int i = 0; i < 20; i++) {
					System.Threading.Thread.Sleep(1000);
					body = new Pkl();
					body.hA("{\"async_job_id\":\"").hA(jobId).hA("\"}");
					q.dih.s(body.ToString());
					
					q.s.Du("https://api.dropboxapi.com/2/sharing/check_job_status");
					response = q.r("post");
					parser = new QE(o);
					parser.lZ(this);
					parser.D(response, "/json");
					if (Wv.wq(status, "complete")) { break; }
				}
			}
			
			// The item is pushed even when no Status is set.
			if (status != null) {
				o.GetOutputItem().SetAttr("Status", status);
			}

			o.PushItem();
			
		}
		
		public void lS(gCx<MelmeTro.RSBItem> results) {
		}		
		
		// expected returns from API
		string status = "", jobId = "";
	}

}
