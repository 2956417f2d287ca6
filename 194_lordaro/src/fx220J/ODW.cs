/*
 * Lists SharePoint sites and webs as rows, using the SharePoint search query endpoint. When
 * Ts.Jz(sharepointUrl) holds, the first pass requests the root site instead. Yu then saves that
 * site's webUrl under SharepointDomain and sets the page marker to "dummy", so the next Qm call
 * finds the domain and runs the search. In search mode Qm builds the query URL and fills
 * realNames, and g.vc feeds each row back to Yu. Yu renames cells, counts rows against RowCount,
 * builds a composite Id and calls g.uZ() once per Id. After the last counted row, its DocId
 * becomes the next page marker, which BuildSearchParameters turns into an indexdocid filter.
 */
using System;
using EvdeFen.DataProviders;
using EvdeFen.DataProviders.State;
using EvdeFen.DataProviders.Providers;
using EvdeFen.CCLib.ExceptionUtilities;
using EvdeFen.DataProviders.Data;
using EvdeFen.DataProviders.Converters;
using EvdeFen.CCLib.CustomFormatter;
using EvdeFen.CCLib.SettingsUtilities;
using EvdeFen.CCLib.StreamHandling;
using EvdeFen.DataProviders.GDataProvider;

namespace fx220J
{
	class ODW : OWp, ry, iM
	{
#region Methods

		public string YA()
		{
			string ret = null;
			
			return ret;
		}
        /// <summary>
        /// Set in Qm and read in Yu, so both stay in the same mode (root-site lookup or search) for
        /// one request.
        /// </summary>
        private bool resolveDomain = false;        
        
        /// <summary>
        /// Maps each column's OTHER:REALNAME, after Ts.Jq, to the column's own name (also after
        /// Ts.Jq). It is filled in Qm and read in MapCells, which passes cell keys through the same
        /// Ts.Jq call so the keys match.
        /// </summary>
        private JfH<String, String> realNames = new JfH<String, String>();
        public void Qm(Jgl context){
        	U(context);

			// Besides the certificate check below, this flag picks the token scope: .default when
			// it holds, AllSites.Read otherwise.
			bool oauthGrantType = Ts.yE(h.Ku("oauthgranttype"), "CLIENT") || Ts.yE(h.Ku(""), "azureServicePrincipal");
			string token = h.Ku(OWr.x);
			if (Ts.Jz(token) && oauthGrantType&&Ts.Jz(h.Ku("")))
			{
				throw ODg.e("500", "The OAuthJWTCert connection property must be specified when using the CLIENT OAuthGrantType or the AzureServicePrincipal AuthScheme.");
			}
			pageProvider = (HHv)g.hY("pageprovider");
			if (pageProvider is HJK pagedProvider) pagedProvider.n(true);

			// For example, a Pagesize of 0 or -5 falls back to 500. The value becomes the rowlimit
			// of every search request.
			dco = h.cc("Pagesize", 500);
			if (dco <= 0)
				dco = 500;

			// Ts.yW combines dcc's OWr.M value with the SharepointDomain entry that Yu writes
			// after a root-site lookup.
			string sharepointUrl = Ts.yW(dcc.hS(OWr.M), (String)uK.Tj(uK.TC(context), "SharepointDomain"));

			HvO<string> urlParts = new HvO<string>();
			
			if (!Ts.Jz(sharepointUrl))
			{
				urlParts = OWp.X(sharepointUrl);
			}
			resolveDomain = Ts.Jz(sharepointUrl);
			string requestUrl = null;
			string repeatPath = null;
			string lastDocId = null;
			// rows@next holds the DocId from TrackRow, or "dummy" after domain resolution. The
			// "dummy" value must not become an indexdocid filter, so it is dropped here.
			string nextRows = dcc.hS("rows@next");
			if (!Ts.Jz(nextRows) && !Ts.yE(nextRows, "dummy"))
			{
				lastDocId = dcc.hS("rows@next");
			}

            if (resolveDomain) {
                // Each root-site response is one row (repeat path /json), so Yu receives webUrl
                // directly.
                requestUrl = OWr.Q + "sites/root";
                repeatPath = "/json";
            } else {
                // Ts.Jp of the URL becomes the first part of every Id built by SetSiteId.
                siteHost = Ts.Jp(sharepointUrl);
                requestUrl = sharepointUrl + "_api/search/query" + uK.Tq(BuildSearchParameters(lastDocId));

                if (Ts.Jz(token))
                {
                    // The scope is the first two parts from OWp.X, a slash, and .default or
                    // AllSites.Read. The resulting token is stored in dcc for the request.
                    token = T(h.Ku("AzureTenant"), urlParts.Nf(0) + urlParts.Nf(1) + "/" + (oauthGrantType ? ".default" : "AllSites.Read"), true);
                }
                dcc.NY("token", token);

                repeatPath = "/json/PrimaryQueryResult/RelevantResults/Table/Rows";

                HpO[] columns = dcf.y();

                foreach (HpO column in columns)
                {
                    string real = column.ER("OTHER:REALNAME");
                    if (!Ts.Jz(real))
                    {
                        realNames.b(Ts.Jq(real), Ts.Jq(column.I()));
                    }
                }

                // Maps RowCount from the result onto each row so that TrackRow can read the total
                // for this page.
                dcc.NY("elementname#", "RowCount");
                dcc.NY("elementpath#", "/json/PrimaryQueryResult/RelevantResults/RowCount");
            }

            dcc.NY("url", requestUrl);
            dcc.NY("repeatElementXPath", repeatPath);
            dcc.NY("usevectoritem", "true");
            dcc.NY("requesttype", "GET");
            try
            {
                // Rows come back through Yu, because this object is passed as the iM callback.
                g.vc((ry)new ODq(), dcc, (iM)this);
            }
            catch (yl ex) {
                string msg = Ts.ud(ex);
                // An accessDenied message is rethrown with a hint about the Site.Read.All
                // permission.
                if (Ts.L(msg, "[accessDenied] Access denied", true))
                {                    
                    throw ODg.e("500", "Access denied. When the \"IncludeSharepointSites\" property is set to TRUE, your OAuth APP requires the \"Site.Read.All\" permission to be activated!");
                }
            }          
        }

		/// <summary>
		/// Search parameters are sorted by ascending docid, so "indexdocid&gt;last" continues
		/// exactly where the previous page stopped. For example, lastDocId 1200 with page size 500
		/// gives querytext '... indexdocid&gt;1200 ...', sortlist '[docid]:ascending' and rowlimit
		/// 500.
		/// </summary>
		private HvO<Tb> BuildSearchParameters(string lastDocId)
		{
			dcg.X(true);
			HvO<Tb> result = new HvO<Tb>();
			string docFilter = Ts.Jz(lastDocId) ? "" : " indexdocid>" + lastDocId;
			string queryText = BuildQueryText(dcg.U(), docFilter);
			HvO<string> selectProperties = dcg.V();

			// SiteId and WebId are always selected because SetSiteId builds the row Id from them.
			if (!selectProperties.Contains("SiteId"))
			{
				selectProperties.Add("SiteId");
			}
			if (!selectProperties.Contains("WebId"))
			{
				selectProperties.Add("WebId");
			}

			string joinedProps = Ts.LT(",", Ts.uB(selectProperties));

			result.Add(new Tb("querytext", "'" + queryText + "'"));
			result.Add(new Tb("sortlist", "'[docid]:ascending'"));
			result.Add(new Tb("rowlimit", dco.ToString()));
			result.Add(new Tb("selectproperties", "'" + joinedProps + "'"));
			result.Add(new Tb("trimduplicates", "false"));
			return result;
		}

		/// <summary>
		/// Query text starts with both content classes, then the optional doc filter, then one "
		/// realname:value" term per filter. For example, a webid filter of abc adds " X:abc", where
		/// X is that column's OTHER:REALNAME from dcf.cA.
		/// </summary>
		private string BuildQueryText(Jif filters, string docFilter)
		{
			JiX query = new JiX();
			// When both webid and siteid are filtered, TrackRow never sets a next page marker, so
			// only one page is read.
			filterBySiteAndWeb = filters.ContainsKey("webid") && filters.ContainsKey("siteid");

			query.uQ("contentclass:STS_Site contentclass:STS_Web");

			if (!Ts.Jz(docFilter))
			{
				query.uQ(" ").uQ(docFilter);
			}

			string[] columnNames = Ts.k(filters, true);
			foreach (string column in columnNames)
			{
				string value = (string)filters.s(column);
				query.uQ(" ").uQ(dcf.cA(column, "OTHER:REALNAME")).uQ(":").uQ(value);
			}
			return query.ToString();
		}

		public void Yu(JrZ row){
            if (this.resolveDomain)
            {
                //get url
                string url = row.hS("webUrl");

                if (Ts.Jz(url)) {
                    throw ODg.e("500", "Could not find the base URL of your SharePoint server. Please specify it via the SharepointURL connection property.");
                }

                // Qm appends "_api/search/query" straight onto this URL, so it must end with a
                // slash.
                if (!Ts.X(url, "/", true))
                {
                    url = url + "/";
                }

                uK.cB(uK.TC(g), "SharepointDomain", url);

                // The "dummy" marker triggers another request, and Qm ignores it as a DocId.
                this.pageProvider.Wt("dummy");
            }
            else
            {
                this.MapCells(row);
				this.TrackRow(row);
				string siteId = SetSiteId(row);
				
				// The pushed marker under this Id in the uK.To(g) store lets g.uZ() run at most
				// once per Id across pages.
				if(!Ts.yE((string)uK.Tj(uK.To(g), siteId), "pushed")){
					this.g.uZ();
					uK.cB(uK.To(g), siteId, "pushed");
				}
            }
        }

		/// <summary>
		/// For example, siteHost h, siteid s and WebId w give the Id "h,s,w". A part is left out
		/// when Ts.Jz reports it.
		/// </summary>
		private string SetSiteId(JrZ row)
		{
			string text = siteHost;
			if (!Ts.Jz(row.hS("siteid")))
			{
				text = text + "," + row.hS("siteid");
			}
			if (!Ts.Jz(row.hS("WebId")))
			{
				text = text + "," + row.hS("WebId");
			}

			row.NY("Id", text);

			return text;
		}

		/// <summary>
		/// totalRows is taken from the RowCount of the first row that yields a positive value. With
		/// RowCount 500, the 500th row counted sets its DocId as the next page marker.
		/// </summary>
		private void TrackRow(JrZ row)
		{
			this.rowsRead++;
			if (this.totalRows <= 0)
			{
				this.totalRows = Ts.yL(row.hS("RowCount"), 0);
			}
			if (!this.filterBySiteAndWeb && this.rowsRead >= this.totalRows)
			{
				this.pageProvider.Wt(row.hS("DocId"));
			}
		}

		/// <summary>
		/// Walks cells_0_key/cells_0_value, then cells_1_..., and stops at the first index whose
		/// key is reported by Ts.Jz. A key found in realNames copies its value onto the row under
		/// the mapped column name.
		/// </summary>
		private void MapCells(JrZ row)
		{
			int index = 0;
			string keyFormat = "cells_{0}_key";
			string valueFormat = "cells_{0}_value";
			while (!Ts.Jz(row.hS(Ts.Lb(keyFormat, index.ToString()))))
			{
				string key = Ts.Jq(row.hS(Ts.Lb(keyFormat, index.ToString())));
				string value = row.hS(Ts.Lb(valueFormat, index.ToString()));
				if (realNames.ContainsKey(key))
				{
					row.NY(realNames.V(key), value);
				}
				index++;
			}
		}
#endregion

#region Properties

        public ODW() { 
        	
        }

        private HHv pageProvider;

        private bool filterBySiteAndWeb;

        private string siteHost;

        /// <summary>
        /// Counts rows across every Yu call on this instance and is compared against totalRows.
        /// </summary>
        private int rowsRead = 0;

        private int totalRows=0;

        #endregion
    }
}
