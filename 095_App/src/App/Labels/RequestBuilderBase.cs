/*
 * Shared base for commands that build service requests. Initialize must run first. It stores the
 * context and creates the request node from context.so(), passing it with context.sH() to
 * AttributeHelpers.da. It then sets POST with XML content, applies ConnectionConfigurator, records
 * the connection object and the lower-cased query table, and fetches ResponseRows through vY with
 * a RowReader. BuildRequest then wraps an action body in a request element and sets mapping and
 * RepeatElement attributes on the same node.
 */
using System;
namespace App.Labels
{
	internal class RequestBuilderBase
	{
		protected internal void Initialize(ConnectorContext context)
		{
			Context = context;
			RequestNode = context.so();
			AttributeHelpers.da(context.sH(), RequestNode, false);
			RequestNode.SetAttr("contenttype", "application/xml");
			RequestNode.SetAttr("method", "POST");
			ConnectionConfigurator.ApplyConnectionSettings(context, RequestNode);
			LanguageService = (ILanguageService)context.sz("language.service");
			AttributeBag connection = LanguageService.sM("_connection");
			RequestNode.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
			AttributeBag query = LanguageService.sM("_query");
			RequestNode.SetAttr("query:table", query.GetAttr("table").ToLower());
			ResponseRows = context.vY(new RowReader(), RequestNode);
		}
		protected internal void BuildRequest(string action, string body)
		{
			string itemName = Context.sr("itemName");
			string tableName = Context.sr("tableName");
			TextBuilder request = new TextBuilder();
			// Example: item "invoice", action "delete" and body B give <request
			// method="invoice.delete">B</request>. When rows@next is set, a <page> element is
			// added before the closing tag.
			request.ot("<request method=\"");
			request.ot(itemName);
			request.ot(".");
			request.ot(action);
			request.ot("\">");
			request.ot(body);
			if (RequestNode.GetAttr("rows@next") != null)
			{
				request.ot("<page>");
				request.ot(RequestNode.GetAttr("rows@next") ?? "");
				request.ot("</page>");
			}
			request.ot("</request>");
			RequestNode.SetAttr("data", request.ToString());
			// Only list and get receive the five element mappings, covering the table element's
			// paging attributes and the response status.
			if (action.Equals("list") || action.Equals("get"))
			{
				RequestNode.SetAttr("elementmappath#1", "/response/" + tableName + "@pages");
				RequestNode.SetAttr("elementmapname#1", "response@pages");
				RequestNode.SetAttr("elementmappath#2", "/response/" + tableName + "@page");
				RequestNode.SetAttr("elementmapname#2", "response@page");
				RequestNode.SetAttr("elementmappath#3", "/response/" + tableName + "@per_page");
				RequestNode.SetAttr("elementmapname#3", "response@per_page");
				RequestNode.SetAttr("elementmappath#4", "/response/" + tableName + "@total");
				RequestNode.SetAttr("elementmapname#4", "response@total");
				RequestNode.SetAttr("elementmappath#5", "/response@status");
				RequestNode.SetAttr("elementmapname#5", "response@status");
			}
			// An existing RepeatElement is kept. Otherwise list uses /response/table/item and
			// other actions use /response/item. Example: table "invoices" and item "invoice" with
			// list give /response/invoices/invoice.
			string repeatElement = RequestNode.GetAttr("RepeatElement");
			if (repeatElement == null)
			{
				if (action.Equals("list"))
				{
					repeatElement = "/response/" + tableName + "/" + itemName;
				}
				else
				{
					repeatElement = "/response/" + itemName;
				}
			}
			RequestNode.SetAttr("RepeatElement", repeatElement);
		}
		protected internal RequestWriter RequestBuffer = new RequestWriter();
		/// <summary>
		/// Set by Initialize and read by BuildRequest and the subclasses.
		/// </summary>
		protected internal ConnectorContext Context = null;
		protected internal AttributeBag RequestNode = null;
		protected internal ILanguageService LanguageService = null;
		protected internal AttributeBag[] ResponseRows = null;
	}
}
