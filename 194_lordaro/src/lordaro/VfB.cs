/*
 * Queries SharePoint sites and webs in one of two modes chosen in wn. When dN.mo holds for the
 * SharePoint URL taken from the input or from a stored SharepointDomain, wn requests sites/root
 * under VfN.g, and Gn stores that row's webUrl, with a trailing slash, as SharepointDomain before
 * handing "dummy" to pageProvider.ni. Otherwise wn builds a search query over the STS_Site and
 * STS_Web content classes, sorted by docid and limited to dzb rows. In that mode Gn maps each
 * row's cells to column names, advances paging and builds an Id. columnNames, hostName and
 * filtersBySiteAndWeb are set during wn and read by the row callbacks, so wn must run first.
 */
namespace lordaro
{
	using System;
	using System.Security;

	using MelmeTroClr;

	internal class VfB : VfU, mH, zJ
	{
		private UAC pageProvider;
		private bool filtersBySiteAndWeb;
		private string hostName;

		/// <summary>
		/// Filled in wn from columns that carry other:realname, keyed by dN.mG of that realname and
		/// valued by dN.mG of the column name; MapCells looks up cell keys passed through dN.mG the
		/// same way.
		/// </summary>
		private AKV<string, string> columnNames;

		private bool sharepointUrlMissing;

		private int rowsRead;

		/// <summary>
		/// Read from the first row whose RowCount yields a positive number; while it is still zero,
		/// rowsRead &gt;= totalRowCount holds for every row TrackPaging sees.
		/// </summary>
		private int totalRowCount;

		public VfB()
		{
			this.columnNames = new AKV<string, string>();
			this.sharepointUrlMissing = false;
			this.rowsRead = 0;
			this.totalRowCount = 0;
		}

		public void wn(VAz context)
		{
			U(context);
			string accessToken = G.BB("SharepointAccessToken");
			if (dN.mo(accessToken) && dzh && dN.mo(G.BB("")))
			{
				throw VpI.t("500", "The SharePointAccessToken or OAuthJWTCert connection property must be specified to query the SharePointSites view and other views if IncludeSharePointSites is set to 'true' when using the CLIENT OAuthGrantType or the AzureServicePrincipalCert AuthScheme.");
			}
			if (new VfV(context, y).M())
			{
				throw VpI.t("500", "A business account is required to retrieve `{0}` data.", "sharepointsites");
			}
			pageProvider = (UAC)dyr.cV("pageprovider");
			if (pageProvider is UVK)
			{
				((UVK)pageProvider).a(true);
			}
			// Pagesize defaults to 500, and zero or negative values are reset to 500; dzb then
			// becomes the rowlimit of each search page.
			dzb = G.RL("Pagesize", 500);
			if (dzb <= 0)
			{
				dzb = 500;
			}
			string sharepointUrl = dN.Mc(y.of("SharepointURL"), (string)Jf.UT(Jf.UX(context), "SharepointDomain"));
			this.sharepointUrlMissing = dN.mo(sharepointUrl);
			string url;
			string repeatElementXPath;
			string nextDocId = null;
			string next = y.of("rows@next");
			// The "dummy" marker that Gn gives pageProvider.ni after discovery is not taken as a
			// doc id here.
			if (!dN.mo(next) && !dN.Md(next, "dummy"))
			{
				nextDocId = y.of("rows@next");
			}
			if (this.sharepointUrlMissing)
			{
				url = VfN.g + "sites/root";
				repeatElementXPath = "/json";
			}
			else
			{
				hostName = dN.Rc(sharepointUrl);
				// sharepointUrl must end in "/" for this concatenation to form a valid path; Gn
				// appends one to a discovered webUrl for that reason.
				url = sharepointUrl + "_api/search/query" + Jf.z(BuildQueryParameters(nextDocId));
				if (dN.mo(accessToken))
				{
					Yp siteUri = VfU.a(sharepointUrl);
					accessToken = p(G.BB("AzureTenant"), siteUri.Y() + "://" + siteUri.g() + "/" + (dzh ? ".default" : "AllSites.Read"), true);
				}
				y.JT("token", accessToken);
				repeatElementXPath = "/json/PrimaryQueryResult/RelevantResults/Table/Rows";
				AUf[] columns = B.g();
				foreach (AUf column in columns)
				{
					string realName = column.yH("other:realname");
					if (!dN.mo(realName))
					{
						columnNames.g(dN.mG(realName), dN.mG(column.I()));
					}
				}
				y.JT("elementname#", "RowCount");
				y.JT("elementpath#", "/json/PrimaryQueryResult/RelevantResults/RowCount");
			}
			y.JT("url", url);
			y.JT("repeatElementXPath", repeatElementXPath);
			y.JT("usevectoritem", "true");
			y.JT("requesttype", "GET");
			try
			{
				dyr.mD(new Vpe(), y, this);
			}
			catch (gO ex)
			{
				string message = dN.XE(ex);
				if (dN.LT(message, "[accessDenied] Access denied", true))
				{
					throw VpI.t("500", "Access denied. When the \"IncludeSharepointSites\" property is set to TRUE, your OAuth APP requires the \"Site.Read.All\" permission to be activated!");
				}
			}
		}

		/// <summary>
		/// querytext comes from BuildQueryText plus an "indexdocid&gt;" clause when resuming,
		/// sorted by docid ascending, and SiteId and WebId are added to the selected columns when
		/// absent so BuildSiteId can read them. Example: nextDocId "120" adds " indexdocid&gt;120",
		/// so the page starts after doc 120 in docid order.
		/// </summary>
		private USz<Yf> BuildQueryParameters(string nextDocId)
		{
			S.qi(true);
			USz<Yf> parameters = new USz<Yf>();
			string text = (dN.mo(nextDocId) ? "" : " indexdocid>" + nextDocId);
			string queryText = BuildQueryText(S.O(), text);
			USz<string> selectedColumns = S.M();
			if (!selectedColumns.Contains("SiteId"))
			{
				selectedColumns.Add("SiteId");
			}
			if (!selectedColumns.Contains("WebId"))
			{
				selectedColumns.Add("WebId");
			}
			string selectProperties = dN.UG(",", dN.Xn(selectedColumns));
			parameters.Add(new Yf("querytext", "'" + queryText + "'"));
			parameters.Add(new Yf("sortlist", "'[docid]:ascending'"));
			parameters.Add(new Yf("rowlimit", dzb + ""));
			parameters.Add(new Yf("selectproperties", "'" + selectProperties + "'"));
			parameters.Add(new Yf("trimduplicates", "false"));
			return parameters;
		}

		/// <summary>
		/// Starts with both content classes, then the resume clause, then one term per criteria key
		/// made of B.Ru(key, "other:realname"), a colon and the value, e.g. "contentclass:STS_Site
		/// contentclass:STS_Web indexdocid&gt;120 NAME:VALUE". filtersBySiteAndWeb becomes true
		/// only when both webid and siteid are criteria.
		/// </summary>
		private string BuildQueryText(VgJ criteria, string text)
		{
			VSg builder = new VSg();
			filtersBySiteAndWeb = criteria.ContainsKey((object)"webid") && criteria.ContainsKey((object)"siteid");
			builder.oo("contentclass:STS_Site contentclass:STS_Web");
			if (!dN.mo(text))
			{
				builder.oo(" ").oo(text);
			}
			string[] keys = dN.h(criteria, true);
			foreach (string key in keys)
			{
				string value = ((VJO)criteria.oo(key)).e();
				builder.oo(" ").oo(B.Ru(key, "other:realname")).oo(":")
					.oo(value);
			}
			return builder.ToString();
		}

		public void Gn(VId row)
		{
			if (!sharepointUrlMissing)
			{
				MapCells(row);
				TrackPaging(row);
				string siteId = BuildSiteId(row);
				// dyr.Vw runs only for a site id not yet marked "pushed" through Jf.UU, so a
				// repeated site and web pair yields one output row.
				if (!dN.Md((string)Jf.UT(Jf.Ul(dyr), siteId), "pushed"))
				{
					dyr.Vw();
					Jf.UU(Jf.Ul(dyr), siteId, "pushed");
				}
				return;
			}
			string text = row.of("webUrl");
			if (dN.mo(text))
			{
				throw VpI.t("500", "Could not find the base URL of your SharePoint server. Please specify it via the SharepointURL connection property.");
			}
			if (!dN.Lu(text, "/", true))
			{
				text += "/";
			}
			Jf.UU(Jf.UX(dyr), "SharepointDomain", text);
			pageProvider.ni("dummy");
		}

		/// <summary>
		/// Joins hostName, siteid and WebId with commas, skipping parts for which dN.mo holds; host
		/// h, siteid s and WebId w give "h,s,w", which is written to Id and used for de-duplication
		/// in Gn.
		/// </summary>
		private string BuildSiteId(VId row)
		{
			string text = hostName;
			if (!dN.mo(row.of("siteid")))
			{
				text = text + "," + row.of("siteid");
			}
			if (!dN.mo(row.of("WebId")))
			{
				text = text + "," + row.of("WebId");
			}
			row.JT("Id", text);
			return text;
		}

		/// <summary>
		/// Each call counts one row; once rowsRead reaches totalRowCount, that row's DocId goes to
		/// pageProvider.ni, matching the indexdocid&gt; clause of the next query. Example: RowCount
		/// 500 passes the DocId of the 500th row. With both siteid and webid criteria no DocId is
		/// ever passed.
		/// </summary>
		private void TrackPaging(VId row)
		{
			rowsRead++;
			if (totalRowCount <= 0)
			{
				totalRowCount = dN.Mr(row.of("RowCount"), 0);
			}
			if (!filtersBySiteAndWeb && rowsRead >= totalRowCount)
			{
				pageProvider.ni(row.of("DocId"));
			}
		}

		/// <summary>
		/// Walks cells_0_key, cells_1_key and onward until the first key for which dN.mo holds,
		/// copying each cells_N_value to the column that columnNames maps the key to; keys not in
		/// columnNames are skipped.
		/// </summary>
		private void MapCells(VId row)
		{
			int num = 0;
			string keyFormat = "cells_{0}_key";
			string valueFormat = "cells_{0}_value";
			while (!dN.mo(row.of(dN.TK(keyFormat, num + ""))))
			{
				string key = dN.mG(row.of(dN.TK(keyFormat, num + "")));
				string value = row.of(dN.TK(valueFormat, num + ""));
				if (columnNames.ContainsKey(key))
				{
					row.JT(columnNames.d(key), value);
				}
				num++;
			}
		}

		public string wm()
		{
			return null;
		}
	}
}
