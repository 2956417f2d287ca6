/*
 * Lists contact groups from DefaultGroupsUrl, turning optional paging, modified-date and
 * showdeleted values from the RequestContext2 into query parameters before a version 3.0 get. Each
 * optional value is added only when it fails the StringUtil.yv test, so the others leave the URL
 * without that parameter. The reply goes through a new XmlFlattener into ReadFeed in GroupMode
 * with true.
 */
using System;
using QueryEngine;

namespace QueryEngine
{

	internal class ContactGroupListHandler : ContactsFeedParser, ICommand
	{
		private string authToken = "";
		private string response = "";
		public void Process(RequestContext2 oCache)
		{
			string sUrl;
			HeaderCollection oParams;
			string sMaxResults;
			string sStartIndex;
			string sStartModifiedDate;
			string sEndModifiedDate;
			string sSendModifiedDate;
			string sShowDeleted;

			if (StringUtil.a())
			{
				StringUtil.mZ(oCache, null);
			}
			this.settings = oCache;

			this.authToken = this.AuthorizeService(oCache, ContactsFeedParser.ContactsProjection);
			sUrl = ContactsFeedParser.DefaultGroupsUrl;
			oParams = new HeaderCollection();

			sMaxResults = oCache.Qz("maxresults");
			if (!StringUtil.yv(sMaxResults))
			{
				// max-results and start-index are passed through NumberParser.S and concatenated
				// with an empty string so the parameter value is text.
				oParams.C("max-results", "" + NumberParser.S(sMaxResults));
			}

			sStartIndex = oCache.Qz("startindex");
			if (!StringUtil.yv(sStartIndex))
			{
				oParams.C("start-index", "" + NumberParser.S(sStartIndex));
			}

			sStartModifiedDate = oCache.Qz("startmodifieddate");
			if (!StringUtil.yv(sStartModifiedDate))
			{
				try
				{
					// Any exception from ConvertDate is replaced by one naming the original input;
					// updated-max below uses the same handling.
					sSendModifiedDate = this.ConvertDate(sStartModifiedDate);
				}
				catch (Exception excep)
				{
					throw GoogleErrorMessages.CreateError("ContactGroupListException", "The date [{0}] cannot be parsed.", sStartModifiedDate);
				}
				oParams.C("updated-min", sSendModifiedDate);
			}

			sEndModifiedDate = oCache.Qz("endmodifieddate");
			if (!StringUtil.yv(sEndModifiedDate))
			{
				try
				{
					sSendModifiedDate = this.ConvertDate(sEndModifiedDate);
				}
				catch (Exception excep)
				{
					throw GoogleErrorMessages.CreateError("ContactGroupListException", "The date [{0}] cannot be parsed.", sEndModifiedDate);
				}
				oParams.C("updated-max", sSendModifiedDate);
			}

			sShowDeleted = oCache.Qz("showdeleted");
			if (!StringUtil.yv(sShowDeleted))
			{
				// showdeleted goes through NumberParser.X instead, under the same parameter name.
				oParams.C("showdeleted", "" + NumberParser.X(sShowDeleted));
			}

			// AppendQueryParameters joins only the parameters collected above onto the groups URL.
			sUrl = this.AppendQueryParameters(sUrl, oParams);
			this.response = this.SendRequestWithVersion(GoogleServiceClient.GetVerb, null, this.authToken, sUrl, "3.0");

			if (StringUtil.yv(this.response))
			{
				throw GoogleErrorMessages.CreateError("ContactGroupListException", "No results were returned.");
			}

			//Load the elements in the feed into the cache.
			this.Navigator = new XmlFlattener();
			this.Navigator.u(true);
			this.Navigator.GE("CacheContent=true");
			this.Navigator.GR(this.response);

			this.ReadFeed(oCache, ContactsFeedParser.GroupMode, true);

		}
		public string GetContentType()
		{
			return "";
		}
	}
}
