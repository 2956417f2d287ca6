/*
 * Wraps one server-side search job and reads its results page by page as CSV rows. The job is
 * either an existing job id or one created by posting the search parameters. The cQJ passed in is
 * used as the request and is changed in place by each call.
 */
using System.Threading;

namespace fu220A {
	class YtL : vD {
		public YtL(cra a, cQJ d, YgI e, string i) : this(a, d, e) {
			if (pf.DY(i))
				throw new Dg("500", "JobID cannot be null.");
			else
				jobId = i;
		}
		private YtL(cra query, cQJ proto, YgI format) {
			this.format = format;
			this.query = query;
			request = proto;
			this.baseUrl = proto.id("baseurl");
		}

		public static YtL y(cra a, cQJ d, YgI e, cvn i) {
			YtL j = new YtL(a, d, e).CreateJob(i, d.id("OTHER:TABLEPATH"));
			return j;
		}

		private YtL CreateJob(cvn a, string d) {
			request.bY("repeatelementxpath", "/json");
			request.bY("url", this.baseUrl + d);
			// auto_cancel and expiry share max_time: if pf.vM yields 60 from Timeout, the job
			// auto-cancels after 300 and expiry is the DL clock plus 300000.
			int max_time = pf.vM(request.id("Timeout"), 60) * 5;
			a.C("output_time_format", YpM.dip);
			a.C("exec_mode", "blocking");
			a.C("output_mode", "json");
			a.C("auto_cancel", max_time + "");
			a.C("truncate_report", "0");
			request.bY("postdata", YpM.C(a));
			request.bY("requesttype", "post");
			format.n("json");
			expiry = DL.R().WU() + max_time * 1000L;
			cQJ[] execResultList = query.jH(format, request);
			// The job id comes from the sid of the first JSON result; an empty result list, or a
			// sid for which pf.DY holds, throws Dg.
			if (execResultList.Length == 0 || pf.DY(execResultList[0].id("sid")))
				throw new Dg("500", "Could not create job.");
			jobId = execResultList[0].id("sid");
			return this;
		}


		public int h(vD target, int count, int offset) {
			// receiver is set only while query.Qr runs, and Yl counts each row it forwards, so h
			// returns the number of rows delivered during this call.
			rowCount = 0;
			this.receiver = target;
			var currentJobMap = new cvn();
			currentJobMap.C("output_mode", "csv");
			currentJobMap.C("count", count + "");
			currentJobMap.C("offset", offset + "");
			request.bY("url", this.baseUrl + request.id("OTHER:TABLEPATH") + "/" + jobId + "/results?" + YpM.C(currentJobMap));
			request.bY("requesttype", "get");
			format.n("csv");
			query.Qr(format, request, this);
			this.receiver = null;
			return rowCount;
		}

		public void Yl(cQJ a) {
			rowCount++;
			this.receiver.Yl(a);
		}

		public string k() {
			return jobId;
		}

		public long T() {
			return expiry;
		}

		private readonly cQJ request;
		private readonly cra query;
		private readonly YgI format;
		private readonly string baseUrl;
		private string jobId;
		private long expiry;
		private vD receiver;
		private int rowCount = 0;
	}
}
