/*
 * Runs a query as a Salesforce Bulk API 2.0 job and reads its CSV results one page per qG call.
 * Without rows@next, qG creates the job with a POST, polls it until jobcomplete, then fetches the
 * first page. LocatorRequest watches the results response for a Sforce-Locator header and, when
 * more pages exist, stores 'jobId|locator' with the page provider and clears isLastPage. A later
 * call carrying that token skips creation and fetches the page at the locator. After the last
 * page, qG calls l and deletes the job.
 */
using System;
using System.Data.Common;

namespace zenrovik
{
	internal class COY : CLf, nu
	{
		/// <summary>
		/// Keeps the last state and id seen in the job JSON. The state is lower-cased so WaitForJob
		/// can compare against 'jobcomplete', 'aborted' and 'failed'.
		/// </summary>
		private sealed class JobStateHandler : CR
		{
			private string state = "UNKNOWN";

			private string jobId = null;

			public string GetState()
			{
				string result = this.state;
				return result;
			}

			public string GetJobId()
			{
				string result = this.jobId;
				return result;
			}

			public void nV(XRV row)
			{
				this.state = row.jV().LS("state").ToLower();
				this.jobId = row.jV().LS("id");
			}
		}

		private sealed class LocatorRequest : COd
		{
			private COY owner;

			private string jobId = null;

			private hhO pageProvider = null;

			public LocatorRequest(Cw request, CM handler, COY owner) : base(request, handler)
			{
				this.owner = owner;
			}

			public void SetJobId(string jobId)
			{
				this.jobId = jobId;
			}

			public void SetPageProvider(hhO pageProvider)
			{
				this.pageProvider = pageProvider;
			}

			public override void y(string name, string value)
			{
				base.y(name, value);
				// A locator counts only when the header is named sforce-locator (in any case), is
				// non-empty and is not the text 'null', which marks the final page.
				bool hasLocator = name.ToLower().Equals("sforce-locator") && !fb.hL(value) && !value.ToLower().Equals("null");
				if (hasLocator)
				{
					// qG splits this token back apart on the next call. Clearing isLastPage keeps
					// qG's finally block from closing a job that still has pages.
					this.pageProvider.nE(this.jobId + "|" + value);
					this.owner.isLastPage = false;
				}
			}
		}

		private sealed class ResultsPager : hiZ
		{
			private COY.LocatorRequest request;

			private readonly hkk<XVs> rows = new hkk<XVs>();

			public ResultsPager(string jobsUrl, string jobId, string sessionId, string locator, int pageSize, COY owner)
			{
				Cw httpRequest = new Cw(owner.J().yz());
				httpRequest.nd("NONE");
				string url = fb.XZ("{0}/{1}/results?", new string[]
				{
					jobsUrl,
					jobId
				});
				// A pageSize below 1 becomes 2000, giving 'results?maxRecords=2000&'. The trailing
				// '&' stays when no locator follows.
				if (pageSize < 1)
				{
					pageSize = 2000;
				}
				url = string.Concat(new object[]
				{
					url,
					"maxRecords=",
					pageSize,
					"&"
				});
				if (!fb.hL(locator))
				{
					url = url + "locator=" + fb.hy(locator);
				}
				httpRequest.Xn(url);
				httpRequest.nB("text/csv");
				httpRequest.nP("Bearer " + sessionId);
				this.request = new COY.LocatorRequest(httpRequest, new ws(new wY(owner.J())), owner);
				this.request.SetJobId(jobId);
				this.request.SetPageProvider((hhO)owner.J().Lf("pageprovider"));
			}

			public void wB()
			{
				this.request.J();
			}

			public hkk<XVs> wE()
			{
				hkk<XVs> result = this.rows;
				return result;
			}
		}

		private XRV context;

		private string jobsUrl;

		private VZ logger;

		private string jobId;

		private bool isLastPage = true;

		public string uc()
		{
			string result = null;
			return result;
		}

		public XRV J()
		{
			XRV result = this.context;
			return result;
		}

		public void qG(XRV c)
		{
			this.context = c;
			this.R(this.context);
			eT connection = (eT)this.context.Lf("connection");
			string apiVersion = "v" + connection.hy("apiversion");
			this.logger = connection.Xq();
			// The endpoint is the part of djb before '/Soap/' plus the API version; for example,
			// apiversion 'N' gives '{instance}/data/vN/jobs/query'.
			string instanceUrl = XbZ.x(COY.djb, 0, COY.djb.IndexOf("/Soap/"));
			this.jobsUrl = fb.XZ("{0}/data/{1}/jobs/query", new string[]
			{
				instanceUrl,
				apiVersion
			});
			int pollingInterval = fb.hf(c.Lw("BulkPollingInterval"), 500);
			// Minutes are scaled by 600,000,000 (10,000,000 units per second) to match the
			// dQ.W().i() differences in WaitForJob. The default of 25 gives 15,000,000,000.
			long timeout = fb.hw(c.Lw("BulkQueryTimeout"), 25L) * 60L * 1000L * 1000L * 10L;
			int pageSize = connection.OO("BulkPageSize", 2000);
			// An empty rows@next means this is the first call; otherwise it holds the
			// 'jobId|locator' token stored by LocatorRequest.
			string nextPage = this.context.Lw("rows@next");
			try
			{
				if (fb.hL(nextPage))
				{
					this.CreateJob(pollingInterval, timeout);
					this.FetchResults(null, pageSize);
				}
				else
				{
					string[] parts = fb.XT(nextPage, "|");
					this.jobId = parts[0];
					this.FetchResults(parts[1], pageSize);
				}
			}
			catch (Exception ex)
			{
				throw new dM("500", fb.qu(ex));
			}
			finally
			{
				// Runs on success and failure alike. It is skipped while more pages remain or when
				// no job id was obtained. A fT from the delete is ignored so it does not replace
				// the outcome above.
				if (this.isLastPage && this.jobId != null)
				{
					this.l((eT)c.Lf("connection"), this.jobId, ((hLa)this.context.Lf("query")).C().p());
					try
					{
						this.CloseJob(this.jobId, false);
					}
					catch (fT)
					{
					}
				}
			}
		}

		private void FetchResults(string locator, int pageSize)
		{
			try
			{
				hiZ pager = new COY.ResultsPager(this.jobsUrl, this.jobId, this.m, locator, pageSize, this);
				hTf runner = new hTf((eT)this.context.Lf("connection"), pager);
				runner.wB();
				hkk<fT> errors = runner.A();
				if (errors.dS() > 0)
				{
					throw errors.aV(0);
				}
			}
			catch (Exception ex)
			{
				if (ex is dM)
				{
					throw (dM)ex;
				}
				throw new dM("500", fb.qu(ex));
			}
		}

		private void CreateJob(int pollingInterval, long timeout)
		{
			Cw request = new Cw(this.context.yz());
			request.nd("NONE");
			request.Xn(this.jobsUrl);
			request.nB("application/json");
			request.nT("application/json");
			request.nP("Bearer " + this.m);
			bool includeDeleted = this.t(this.context.yz(), (hLa)this.context.Lf("query"));
			string operation = includeDeleted ? "queryAll" : "query";
			Yk body = new Yk();
			body.i("/json/operation", operation, Yi<YX>.S);
			body.i("/json/query", this.context.Lw("query"), Yi<YX>.S);
			COY.JobStateHandler state = new COY.JobStateHandler();
			YY handler = new YY(this.context);
			handler.N("/json");
			handler.F(state);
			COd call = new COd(request, handler);
			call.e(body.ToString());
			call.N();
			// The id comes from the POST response. WaitForJob reuses the same request and handler,
			// only pointing the URL at the job.
			this.jobId = state.GetJobId();
			this.WaitForJob(request, handler, state, pollingInterval, timeout);
		}

		private void WaitForJob(Cw request, YY handler, COY.JobStateHandler state, int pollingInterval, long timeout)
		{
			string jobState = "UNKNOWN";
			string jobUrl = this.jobsUrl + "/" + this.jobId;
			request.Xn(jobUrl);
			long start = dQ.W().i();
			// Each round first checks the timeout, aborting the job only while it is inprogress or
			// uploadcomplete. It then fails on aborted or failed, waits pollingInterval via W,
			// calls handler.y and GETs the job again. The starting 'UNKNOWN' forces at least one
			// poll.
			while (jobState != null && !jobState.Equals("jobcomplete"))
			{
				if (dQ.W().i() - start > timeout)
				{
					if ("inprogress".Equals(jobState) || "uploadcomplete".Equals(jobState))
					{
						if (this.logger != null)
						{
							this.logger.Od(2, "QueryBulkV2", "Abort job with jobId=" + this.jobId);
						}
						this.CloseJob(this.jobId, true);
					}
					throw COj.D("QueryException", "Bulk query timeout expired.", new object[0]);
				}
				if (jobState.Equals("aborted") || jobState.Equals("failed"))
				{
					throw COj.D("500", fb.Ci("Query failed with state: [{0}]", jobState), new object[0]);
				}
				this.W(pollingInterval);
				handler.y();
				new COd(request, handler).J();
				jobState = state.GetState();
			}
		}

		/// <summary>
		/// With abort true, sends a PATCH setting state to Aborted; otherwise sends a DELETE with
		/// no body. The null handler means response text is dropped.
		/// </summary>
		private void CloseJob(string id, bool abort)
		{
			Cw request = new Cw(this.context.yz());
			request.nd("NONE");
			request.Xn(this.jobsUrl + "/" + id);
			request.nB("application/json");
			request.nT("application/json");
			request.nP("Bearer " + this.m);
			string body = null;
			if (abort)
			{
				Yk json = new Yk();
				json.i("/json/state", "Aborted", Yi<YX>.S);
				body = json.ToString();
			}
			COd call = new COd(request, null);
			call.e(body);
			if (abort)
			{
				call.C();
				return;
			}
			call.b();
		}
	}
}
