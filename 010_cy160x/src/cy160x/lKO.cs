/*
 * Runs a read for one table. After base.S, the URL is either the one stored in rows@next or the
 * GetBaseUrl prefix plus the ETRADE_SELECT query value. The handler writes table, paging,
 * aggregate, element-map and path entries to X with request type GET. It then passes X to p.gs
 * with a new lKQ, which is the only branch there that reads limit and resultsSoFar.
 */
using melmetro;
using rsscommon;
using System;
using cy160x;

namespace cy160x
{
	internal class lKO : lKP, eZ
	{
		/// <summary>
		/// lKc also calls this method, after it sets module on its own X.
		/// </summary>
		public static string GetBaseUrl(lPR connection)
		{
			bool useSandbox = lcK.f(connection.sw("UseSandbox"), true);
			string baseUrl = "https://etws.etrade.com/{module}/rest/";
			string result;
			if (useSandbox)
			{
				baseUrl = "https://etwssandbox.etrade.com/{module}/sandbox/rest/";
			}
			baseUrl = baseUrl.Replace("{module}", connection.sw("module"));
			result = baseUrl;
			return result;
		}

		public void OU(lfc context)
		{
			base.S(context);
			string Table = this.q.sw("Table");
			int limit = -1;
			bool flag = !lcK.xn(this.q.sw("Limit"));
			if (flag)
			{
				// limit stays -1 unless Limit passes the check; int.Parse throws on non-numeric
				// text.
				limit = int.Parse(this.q.sw("Limit"));
			}
			string resultsSoFar = "0";
			string url = "";
			flag = !lcK.xn(base.p.FB("rows@next"));
			if (flag)
			{
				// Part 1 of rows@next becomes resultsSoFar, so lKQ counts new rows on top of rows
				// from earlier pages.
				string[] next = lcK.Qx(base.p.FB("rows@next"), "|");
				resultsSoFar = next[1];
				url = next[0];
			}
			else
			{
				url = lKO.GetBaseUrl(this.X);
				url = url + this.q.sw("ETRADE_SELECT");
			}
			string elementmap = base.p.FB("elementmap");
			string relativexpath = base.p.FB("relativexpath");
			this.X.gZ("query:table", Table);
			this.X.gZ("sysresults", "TRUE");
			this.X.gZ("connectionobject", this.bzx.sw("connectionobject"));
			// Aggregate paths and their column names are written in pairs, because lKQ reads them
			// back by matching index.
			lPR[] columns = base.p.gI(new Ql(), this.X);
			for (int k = 0; k < columns.Length; k++)
			{
				string aggregate = columns[k].sw("other:aggregate");
				flag = !lcK.xn(aggregate);
				if (flag)
				{
					this.X.gZ("aggregatexpaths#", aggregate);
					this.X.gZ("aggregatenames#", columns[k].sw("columnname"));
				}
			}
			this.X.gZ("elementMap", elementmap);
			this.X.gZ("jsonPath", relativexpath);
			this.X.gZ("url", url);
			this.X.gZ("resultsSoFar", resultsSoFar);
			this.X.gZ("limit", limit.ToString());
			this.X.gZ("requesttype", "GET");
			base.p.gs(new lKQ(), this.X);
		}

		public string wL()
		{
			lHj info = new lHj();
			info.sT("<rsb:info                     desc='Executes a request against Hubspot.'>");
			info.sT("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
			info.sT("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
			info.sT("</rsb:info>");
			string result = info.ToString();
			return result;
		}
	}
}
