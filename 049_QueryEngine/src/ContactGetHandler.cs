/*
 * Fetches a single contact from the URL in the selflink value, loads the reply into a new
 * XmlFlattener on Navigator and hands it to ReadFeed in ContactMode. Authorization runs first, so
 * AuthorizeService is called even when selflink is then rejected with a TimeParseException.
 */
using QueryEngine;

namespace QueryEngine
{
	internal class ContactGetHandler : ContactsFeedParser, ICommand
	{
		private string authToken = "";
		private string response = "";
		public void Process(RequestContext2 oCache)
		{
			if (StringUtil.a())
			{
				StringUtil.mZ(oCache, null);
			}
			this.settings = oCache;
			this.authToken = this.AuthorizeService(oCache, ContactsFeedParser.ContactsProjection);

			string sSelfLink = oCache.Qz("selflink");
			if (StringUtil.yv(sSelfLink))
			{
				throw new TimeParseException("SelfLink Parameter must be specified");
			}
			this.response = this.SendRequestWithVersion(GoogleServiceClient.GetVerb, null, this.authToken, sSelfLink, "3.0");

			//If the response is empty then there were no results returned.
			if (StringUtil.yv(this.response))
			{
				throw GoogleErrorMessages.CreateError("ContactGetException", "No results were returned.");
			}

			//Load the elements in the feed into the cache.
			this.Navigator = new XmlFlattener();
			this.Navigator.u(true);
			this.Navigator.GE("CacheContent=true");
			this.Navigator.GR(this.response);

			// The third argument is false here, against true in the group list handler's call to
			// the same ReadFeed.
			this.ReadFeed(oCache, ContactsFeedParser.ContactMode, false);

		}
		public string GetContentType()
		{
			return "";
		}
	}
}
