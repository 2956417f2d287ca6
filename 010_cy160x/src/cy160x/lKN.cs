/*
 * Sends an insert request for one table. After base.S, the target is a rows@next URL or the
 * GetBaseUrl prefix plus the ETRADE_INSERT query value. The handler writes table, paging,
 * aggregate, path, request-type POST and post-body entries to X. It then passes X to p.gs with a
 * new lKQ, which sends the body and parses the reply along the jsonPath.
 */
using melmetro;
using rsscommon;
using System;
using cy160x;

namespace cy160x
{
	internal class lKN : lKP, eZ
	{
		/// <summary>
		/// The sandbox host wins when useSandbox is true. The connection's module value is then
		/// placed where {module} stands.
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
				limit = int.Parse(this.q.sw("Limit"));
			}
			string resultsSoFar = "0";
			string url = "";
			flag = !lcK.xn(this.p.FB("rows@next"));
			if (flag)
			{
				// The next marker splits on |, URL first and result count second, for example A|10
				// gives url A and resultsSoFar 10.
				string[] next = lcK.Qx(this.p.FB("rows@next"), "|");
				resultsSoFar = next[1];
				url = next[0];
			}
			else
			{
				url = lKN.GetBaseUrl(this.X);
				url = url + this.q.sw("ETRADE_INSERT");
			}
			string elementmap = this.p.FB("elementmap");
			string relativexpath = this.p.FB("relativexpath");
			string postrequesttype = "insert";
			this.X.gZ("query:table", Table);
			this.X.gZ("sysresults", "TRUE");
			this.X.gZ("connectionobject", this.bzx.sw("connectionobject"));
			// Each column that has an other:aggregate is written as a path-and-name pair, so lKQ
			// can match them by index.
			lPR[] columns = this.p.gI(new Ql(), this.X);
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
			flag = lcK.Qj(Table, "orderlist");
			if (flag)
			{
				// For orderlist the response path is replaced with a fixed one; other tables keep
				// the relativexpath value.
				relativexpath = "/json/PlaceEquityOrderResponse/EquityOrderResponse";
			}
			this.X.gZ("elementMap", elementmap);
			this.X.gZ("jsonPath", relativexpath);
			this.X.gZ("url", url);
			this.X.gZ("resultsSoFar", resultsSoFar);
			this.X.gZ("limit", limit.ToString());
			this.X.gZ("requesttype", "POST");
			this.X.gZ("postdata", base.o(Table, postrequesttype));
			this.p.gs(new lKQ(), this.X);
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
