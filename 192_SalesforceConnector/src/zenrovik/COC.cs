/*
 * Holds one Salesforce session id and request options and turns a URL into a prepared request. p
 * sets the URL and, only when one is given, the content type. It adds the X-SFDC-Session header
 * and, when PK chunking is on, the Sforce-Enable-PKChunking header, then wraps the request with
 * requestOption.
 */
namespace zenrovik
{
	internal sealed class COC
	{
		private string sessionId;

		private bool requestOption;

		private bool pkChunkingEnabled;

		private string pkChunkingHeader;

		public COC(string sessionId, bool requestOption, bool pkChunkingEnabled, string chunkSize)
		{
			this.sessionId = sessionId;
			this.requestOption = requestOption;
			this.pkChunkingEnabled = pkChunkingEnabled;
			// Built once, so every request from p sends the same chunkSize text.
			this.pkChunkingHeader = "chunkSize=" + fb.ha(chunkSize, "100000");
		}

		public bool i()
		{
			bool result = this.pkChunkingEnabled;
			return result;
		}

		public Xg p(string url, string contentType, XVs settings)
		{
			Cw request = new Cw(settings);
			request.Xn(url);
			if (!fb.hL(contentType))
			{
				request.nB(contentType);
			}
			request.e("X-SFDC-Session", this.sessionId);
			if (this.pkChunkingEnabled)
			{
				request.e("Sforce-Enable-PKChunking", this.pkChunkingHeader);
			}
			Xg result = new Xg(request, this.requestOption);
			return result;
		}
	}
}
