/*
 * Searches tweets through Twitter's search/tweets endpoint. uA keeps its argument in Y, builds an
 * Elp from Y.Ek() and runs SearchStatuses. SearchStatuses reads every input into a local up front
 * and adds each one under its Twitter parameter name. It fixes count at 100 and sends a GET
 * through K. When K returns true, the response stream, the path "/json/statuses" and this object
 * go to s. uD derives a row's nextpage from the row's id.
 */
using System;

namespace rto150g
{
	internal class TwitterSearchStatusesFunction : Eft, mO, Bi
	{
		public void uA(Enf A_1)
		{
			Y = A_1;
			Elp odbcConnection = new Elp(Y.Ek());
			try
			{
				SearchStatuses(odbcConnection);
			}
			catch (Exception ex)
			{
				// Every exception from SearchStatuses leaves as EKf built from EKj.XT(ex) alone.
				throw new EKf(EKj.XT(ex));
			}
			finally
			{
				// The finally block runs on every path, so the M() check and the possible j() call
				// happen even after a failure.
				bool flag = odbcConnection.M();
				if (!flag)
				{
					odbcConnection.j();
				}
			}
		}

		private void SearchStatuses(Elp A_1)
		{
			// j is called with "searchterms", the one input HV marks as required, before s() and
			// before any value is read.
			j("searchterms");
			s();
			string searchTerms = Y.Er("searchterms");
			string includeEntities = Y.Er("include_entities");
			string minId = Y.Er("min_id");
			string maxId = Y.Er("max_id");
			string until = Y.Er("until");
			string geocode = Y.Er("geocode");
			string showUser = Y.Er("show_user");
			string resultType = Y.Er("result_type");
			string locale = Y.Er("locale");
			string lang = Y.Er("lang");
			string text = "https://api.twitter.com/1.1/search/tweets.json";
			EVn interfaceAuthQueryParams = new EVn();
			// Each optional input is sent only when EKj.yU reports false for it, and its value is
			// passed unchanged. So include_entities here goes through with any value, not only
			// "true".
			if (!EKj.yU(searchTerms))
			{
				interfaceAuthQueryParams.O("q", searchTerms);
			}
			if (!EKj.yU(includeEntities))
			{
				interfaceAuthQueryParams.O("include_entities", includeEntities);
			}
			// min_id is sent under Twitter's since_id name.
			if (!EKj.yU(minId))
			{
				interfaceAuthQueryParams.O("since_id", minId);
			}
			// nextpagetoken takes precedence over max_id: with nextpagetoken "900" and max_id
			// "1000", the request carries max_id=900.
			if (!EKj.yU(Y.Er("nextpagetoken")))
			{
				interfaceAuthQueryParams.O("max_id", Y.Er("nextpagetoken"));
			}
			else if (!EKj.yU(maxId))
			{
				interfaceAuthQueryParams.O("max_id", maxId);
			}
			if (!EKj.yU(until))
			{
				interfaceAuthQueryParams.O("until", until);
			}
			if (!EKj.yU(geocode))
			{
				interfaceAuthQueryParams.O("geocode", geocode);
			}
			if (!EKj.yU(showUser))
			{
				interfaceAuthQueryParams.O("show_user", showUser);
			}
			if (!EKj.yU(resultType))
			{
				interfaceAuthQueryParams.O("result_type", resultType);
			}
			if (!EKj.yU(locale))
			{
				interfaceAuthQueryParams.O("locale", locale);
			}
			if (!EKj.yU(lang))
			{
				interfaceAuthQueryParams.O("lang", lang);
			}
			// count is always 100, whatever the inputs contain.
			interfaceAuthQueryParams.O("count", "100");
			if (K(A_1, "GET", text, interfaceAuthQueryParams))
			{
				uX stream = A_1.n();
				// The path points at the statuses array instead of the JSON root used by the
				// timeline classes, because the tweets sit under that node in search results.
				s(stream, "/json/statuses", this);
			}
		}

		public string HV()
		{
			EVB eVB = new EVB();
			eVB.xb("<rsb:info desc='Searches for status messages.'>");
			eVB.xb(Eft.cfo);
			eVB.xb("<input name='searchterms' desc='The query you need to search.' required='true' />");
			eVB.xb("<input name='include_entities' desc='Whether or not to include entries.' values='true,false'/>");
			eVB.xb("<input name='max_id' desc='Returns results with an ID less than (that is, older than) the specified ID.' />");
			eVB.xb("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use max_id.' />");
			eVB.xb("<input name='min_id' desc='Returns results with an ID greater than (that is, more recent than) the specified ID.' />");
			eVB.xb("<input name='geocode' desc='Returns tweets by users located within a given radius of the given latitude/longitude. The location is preferentially taking from the Geotagging API, but will fall back to their Twitter profile. The parameter value is specified by \"latitude,longitude,radius\", where radius units must be specified as either \"mi\" (miles) or \"km\" (kilometers). E.g. 37.781157,-122.398720,1mi' />");
			eVB.xb("<input name='result_type' desc='Specifies what type of search results you would prefer to receive. The current default is \"mixed.\" Valid values include:    * mixed: Include both popular and real time results in the response.  *recent: return only the most recent results in the response  * popular: return only the most popular results in the response.' default='mixed' values='mixed,recent,popular' />");
			eVB.xb("<input name='show_user' desc='When true, prepends : to the beginning of the tweet. This is useful for readers that do not display Atom&apos;s author field. The default is false.' default='false' values='true,false' />");
			eVB.xb("<input name='until' desc='Returns tweets generated before the given date. Date should be formatted as YYYY-MM-DD.' />");
			eVB.xb("<input name='locale' desc='Specify the language of the query you are sending (only ja is currently effective). This is intended for language-specific clients and the default should work in the majority of cases.' />");
			eVB.xb("<input name='lang' desc='Specify the iso language code of the intended results. For example: en, fr, sp.' />");
			eVB.xb(Eft.W);
			eVB.xb(Eft.w(""));
			eVB.xb(Eft.n(""));
			eVB.xb(Eft.y("from_user_"));
			eVB.xb(Eft.T);
			eVB.xb("</rsb:info>");
			return eVB.ToString();
		}

		public void uD(Enf A_1)
		{
			// max_id is inclusive on Twitter, so the row's id minus one keeps the next page from
			// repeating this row. If EKj.c yields 500 for the id, nextpage is "499".
			A_1.EH().SetAttr("nextpage", EKj.c(A_1.EH().GetAttr("id"), 0L) - 1L + "");
			A_1.Ex();
		}
	}
}
