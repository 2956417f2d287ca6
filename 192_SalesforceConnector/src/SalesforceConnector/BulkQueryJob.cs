/*
 * Runs a Bulk API 2.0 query job from start to finish. Execute either creates the job with a POST
 * and polls it until jobcomplete, or resumes from a "type|jobId|locator" key in rows@next. It then
 * hands the job to a result source through a RequestRunner: CsvResultSource downloads a CSV page,
 * and ResultPageSource lists the pages. Both sources queue further keys in the page provider and
 * report how many they queued. A resultCount value in the query metadata tracks outstanding pages
 * across Execute calls, and the job is deleted when that value reaches 0.
 */
using System;
using System.Globalization;

namespace SalesforceConnector
{
	// Runs a query through the Bulk API 2.0 and reads its results.
	internal class BulkQueryJob : SoapRequestBase, IOperation
	{
		private IStatementContext context;
		private string jobsUrl;
		private string jobId;
		private ILogger logger;
		private ResultMode mode = ResultMode.Results;

		public void Execute(IStatementContext context)
		{
			this.context = context;
			logger = QueryMetadata.AO(this.context);
			ConnectionHandle connection = (ConnectionHandle)this.context.DZ("connection");
			// API version 62 or higher, including the default, reads results through resultPages;
			// lower versions use results with maxRecords and locators.
			double apiVersion = DataUtils.X(connection.wP("ApiVersion"), 62d);
			if (apiVersion >= 62d)
			{
				mode = ResultMode.ResultPages;
			}
			jobsUrl = BuildJobsUrl(apiVersion);
			int pollingInterval = DataUtils.Ae(context.Dx("BulkPollingInterval"), 500);
			// Scales minutes by 60 × 10,000,000, the number of 100-ns ticks in a second, so the
			// default of 25 gives 15,000,000,000.
			long timeout = DataUtils.Af(context.Dx("BulkQueryTimeout"), 25L) * 60L * 10000000L;
			int pageSize = connection.Eg("BulkPageSize", 2000);
			if (pageSize < 1)
			{
				pageSize = 2000;
			}
			// An empty rows@next means a first call that starts a new job; otherwise it holds a
			// key built by BuildResultKey.
			string next = this.context.Dx("rows@next");

			try
			{
				try
				{
					string resultType = mode == ResultMode.Results ? "result" : "resultPage";
					string locator = null;
					if (DataUtils.sg(next))
					{
						BatchInfo jobInfo = new BatchInfo();
						JobRequest jobRequest = new JobRequest(this.context);
						jobRequest.X("/json");
						jobRequest.H((IRecordHandler)jobInfo);
						HttpRequestBuilder request = CreateRequest(jobsUrl);
						this.jobId = CreateJob(request, jobRequest, jobInfo);
						WaitForJob(request, jobRequest, jobInfo, this.jobId, pollingInterval, timeout);
					}
					else
					{
						// The key order is type, job ID, locator, matching BuildResultKey.
						string[] parts = DataUtils.Sc(next, "|");
						resultType = parts[0];
						this.jobId = parts[1];
						locator = parts[2];
					}
					ReadResults(resultType, locator, pageSize);
				}
				catch (Exception ex)
				{
					// Every failure, including a SoapFaultException from ReadResults, is rewrapped
					// with code 500 and its message.
					throw new SoapFaultException("500", DataUtils.vg(ex));
				}
			}
			finally
			{
				// Example: the first call finds no resultCount, so AddResultCount stores 1 plus
				// the 2 pages queued, giving 3, and this decrement leaves 2. Each later page call
				// adds what it queues and subtracts one. The call that reaches 0 logs the job and
				// deletes it with DELETE, ignoring connection errors.
				if (DecrementResultCount() == 0)
				{
					this.AddLogEntry(connection, this.jobId, ((OrderSource)this.context.DZ("query")).d().B());
					try
					{
						CloseJob(this.jobId, false);
					}
					catch (ConnectionException)
					{
					}
				}
			}
		}

		private void ReadResults(string resultType, string locator, int pageSize)
		{
			try
			{
				ResultSourceBase source;
				if (DataUtils.AM(resultType, "result"))
				{
					source = new CsvResultSource(context, jobsUrl, this.jobId, locator, pageSize, mode);
				}
				else
				{
					source = new ResultPageSource(context, jobsUrl, this.jobId, locator);
				}
				RequestRunner runner = new RequestRunner((ConnectionSettings)(ConnectionHandle)context.DZ("connection"), (IResultSource)source);
				runner.ob();
				AddResultCount(source.GetResultCount());
				ObjectList<ConnectionException> errors = runner.L();
				// Only the first collected error is thrown.
				if (errors.NF() > 0)
				{
					throw errors.FT(0);
				}
			}
			catch (Exception ex)
			{
				if (ex is SoapFaultException)
				{
					throw (SoapFaultException)ex;
				}
				throw new SoapFaultException("500", DataUtils.vg(ex));
			}
		}

		// Creates the query job and returns its ID.
		private string CreateJob(HttpRequestBuilder request, JobRequest jobRequest, BatchInfo jobInfo)
		{
			bool queryAll = SoapRequestBase.IsArchived(context.xa(), (OrderSource)context.DZ("query"));
			string operation = queryAll ? "queryAll" : "query";
			JsonBuilder body = new JsonBuilder();
			body.L("/json/operation", operation, JsonFormat<JsonToken>.C);
			body.L("/json/query", context.Dx("query"), JsonFormat<JsonToken>.C);
			ResponseStreamer streamer = SoapRequestBase.CreateWriter(request, (IResponseSource)jobRequest, context);
			streamer.SetBody(body.ToString());
			streamer.SendPost();
			return jobInfo.GetId();
		}

		// Polls the job until it is complete, failed or the timeout has expired.
		private void WaitForJob(HttpRequestBuilder request, JobRequest jobRequest, BatchInfo jobInfo, string id, int pollingInterval, long timeout)
		{
			// The uppercase starting value skips the abort and failure checks on the first pass.
			// BatchInfo lowercases every state read afterwards, which is why the comparisons are
			// lowercase.
			string state = "UNKNOWN";
			request.ce(jobsUrl + "/" + id);
			long start = DateFormatter.p().U();
			// A null state also ends the loop.
			while (state != null && !state.Equals("jobcomplete"))
			{
				if (DateFormatter.p().U() - start > timeout)
				{
					// Only a job still inprogress or uploadcomplete is aborted with PATCH before
					// the timeout exception is thrown.
					if ("inprogress".Equals(state) || "uploadcomplete".Equals(state))
					{
						if (logger != null)
						{
							logger.N(2, LogCategory.Q, "Abort job with jobId=" + id, new object[0]);
						}
						CloseJob(id, true);
					}
					throw ErrorMessages.CreateException("QueryException", "Bulk query timeout expired.", new object[0]);
				}
				if (state.Equals("aborted") || state.Equals("failed"))
				{
					throw ErrorMessages.CreateException("500", DataUtils.TT("Query failed with state: [{0}]", state), new object[0]);
				}
				Wait(pollingInterval);
				jobRequest.Z();
				SoapRequestBase.CreateWriter(request, (IResponseSource)jobRequest, context).SendGet();
				state = jobInfo.GetState();
			}
		}

		// Aborts the job, or deletes it when abort is false.
		private void CloseJob(string id, bool abort)
		{
			HttpRequestBuilder request = CreateRequest(jobsUrl + "/" + id);
			string body = null;
			if (abort)
			{
				JsonBuilder json = new JsonBuilder();
				json.L("/json/state", "Aborted", JsonFormat<JsonToken>.C);
				body = json.ToString();
			}
			ResponseStreamer streamer = SoapRequestBase.CreateWriter(request, (IResponseSource)null, context);
			streamer.SetBody(body);
			if (abort)
			{
				streamer.SendPatch();
			}
			else
			{
				streamer.SendDelete();
			}
		}

		/// <summary>
		/// Never goes below 0, and stores 0 when no count exists yet.
		/// </summary>
		private int DecrementResultCount()
		{
			int count = 0;
			object value = QueryMetadata.uI(QueryMetadata.Ak(context), "resultCount");
			if (value != null)
			{
				count = Math.Max((int)value - 1, 0);
			}
			QueryMetadata.LC(QueryMetadata.Ak(context), "resultCount", (object)count);
			return count;
		}

		private void AddResultCount(int added)
		{
			// A missing value starts at 1, which the decrement in Execute's finally block then
			// cancels out.
			int count = 1;
			object value = QueryMetadata.uI(QueryMetadata.Ak(context), "resultCount");
			if (value != null)
			{
				count = (int)value;
			}
			QueryMetadata.LC(QueryMetadata.Ak(context), "resultCount", (object)(count + added));
		}

		private void Wait(int milliseconds)
		{
			long endTime = Clock.m() + milliseconds;
			while (Clock.m() < endTime)
			{
				DataUtils.r((object)this, 50, true);
			}
		}

		private string BuildJobsUrl(double apiVersion)
		{
			string serverUrl = context.Dx("serverurl");
			// Keeps the server URL up to /Soap/ and formats the version with one decimal, so 62
			// becomes .../data/v62.0/jobs/query.
			string baseUrl = StringHelper.J(serverUrl, 0, serverUrl.IndexOf("/Soap/"));
			return DataUtils.TS("{0}/data/{1}/jobs/query", new string[] { baseUrl, "v" + string.Format(CultureInfo.InvariantCulture, "{0:f1}", apiVersion) });
		}

		private HttpRequestBuilder CreateRequest(string url)
		{
			HttpRequestBuilder request = new HttpRequestBuilder(context.xa(), logger);
			request.z("NONE");
			request.ce(url);
			request.ON("application/json");
			request.e("application/json");
			request.Oq("Bearer " + SoapRequestBase.GetSessionId(context));
			return request;
		}

		public static string BuildResultKey(string resultType, string jobId, string locator)
		{
			return resultType + "|" + jobId + "|" + locator;
		}

		public string GetNextPageKey()
		{
			return null;
		}
	}
}
