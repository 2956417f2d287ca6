/*
 * Downloads one CSV result page of a bulk query job with a GET on jobs/{id}/results, streaming it
 * through a LocatorResponseWriter into a BatchFileWriter. In Results mode, the URL carries
 * maxRecords and the writer queues the page named by the sforce-locator header. In ResultPages
 * mode, locator tracking is off, and the pages are listed by ResultPageSource instead.
 * GetResultCount reports how many keys the writer queued.
 */
using System;

namespace SalesforceConnector
{
	// Downloads the CSV results of a bulk query job.
	internal sealed class CsvResultSource : ResultSourceBase, IResultSource
	{
		private readonly string jobId;
		private readonly IStatementContext context;
		private HttpRequestBuilder request;
		private int resultCount = 0;
		private bool trackLocators = true;

		public CsvResultSource(IStatementContext context, string jobsUrl, string jobId, string locator, int pageSize, ResultMode mode)
		{
			this.context = context;
			this.jobId = jobId;
			UrlBuilder url = new UrlBuilder(DataUtils.TS("{0}/{1}/results?", new string[] { jobsUrl, jobId }));
			if (pageSize > 0 && mode == ResultMode.Results)
			{
				url.e("maxRecords", DataUtils.so(pageSize));
			}
			if (!DataUtils.sg(locator))
			{
				url.e("locator", DataUtils.st(locator));
			}
			if (mode == ResultMode.ResultPages)
			{
				trackLocators = false;
			}

			// An exception while building the request is caught and ignored here.
			try
			{
				request = new HttpRequestBuilder(context.xa(), QueryMetadata.AO(context));
				request.z("NONE");
				request.ce(url.ToString());
				request.ON("text/csv");
				request.Oq("Bearer " + SoapRequestBase.GetSessionId(context));
			}
			catch (Exception)
			{
			}
		}

		public void Run()
		{
			bool removeBom = SoapRequestBase.GetRemoveBom(context);
			bool removePrivateChar = SoapRequestBase.GetRemovePrivateChar(context);
			string replacement = SoapRequestBase.GetDecoderReplacement(context);
			LocatorResponseWriter writer = new LocatorResponseWriter(request, new BatchFileWriter((IHttpTransport)new HttpTransport(context)), replacement, removeBom, removePrivateChar, trackLocators);
			writer.SetJobId(jobId);
			writer.SetPageStore((IPageProvider)context.DZ("pageprovider"));
			try
			{
				writer.SendGet();
			}
			finally
			{
				// Close runs even when the GET throws, and the count is read only after it.
				writer.Close();
			}
			resultCount = writer.GetResultCount();
		}

		public ObjectList<IResultRow> GetPendingRows()
		{
			return new ObjectList<IResultRow>();
		}

		public override int GetResultCount()
		{
			return resultCount;
		}
	}
}
