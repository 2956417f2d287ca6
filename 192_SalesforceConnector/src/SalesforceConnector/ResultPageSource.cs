/*
 * Lists the result pages of a bulk query job with a GET on jobs/{id}/resultPages. It parses the
 * JSON with a JobRequest that reads each element of resultChunks and exposes nextRecordsUrl as
 * nextRecords. For each record delivered to ReadResultLinks, it queues a "result" key for the
 * record's resultLink. Once per response, it also queues a "resultPage" key for the next listing,
 * so later Execute calls read the CSV pages and the next list. GetResultCount returns the number
 * of keys queued.
 */
namespace SalesforceConnector
{
	// Reads the result page links of a bulk query job and queues them in the page provider.
	internal sealed class ResultPageSource : ResultSourceBase, IRecordHandler, IResultSource
	{
		private readonly string jobId;
		private readonly IStatementContext context;
		private IPageProvider pageProvider = null;
		private HttpRequestBuilder request = null;
		private int resultCount = 0;
		/// <summary>
		/// Ensures the next listing is queued once per response, however many records report
		/// nextRecords.
		/// </summary>
		private bool nextPageQueued = false;

		public ResultPageSource(IStatementContext context, string jobsUrl, string jobId, string locator)
		{
			this.context = context;
			this.jobId = jobId;
			UrlBuilder url = new UrlBuilder(DataUtils.TS("{0}/{1}/resultPages?", new string[] { jobsUrl, jobId }));
			if (!DataUtils.sg(locator))
			{
				url.e("locator", DataUtils.st(locator));
			}

			try
			{
				request = new HttpRequestBuilder(context.xa(), QueryMetadata.AO(context));
				request.z("NONE");
				request.ce(url.ToString());
				request.ON("application/json");
				request.e("application/json");
				request.Oq("Bearer " + SoapRequestBase.GetSessionId(context));
				pageProvider = (IPageProvider)context.DZ("pageprovider");
			}
			catch (SoapFaultException)
			{
			}
		}

		public void Run()
		{
			PropertyCollection mappings = new PropertyCollection();
			mappings.B("/json/nextRecordsUrl", "nextRecords");
			JobRequest jobRequest = new JobRequest(context);
			jobRequest.H((IRecordHandler)this);
			jobRequest.gb(mappings);
			jobRequest.X("/json/resultChunks");
			ResponseStreamer streamer = new ResponseStreamer(request, (IResponseSource)jobRequest);
			try
			{
				streamer.SendGet();
			}
			finally
			{
				streamer.Close();
			}
		}

		public ObjectList<IResultRow> GetPendingRows()
		{
			return new ObjectList<IResultRow>();
		}

		public void ReadResultLinks(IStatementContext context)
		{
			string locator = GetLocator(context.xo().RP("resultLink"));
			pageProvider.jl(BulkQueryJob.BuildResultKey("result", jobId, locator));
			resultCount++;

			string nextRecords = context.xo().RP("nextRecords");
			if (!nextPageQueued && !DataUtils.sg(nextRecords))
			{
				locator = GetLocator(nextRecords);
				pageProvider.jl(BulkQueryJob.BuildResultKey("resultPage", jobId, locator));
				resultCount++;
				nextPageQueued = true;
			}
		}

		public override int GetResultCount()
		{
			return resultCount;
		}

		private string GetLocator(string url)
		{
			// The +8 skips the text locator=. The value is then cut using the position of the
			// first & after it, or the URL length when there is none.
			int start = url.IndexOf("locator=") + 8;
			int end = StringHelper.H(url, start).IndexOf("&");
			return StringHelper.J(url, start, end > -1 ? end : url.Length);
		}
	}
}
