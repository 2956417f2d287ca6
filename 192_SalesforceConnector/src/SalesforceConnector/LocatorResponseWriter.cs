/*
 * Extends ResponseStreamer for CSV result downloads. Each sforce-locator header that is non-empty
 * and not "null" is queued in the page store as a "result|jobId|locator" key and counted. Body
 * characters can have BOM characters stripped and invalid characters replaced before they reach
 * the content sink. SetJobId and SetPageStore must be called before sending when locators are
 * tracked.
 */
namespace SalesforceConnector
{
	// Streams CSV results and records the locators of the following result pages.
	internal sealed class LocatorResponseWriter : ResponseStreamer
	{
		private readonly bool removeBom;
		private readonly bool replaceInvalidChars;
		private readonly bool trackLocators;
		private string jobId = null;
		private IPageProvider pageStore = null;
		private int resultCount = 0;

		public LocatorResponseWriter(HttpRequestBuilder request, IResponseSource sink, string replacement, bool removeBom, bool replaceInvalidChars, bool trackLocators) : base(request, sink, replacement)
		{
			this.removeBom = removeBom;
			this.replaceInvalidChars = replaceInvalidChars;
			this.trackLocators = trackLocators;
		}

		public void SetJobId(string id)
		{
			jobId = id;
		}

		public void SetPageStore(IPageProvider store)
		{
			this.pageStore = store;
		}

		public int GetResultCount()
		{
			return this.resultCount;
		}

		public override void OnHeader(string name, string value)
		{
			base.OnHeader(name, value);
			// The base handling runs first, so a Content-Type charset is still applied.
			if (trackLocators && DataUtils.AM(name, "sforce-locator") && !DataUtils.sg(value) && !DataUtils.AM(value, "null"))
			{
				this.pageStore.jl(BulkQueryJob.BuildResultKey("result", jobId, value));
				this.resultCount++;
			}
		}

		public override void OnChars(char[] chars, int start, int length)
		{
			if (contentSink != null)
			{
				if (removeBom)
				{
					char[] stripped = SoapRequestBase.StripBomChars(chars, start, length);
					// A new array means characters were removed, so the range is reset to cover
					// all of it.
					if (stripped != chars)
					{
						chars = stripped;
						length = chars.Length;
						start = 0;
					}
				}
				if (replaceInvalidChars)
				{
					// Replacement works in place on the current range.
					SoapRequestBase.ReplaceInvalidChars(chars, start, length);
				}
				contentSink.gj(chars, start, length);
			}
		}
	}
}
