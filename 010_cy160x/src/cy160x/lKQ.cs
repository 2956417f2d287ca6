/*
 * Sends one REST request and feeds the reply to the parser. OU reads url and requesttype from the
 * context, signs the request with lKj.CreateOAuth through lwI.G, and picks the HTTP call by
 * request type. It then parses the response along the ;-separated paths. For GET it also loads the
 * limit, the results-so-far count and the aggregates. Or handles rows: it counts each call and
 * handles only rows within the limit.
 */
using melmetro;
using rsscommon;
using System;
using cy160x;

namespace cy160x
{
	internal class lKQ : eZ, ul, je
	{
		public void Or(lfc context)
		{
			this.rowCount++;
			// Rows from earlier pages count toward the cap. With limit 10 and resultsSoFar 8, the
			// first two calls reach 9 and 10 and pass, and the third reaches 11 and is skipped. A
			// limit of -1 lets every row through.
			bool flag = this.rowCount + this.resultsSoFar <= this.limit || this.limit == -1;
			if (flag)
			{
				lPR row = context.Fw();
				string orderNum = row.sw("ordernum");
				// When ordernum fails the check, OrderNum is filled from orderid, or from
				// grouporderid if orderid fails the same check.
				flag = lcK.xn(orderNum);
				if (flag)
				{
					string orderId = row.sw("orderid");
					flag = lcK.xn(orderId);
					if (flag)
					{
						orderId = row.sw("grouporderid");
					}
					row.gZ("OrderNum", orderId);
				}
				row.gZ("accountid", row.sw("accountid"));
				context.Fs();
			}
		}

		public void OU(lfc context)
		{
			lVP languageService = (lVP)context.FX("language.service");
			lPR connection = languageService.FF("_connection");
			this.request = new lwO(context.Fg());
			this.request.i(lKQ.ContentType);
			string url = context.FB("url");
			string requestType = context.FB("requesttype");
			string response = "";
			lwV oauth = lKj.CreateOAuth(context);
			this.request.t(lwI.G(oauth, requestType, url));
			this.parser = new lwx(context);
			lbu elementMap = new lbu();
			string paths = "/json";
			string prefix = "";
			bool flag = !requestType.Equals("GET");
			if (!flag)
			{
				flag = !lcK.xn(context.FB("limit"));
				if (flag)
				{
					this.limit = int.Parse(context.FB("limit"));
				}
				flag = !lcK.xn(context.FB("resultsSoFar"));
				if (flag)
				{
					this.resultsSoFar = int.Parse(context.FB("resultsSoFar"));
				}
				response = this.request.f(url);
				this.parser.p(this);
				this.parser.t(false);
				this.parser.ccz = true;
				this.parser.h("json");
				lbu aggregates = new lbu();
				for (int i = 0; i < context.FA("aggregatexpaths"); i++)
				{
					aggregates.a(context.gw("aggregatexpaths", i), context.gw("aggregatenames", i));
				}
				this.parser.f(aggregates);
				prefix = context.FB("elementMap");
				elementMap.a(prefix + "count", "__count__");
				elementMap.a(prefix + "marker", "__marker__");
				paths = context.FB("jsonPath");
			}
			else
			{
				flag = requestType.Equals("POST");
				if (flag)
				{
					// GET and POST pass this to parser.p, while PUT and DELETE do not. Any other
					// request type leaves response empty, and that empty response is still parsed.
					this.parser.p(this);
					paths = context.FB("jsonPath");
					this.request.o(lKQ.ContentType);
					this.request.R(context.FB("postdata"));
					response = this.request.W(url);
				}
				else
				{
					flag = requestType.Equals("PUT");
					if (flag)
					{
						this.request.o(lKQ.ContentType);
						this.request.R(context.FB("postdata"));
						this.request.M(url);
						response = this.request.i();
					}
					else
					{
						flag = requestType.Equals("DELETE");
						if (flag)
						{
							response = this.request.N(url);
						}
					}
				}
			}
			// Each ;-separated path gets the prefix. For example, elementMap /json/[a]/ with
			// jsonPath x;y gives /json/[a]/x and /json/[a]/y.
			lHl<string> pathList = new lHl<string>();
			string[] array = lcK.Qx(paths, ";");
			foreach (string path in array)
			{
				pathList.Add(prefix + path);
			}
			this.parser.j(response, elementMap, pathList, true);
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

		public void Ow(lPR lpr)
		{
		}

		/// <summary>
		/// -1 means no cap; resultsSoFar holds rows returned by earlier pages, and rowCount holds
		/// rows seen in this run.
		/// </summary>
		internal int limit = -1;

		internal int rowCount = 0;

		internal int resultsSoFar = 0;

		internal lwO request;

		public static string ContentType = "application/json";

		internal lwx parser;
	}
}
