/*
 * Lists SharePoint sites and webs in two stages. With no known base URL, vH queries Graph
 * sites/root, and wb stores the returned webUrl as SharepointDomain and calls jN("dummy") for
 * another pass. Once a URL is known, vH sends a search query for site and web content classes. wb
 * then maps cells onto columns, advances paging by DocId, builds a composite Id and pushes each Id
 * once. filteredBySiteAndWeb links BuildQueryText to UpdatePaging.
 */
using System;
using System.Linq;
using MelmeTro;
using MelmeTro.ConnectionFramework;
using MelmeTro.QueryFramework;


namespace fx230n
{
	internal class HGJ : HLy, iJ, sWZ
	{
		public void vH(aDt context)
		{
			base.d(context);
			string Value = eiy.Lw("SharepointAccessToken");
			// The error is thrown only when OO.Bg holds for SharepointAccessToken and for
			// eiy.Lw("") and base.t is true.
			bool flag = !OO.Bg(Value) || !base.t || !OO.Bg(eiy.Lw(""));
			bool flag2 = !flag;
			if (flag2)
			{
				throw HGK.n("500", "The SharePointAccessToken or OAuthJWTCert connection property must be specified to query the SharePointSites view and other views if IncludeSharePointSites is set to 'true' when using the CLIENT OAuthGrantType or the AzureServicePrincipalCert AuthScheme.", new object[0]);
			}
			this.pageProvider = (sbZ)base.D.co("pageprovider");
			flag = !(this.pageProvider is sxK);
			bool flag3 = !flag;
			if (flag3)
			{
				((sxK)this.pageProvider).a(true);
			}
			// Pagesize defaults to 500, and zero or negative values also fall back to 500. The
			// value later becomes the search rowlimit.
			base.ejk = eiy.jT("Pagesize", 500);
			flag3 = base.ejk <= 0;
			if (flag3)
			{
				base.ejk = 500;
			}
			string sharepointURI = OO.hd(base.I.Aj("SharepointURL"), (string)FJ.Ln(FJ.ss(context), "SharepointDomain"));
			this.discoverSharepointUrl = OO.Bg(sharepointURI);
			string value = null;
			string value2 = null;
			string value3 = null;
			string value4 = base.I.Aj("rows@next");
			// A rows@next of "dummy", the marker wb passes after discovery, is not used as a DocId
			// cursor.
			flag3 = (OO.Bg(value4) || OO.hj(value4, "dummy"));
			if (!flag3)
			{
				value3 = base.I.Aj("rows@next");
			}
			flag3 = this.discoverSharepointUrl;
			if (flag3)
			{
				value = HLG.K + "sites/root";
				value2 = "/json";
			}
			else
			{
				this.idPrefix = OO.z(sharepointURI);
				value = sharepointURI + "_api/search/query" + FJ.QC(this.BuildQueryParameters(value3));
				// Without an explicit token, one is requested through x for the site's t() and i()
				// values, with .default when base.t holds and AllSites.Read otherwise.
				flag3 = !OO.Bg(Value);
				if (!flag3)
				{
					OR siteUri = HLy.s(sharepointURI);
					Value = this.x(eiy.Lw("AzureTenant"), siteUri.t() + "://" + siteUri.i() + "/" + (base.t ? ".default" : "AllSites.Read"), true);
				}
				base.I.EE("token", Value);
				value2 = "/json/PrimaryQueryResult/RelevantResults/Table/Rows";
				// realNameMap maps each other:realname metadata value to its column name, both
				// passed through OO.Bi. MapCells reads this map.
				sZN[] columns = eiz.W();
				int i = 0;
				while (i < columns.Length)
				{
					sZN column = columns[i];
					string metadataName = column.Pb("other:realname");
					flag3 = !OO.Bg(metadataName);
					if (flag3)
					{
						this.realNameMap.i(OO.Bi(metadataName), OO.Bi(column.u()));
					}
					i++;
				}
				base.I.EE("elementname#", "RowCount");
				base.I.EE("elementpath#", "/json/PrimaryQueryResult/RelevantResults/RowCount");
			}
			base.I.EE("url", value);
			base.I.EE("repeatElementXPath", value2);
			base.I.EE("usevectoritem", "true");
			base.I.EE("requesttype", "GET");
			try
			{
				base.D.LR(new HGE(), base.I, this);
			}
			catch (tt ex)
			{
				string text = OO.lQ(ex);
				// An access-denied message is rethrown with a hint about the required site read
				// permission.
				flag3 = !OO.Xl(text, "[accessDenied] Access denied", true);
				if (!flag3)
				{
					throw HGK.n("500", "Access denied. When the \"IncludeSharepointSites\" property is set to TRUE, your OAuth APP requires the \"Site.Read.All\" permission to be activated!", new object[0]);
				}
			}
		}

		private avF<string, string> realNameMap = new avF<string, string>();

		private sbZ pageProvider = null;

		private bool discoverSharepointUrl = false;

		private int rowsRead = 0;

		private int totalRows = 0;

		private bool filteredBySiteAndWeb = false;

		private string idPrefix = null;

		private svD<Ot> BuildQueryParameters(string lastDocId)
		{
			base.eja.d(true);
			svD<Ot> parameters = new svD<Ot>();
			// With lastDocId 120 the filter is " indexdocid>120", so each page starts after the
			// last DocId seen.
			string value = OO.Bg(lastDocId) ? "" : (" indexdocid>" + lastDocId);
			string value2 = this.BuildQueryText(base.eja.W(), value);
			svD<string> selectColumns = base.eja.i();
			// SiteId and WebId are always selected because SetRowId builds the row Id from siteid
			// and WebId.
			bool flag = !selectColumns.Contains("SiteId");
			if (flag)
			{
				selectColumns.Add("SiteId");
			}
			flag = !selectColumns.Contains("WebId");
			if (flag)
			{
				selectColumns.Add("WebId");
			}
			string value3 = OO.Xf(",", OO.lN(selectColumns));
			parameters.Add(new Ot("querytext", "'" + value2 + "'"));
			parameters.Add(new Ot("sortlist", "'[docid]:ascending'"));
			parameters.Add(new Ot("rowlimit", string.Concat(base.ejk)));
			parameters.Add(new Ot("selectproperties", "'" + value3 + "'"));
			parameters.Add(new Ot("trimduplicates", "false"));
			return parameters;
		}

		private string BuildQueryText(HHa criteria, string docIdFilter)
		{
			HHC query = new HHC();
			// True when both webid and siteid criteria are present; UpdatePaging then never asks
			// for a further page.
			this.filteredBySiteAndWeb = (criteria.ContainsKey("webid") && criteria.ContainsKey("siteid"));
			query.AH("contentclass:STS_Site contentclass:STS_Web");
			bool flag = !OO.Bg(docIdFilter);
			if (flag)
			{
				query.AH(" ").AH(docIdFilter);
			}
			foreach (string text in OO.s(criteria, true))
			{
				string text2 = (string)criteria.n(text);
				// Each criterion key is replaced by its column's other:realname value through
				// eiz.DH and appended as name:value.
				query.AH(" ").AH(eiz.DH(text, "other:realname")).AH(":").AH(text2);
			}
			return query.ToString();
		}

		public void wb(HWG row)
		{
			bool flag = this.discoverSharepointUrl;
			if (flag)
			{
				string sharepointURI = row.Aj("webUrl");
				flag = !OO.Bg(sharepointURI);
				if (!flag)
				{
					throw HGK.n("500", "Could not find the base URL of your SharePoint server. Please specify it via the SharepointURL connection property.", new object[0]);
				}
				// A trailing slash is added because vH appends "_api/search/query" directly to
				// this value.
				flag = OO.XT(sharepointURI, "/", true);
				if (!flag)
				{
					sharepointURI += "/";
				}
				FJ.Jc(FJ.ss(base.D), "SharepointDomain", sharepointURI);
				this.pageProvider.jN("dummy");
			}
			else
			{
				this.MapCells(row);
				this.UpdatePaging(row);
				string key = this.SetRowId(row);
				// A key marked "pushed" in the FJ.sE store suppresses later rows with the same Id,
				// so repeated hits are emitted once.
				flag = !OO.hj((string)FJ.Ln(FJ.sE(base.D), key), "pushed");
				if (flag)
				{
					base.D.fP();
					FJ.Jc(FJ.sE(base.D), key, "pushed");
				}
			}
		}

		private string SetRowId(HWG row)
		{
			string text = this.idPrefix;
			bool flag = !OO.Bg(row.Aj("siteid"));
			if (flag)
			{
				// With idPrefix P, siteid S and WebId W, the Id is "P,S,W". A part for which OO.Bg
				// holds is left out.
				text = text + "," + row.Aj("siteid");
			}
			flag = !OO.Bg(row.Aj("WebId"));
			if (flag)
			{
				text = text + "," + row.Aj("WebId");
			}
			row.EE("Id", text);
			return text;
		}

		private void UpdatePaging(HWG row)
		{
			this.rowsRead++;
			// totalRows is taken from RowCount until a positive value is read. The next page is
			// requested with this row's DocId only when no site and web filter is set and rowsRead
			// has reached totalRows. For example, with RowCount 500 the 500th row triggers it.
			bool flag = this.totalRows <= 0;
			if (flag)
			{
				this.totalRows = OO.hu(row.Aj("RowCount"), 0);
			}
			flag = (this.filteredBySiteAndWeb || this.rowsRead < this.totalRows);
			if (!flag)
			{
				this.pageProvider.jN(row.Aj("DocId"));
			}
		}

		private void MapCells(HWG row)
		{
			int num = 0;
			string text = "cells_{0}_key";
			string text2 = "cells_{0}_value";
			// Walks cells_0_key and cells_0_value, then index 1, and so on. It copies a value onto
			// the mapped column when its key is in realNameMap, and stops before the first index
			// whose key satisfies OO.Bg. Index 0 is always read.
			for (;;)
			{
				string text3 = OO.Bi(row.Aj(OO.Nh(text, num + "")));
				string value = row.Aj(OO.Nh(text2, num + ""));
				bool flag = this.realNameMap.ContainsKey(text3);
				if (flag)
				{
					row.EE(this.realNameMap.i(text3), value);
				}
				num++;
				bool flag2 = OO.Bg(row.Aj(OO.Nh(text, num + "")));
				if (flag2)
				{
					break;
				}
			}
		}

		public string wR()
		{
			return null;
		}
	}
}
