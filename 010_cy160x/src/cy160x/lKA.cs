/*
 * Sends a delete request for one table. OU first runs base.S with the context and picks the target
 * URL. It then writes the table, paging values, column aggregates, response path, request type and
 * post body to X under fixed key names. Finally it hands X to p.gs with a new lKQ, which reads
 * those keys back to send the request and parse the reply. wL returns a fixed info block.
 */
using melmetro;
using rsscommon;
using System;
using cy160x;

namespace cy160x
{
	internal class lKA : lKP, eZ
	{
		/// <summary>
		/// The sandbox host is used when useSandbox is true, and the connection's module value then
		/// replaces {module}. For example, module accounts gives a path ending
		/// accounts/sandbox/rest/, or accounts/rest/ otherwise.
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
				// A Limit that fails the check keeps -1, which lKQ reads as no cap; int.Parse
				// throws on text that is not a whole number.
				limit = int.Parse(this.q.sw("Limit"));
			}
			string resultsSoFar = "0";
			string url = "";
			flag = !lcK.xn(this.p.FB("rows@next"));
			if (flag)
			{
				// rows@next must hold two |-separated parts, for example A|25, giving url A and
				// resultsSoFar 25; without a second part next[1] throws.
				string[] next = lcK.Qx(this.p.FB("rows@next"), "|");
				resultsSoFar = next[1];
				url = next[0];
			}
			else
			{
				url = lKA.GetBaseUrl(this.X);
				url = url + this.q.sw("ETRADE_DELETE");
			}
			string elementmap = this.p.FB("elementmap");
			string relativexpath = this.p.FB("relativexpath");
			string postrequesttype = "delete";
			this.X.gZ("query:table", Table);
			this.X.gZ("sysresults", "TRUE");
			this.X.gZ("connectionobject", this.bzx.sw("connectionobject"));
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
			// For orderlist the response path is replaced, and further down the DELETE request
			// type is followed by a POST write.
			flag = lcK.Qj(Table, "orderlist");
			if (flag)
			{
				relativexpath = "/json/cancelOrderResponse/cancelResponse";
			}
			this.X.gZ("elementMap", elementmap);
			this.X.gZ("jsonPath", relativexpath);
			this.X.gZ("url", url);
			this.X.gZ("resultsSoFar", resultsSoFar);
			this.X.gZ("limit", limit.ToString());
			this.X.gZ("requesttype", "DELETE");
			flag = lcK.Qj(Table, "orderlist");
			if (flag)
			{
				this.X.gZ("requesttype", "POST");
			}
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
