/*
 * Lists SharePoint sites and webs as rows, in one of two modes chosen by whether a SharePoint URL
 * is known, either from the request or from an earlier run stored in the connection store. Without
 * one, a single Graph call to the root site saves its web URL as SharepointDomain and sets a
 * "dummy" next-page token, which GetData later treats as no paging position. With one, it sends a
 * SharePoint search query that is sorted and paged by document id. Push maps each result's cells
 * onto columns, builds a composite Id and pushes each Id once per query. UpdatePaging sets the
 * next token to a DocId once the reported RowCount is reached.
 */
using System;

namespace EvdeFen.Raldebex.ExcelOnline {
	internal class SharePointSitesProvider : ExcelOnlineProviderBase, IPageProvider, IChunkCallback {
		private IPageState pageState;
		/// <summary>
		/// Set by BuildQueryText when the criteria hold both webid and siteid; UpdatePaging then
		/// never sets a next-page token, so only one page is read.
		/// </summary>
		private bool filteredBySiteAndWeb;
		private string sharePointHost;
		/// <summary>
		/// Maps each lower-cased search property name (a column's OTHER:REALNAME) to its
		/// lower-cased column name, for MapCells.
		/// </summary>
		private LinkedHashMap<string, string> columnMap = new LinkedHashMap<string, string>();
		private bool discoverDomain = false;
		/// <summary>
		/// Rows seen by UpdatePaging on this instance, compared against totalRows.
		/// </summary>
		private int pushedCount = 0;
		private int totalRows = 0;

		public void GetData(QueryEngine context) {
			Initialize(context);
			// Client-credential flows ask for the .default scope instead of AllSites.Read, so
			// without a token they need the certificate checked below.
			bool clientCredentials = StringUtility.AreEqual(settings.Get("oauthgranttype"), "CLIENT") || StringUtility.AreEqual(settings.Get(""), "azureServicePrincipal");
			string token = settings.Get(GraphConstants.SharePointAccessToken);
			if (String.IsNullOrEmpty(token) && clientCredentials && String.IsNullOrEmpty(settings.Get(""))) {
				throw ProviderErrors.Create("500", "The SharePointAccessToken or OAuthJWTCert connection property must be specified to query the SharePointSites view and other views if IncludeSharePointSites is set to 'true' when using the CLIENT OAuthGrantType or the AzureServicePrincipal AuthScheme.", new object[0]);
			}
			// Push and UpdatePaging set next-page tokens through this state.
			pageState = (IPageState)engine.Get("pageprovider");
			if (pageState is SharedPageState) {
				((SharedPageState)pageState).SetActive(true);
			}
			PageSize = settings.GetInt("Pagesize", 500);
			if (PageSize <= 0) {
				PageSize = 500;
			}
			// A URL on the request wins over the domain that an earlier discovery pass saved in
			// the connection store.
			string sharePointUrl = StringUtility.Coalesce(request.GetString(GraphConstants.SharePointUrl), (string)ProviderHelper.GetValue(ProviderHelper.GetConnectionStore(context), "SharepointDomain"));
			DynamicList<string> urlParts = new DynamicList<string>();
			if (!String.IsNullOrEmpty(sharePointUrl)) {
				urlParts = SplitUrl(sharePointUrl);
			}
			discoverDomain = String.IsNullOrEmpty(sharePointUrl);
			string url = null;
			string repeatXPath = null;
			string lastDocId = null;
			string rowsNext = request.GetString("rows@next");
			// "dummy" only marks that discovery ran, so it is never used as a DocId boundary.
			if (!String.IsNullOrEmpty(rowsNext) && !StringUtility.AreEqual(rowsNext, "dummy")) {
				lastDocId = request.GetString("rows@next");
			}
			if (discoverDomain) {
				url = GraphConstants.BaseUrl + "sites/root";
				repeatXPath = "/json";
			} else {
				sharePointHost = StringUtility.GetHost(sharePointUrl);
				url = sharePointUrl + "_api/search/query" + ProviderHelper.ToQueryString(BuildSearchParameters(lastDocId));
				if (String.IsNullOrEmpty(token)) {
					// The scope is the first two parts returned by SplitUrl, then "/" and the
					// scope name.
					token = GetAccessToken(settings.Get("AzureTenant"), urlParts.Get(0) + urlParts.Get(1) + "/" + (clientCredentials ? ".default" : "AllSites.Read"), true);
				}
				request.Put("token", token);
				repeatXPath = "/json/PrimaryQueryResult/RelevantResults/Table/Rows";
				foreach (ColumnInfo column in columns.GetColumns()) {
					string realName = column.GetProperty("OTHER:REALNAME");
					if (!String.IsNullOrEmpty(realName)) {
						columnMap.Put(StringUtility.ToLower(realName), StringUtility.ToLower(column.GetName()));
					}
				}
				// Maps the result set's RowCount onto every row, so UpdatePaging can tell when the
				// page is used up.
				request.Put("elementname#", "RowCount");
				request.Put("elementpath#", "/json/PrimaryQueryResult/RelevantResults/RowCount");
			}
			request.Put("url", url);
			request.Put("repeatElementXPath", repeatXPath);
			request.Put("usevectoritem", "true");
			request.Put("requesttype", "GET");
			try {
				engine.Execute(new RawPageProvider(), request, this);
			} catch (ProviderException ex) {
				string exMsg = StringUtility.GetMessage(ex);
				// Only an access-denied message is turned into the permission error.
				if (StringUtility.Contains(exMsg, "[accessDenied] Access denied", true)) {
					throw ProviderErrors.Create("500", "Access denied. When the \"IncludeSharepointSites\" property is set to TRUE, your OAuth APP requires the \"Site.Read.All\" permission to be activated!", new object[0]);
				}
			}
		}

		private DynamicList<QueryParameter> BuildSearchParameters(string lastDocId) {
			// Criteria are marked handled because BuildQueryText turns each of them into a search
			// term.
			parsedQuery.SetCriteriaHandled(true);
			DynamicList<QueryParameter> parameters = new DynamicList<QueryParameter>();
			// With lastDocId "1234" this gives " indexdocid>1234", and with the ascending docid
			// sort the next page starts after the last row already read.
			string docFilter = String.IsNullOrEmpty(lastDocId) ? "" : " indexdocid>" + lastDocId;
			string queryText = BuildQueryText(parsedQuery.GetCriteria(), docFilter);
			DynamicList<string> selectedColumns = parsedQuery.GetSelectedColumns();
			// SiteId and WebId are always requested because SetSiteId builds the row Id from them.
			if (!selectedColumns.Contains("SiteId")) {
				selectedColumns.Add("SiteId");
			}
			if (!selectedColumns.Contains("WebId")) {
				selectedColumns.Add("WebId");
			}
			string selectProperties = StringUtility.Join(",", StringUtility.ToArray(selectedColumns));
			parameters.Add(new QueryParameter("querytext", "'" + queryText + "'"));
			parameters.Add(new QueryParameter("sortlist", "'[docid]:ascending'"));
			parameters.Add(new QueryParameter("rowlimit", "" + PageSize));
			parameters.Add(new QueryParameter("selectproperties", "'" + selectProperties + "'"));
			// Duplicate trimming is turned off; repeated Ids are dropped in Push instead.
			parameters.Add(new QueryParameter("trimduplicates", "false"));
			return parameters;
		}

		private string BuildQueryText(DynamicTable criteria, string docFilter) {
			TextBuilder sb = new TextBuilder();
			filteredBySiteAndWeb = criteria.ContainsKey("webid") && criteria.ContainsKey("siteid");
			sb.Append("contentclass:STS_Site contentclass:STS_Web");
			if (!String.IsNullOrEmpty(docFilter)) {
				sb.Append(" ").Append(docFilter);
			}
			// For a criterion siteid='abc' whose real name is SiteId, on a later page, the text
			// becomes "contentclass:STS_Site contentclass:STS_Web indexdocid>1234 SiteId:abc".
			string[] keys = StringUtility.GetKeys(criteria, true);
			foreach (string key in keys) {
				string value = (string)criteria.Get(key);
				sb.Append(" ").Append(columns.GetColumnProperty(key, "OTHER:REALNAME")).Append(":").Append(value);
			}
			return sb.ToString();
		}

		public void Push(Row r) {
			// In discovery mode the only row is the Graph root site, not a search result.
			if (discoverDomain) {
				string webUrl = r.GetString("webUrl");
				if (String.IsNullOrEmpty(webUrl)) {
					throw ProviderErrors.Create("500", "Could not find the base URL of your SharePoint server. Please specify it via the SharepointURL connection property.", new object[0]);
				}
				// Makes sure the stored domain ends with "/", which the URL building in GetData
				// relies on.
				if (!StringUtility.EndsWith(webUrl, "/", true)) {
					webUrl += "/";
				}
				ProviderHelper.SetValue(ProviderHelper.GetConnectionStore(engine), "SharepointDomain", webUrl);
				pageState.SetNextPageToken("dummy");
			} else {
				MapCells(r);
				UpdatePaging(r);
				string siteId = SetSiteId(r);
				// The query store is keyed by the composite Id, so a site that is returned again
				// on a later page is not pushed twice.
				if (!StringUtility.AreEqual((string)ProviderHelper.GetValue(ProviderHelper.GetQueryStore(engine), siteId), "pushed")) {
					engine.PushRow();
					ProviderHelper.SetValue(ProviderHelper.GetQueryStore(engine), siteId, "pushed");
				}
			}
		}

		private string SetSiteId(Row r) {
			// Host "h", siteid "s" and WebId "w" give "h,s,w"; empty parts are left out, so the Id
			// is just "h" when both ids are missing.
			string siteId = sharePointHost;
			if (!String.IsNullOrEmpty(r.GetString("siteid"))) {
				siteId = siteId + "," + r.GetString("siteid");
			}
			if (!String.IsNullOrEmpty(r.GetString("WebId"))) {
				siteId = siteId + "," + r.GetString("WebId");
			}
			r.Put("Id", siteId);
			return siteId;
		}

		private void UpdatePaging(Row r) {
			pushedCount++;
			// totalRows is taken from the first row that carries a positive RowCount, and then
			// kept.
			if (totalRows <= 0) {
				totalRows = StringUtility.ToInt(r.GetString("RowCount"), 0);
			}
			// With RowCount 500, the DocId of the 500th row becomes the next token. If RowCount is
			// missing, every row sets the token and the last one wins.
			if (!filteredBySiteAndWeb && pushedCount >= totalRows) {
				pageState.SetNextPageToken(r.GetString("DocId"));
			}
		}

		private void MapCells(Row r) {
			int index = 0;
			string keyFormat = "cells_{0}_key";
			string valueFormat = "cells_{0}_value";
			// Search cells come flattened as cells_0_key and cells_0_value, cells_1_key and so on.
			// The loop stops at the first empty key, and keys with no mapped column are ignored.
			while (!String.IsNullOrEmpty(r.GetString(StringUtility.Format(keyFormat, "" + index)))) {
				string key = StringUtility.ToLower(r.GetString(StringUtility.Format(keyFormat, "" + index)));
				string value = r.GetString(StringUtility.Format(valueFormat, "" + index));
				if (columnMap.ContainsKey(key)) {
					r.Put(columnMap.Get(key), value);
				}
				index++;
			}
		}

		public string Field1Value() {
			string s = null;
			return s;
		}
	}
}
