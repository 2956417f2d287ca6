/*
 * Runs a paged user search against the Twitter v1.1 users/search endpoint. SearchUsers requires
 * searchterms and sends it as q, along with a page number and a fixed per_page of 20. It also
 * works out the following page number before K is called. When K returns true, the response goes
 * to s with this instance as the handler. uD then stamps that precomputed number on every record
 * as nextpage and calls Ex.
 */
using System;

namespace rto150g
{
	internal class EBV : Eft, mO, Bi
	{
		/// <summary>
		/// Overwritten from nextpagetoken at the start of every SearchUsers call, so uD never
		/// writes this initial "1".
		/// </summary>
		private string nextPage = "1";

		public void uA(Enf context)
		{
			this.Y = context;
			Elp connection = new Elp(this.Y.Ek());
			try
			{
				this.SearchUsers(connection);
			}
			catch (Exception ex)
			{
				throw new EKf(EKj.XT(ex));
			}
			finally
			{
				bool flag = !connection.M();
				if (flag)
				{
					connection.j();
				}
			}
		}

		private void SearchUsers(Elp connection)
		{
			this.s();
			string uri = "https://api.twitter.com/1.1/users/search.json";
			// May be empty. Both the page choice and the increment below branch on whether a token
			// was supplied.
			this.nextPage = this.Y.Er("nextpagetoken");
			string searchTerms = this.Y.Er("searchterms");
			bool flag = !EKj.yU(searchTerms);
			if (!flag)
			{
				throw EBA.B("User Search", "SearchTerms must be specified.", new object[0]);
			}
			EVn parameters = new EVn();
			flag = !EKj.yU(this.Y.Er("searchterms"));
			if (flag)
			{
				parameters.O("q", this.Y.Er("searchterms"));
			}
			flag = !EKj.yU(this.Y.Er("include_entities"));
			if (flag)
			{
				parameters.O("include_entities", this.Y.Er("include_entities"));
			}
			// A token takes precedence: when both nextpagetoken and page are given, only the token
			// is sent as page.
			flag = !EKj.yU(this.nextPage);
			if (flag)
			{
				parameters.O("page", this.nextPage);
			}
			else
			{
				flag = !EKj.yU(this.Y.Er("page"));
				if (flag)
				{
					parameters.O("page", this.Y.Er("page"));
				}
			}
			// Fixed at 20 regardless of inputs, which matches the 20 results per page stated in
			// HV.
			parameters.O("per_page", "20");
			// No token gives the page input plus one, or "2" without one, and token "3" gives "4". A
			// non-numeric token makes int.Parse throw FormatException, which uA rethrows as EKf.
			flag = !EKj.yU(this.nextPage);
			if (!flag)
			{
				int page;
				this.nextPage = int.TryParse(this.Y.Er("page"), out page) && page > 0 ? (page + 1) + "" : "2";
			}
			else
			{
				this.nextPage = int.Parse(this.nextPage) + 1 + "";
			}
			flag = !this.K(connection, "GET", uri, parameters);
			if (!flag)
			{
				this.s(connection.n(), "/json", this);
			}
		}

		public string HV()
		{
			EVB builder = new EVB();
			builder.xb("<rsb:info desc='Searches user accounts with a given query. Returns up to 1000 results, 20 results per page.'>");
			builder.xb(Eft.cfo);
			builder.xb("<input name='searchterms' desc='The query to use when searching.' required='true' />");
			builder.xb("<input name='page' desc='Specifies the page of results to retrieve. For instance, 3.' />");
			builder.xb("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use page.' />");
			builder.xb("<input name='include_entities' desc='When set to true, each tweet will include a node called \"entities,\". This node offers a variety of metadata about the tweet in a discreet structure, including: user_mentions, urls, and hashtags.' values='true,false' default='false' />");
			builder.xb(Eft.W);
			builder.xb(Eft.y(""));
			builder.xb("</rsb:info>");
			string result = builder.ToString();
			return result;
		}

		public void uD(Enf context)
		{
			// Every record of one response gets the same value, because nextPage was set before
			// the request was made.
			context.EH().SetAttr("nextpage", this.nextPage);
			context.Ex();
		}
	}
}
