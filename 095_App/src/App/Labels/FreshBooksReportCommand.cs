/*
 * Fetches a FreshBooks report and passes its rows on under the schema's column names. Execute
 * collects an xpath-to-column map from ResponseRows and detects a "groupbydate" suffix on the
 * table. It then builds the report request, reads the row limit and dispatches with this object as
 * handler. HandleResponse throws on an error, copies mapped attributes to their column names and
 * stops passing rows once the limit is exceeded.
 */
using System;
using System.Data.Common;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Web.Services.Description;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Windows.Forms;
using System.Web.Security;
using System.Security;
using EvdeFen.ADOSchema;
using EvdeFen.Cloud;
using System.Management;

namespace App.Labels
{
	internal class FreshBooksReportCommand : RequestBuilderBase, ICommandDefinition, ICommandHandler
	{
		private ConnectorContext connectorContext;

		public string GetDescription()
		{
			return "";
		}

		public void Execute(ConnectorContext context)
		{
			this.connectorContext = context;
			Initialize(context);
			AttributeBag query = LanguageService.sM("_query");
			string table = query.GetAttr("Table");
			foreach (AttributeBag column in ResponseRows)
			{
				// A column is added only when YK returns false for its xpath, and the map is keyed
				// by that xpath so HandleResponse can match response attribute names.
				if (!AttributeHelpers.YK(column.GetAttr("other:internalxpath")))
				{
					xpathColumns.c(column.GetAttr("other:internalxpath"), column.GetAttr("columnname"));
				}
			}
			string groupSuffix = "groupbydate";
			// The suffix test ignores case: "ProfitGroupByDate" (17 characters) sets groupByDate,
			// and the next call is given 17 minus the 11 suffix characters, that is 6.
			groupByDate = table.ToLower().EndsWith(groupSuffix);
			if (groupByDate)
			{
				table = StringHelper.T(table, 0, table.Length - groupSuffix.Length);
			}
			// groupByDate must be settled before this call, because the request adds its group_by
			// element from it.
			BuildReportRequest(table);
			limit = AttributeHelpers.R(query.GetAttr("limit"), 0);
			if (limit > 0)
			{
				hasLimit = true;
			}
			context.Kt(new DeleteResultHandler(), RequestNode, this);
		}

		private void BuildReportRequest(string reportName)
		{
			string service = "report";
			string dateTo = this.connectorContext.sr("date_to");
			string dateFrom = this.connectorContext.sr("date_from");
			string clientId = this.connectorContext.sr("client_id");
			string status = this.connectorContext.sr("status");
			TextBuilder request = new TextBuilder();
			request.ot("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			request.ot("<request method=\"");
			request.ot(service);
			request.ot(".");
			// The method is "report." followed by "get" and the report name, so "profit" gives
			// report.getprofit.
			request.ot("get" + reportName);
			request.ot("\">");
			TextBuilder filters = new TextBuilder();
			// Each filter comes from a context input and is added only when YK returns false for
			// it. Both dates go through AttributeHelpers.cV with a "yyyy-MM-dd HH:mm:ss" pattern,
			// and every value is XML-escaped.
			filters.ot(!AttributeHelpers.YK(dateTo) ? "<date_to>" + SecurityElement.Escape(AttributeHelpers.cV(dateTo, "yyyy-MM-dd HH:mm:ss")) + "</date_to>" : "");
			filters.ot(!AttributeHelpers.YK(dateFrom) ? "<date_from>" + SecurityElement.Escape(AttributeHelpers.cV(dateFrom, "yyyy-MM-dd HH:mm:ss")) + "</date_from>" : "");
			filters.ot(!AttributeHelpers.YK(clientId) ? "<client_id>" + SecurityElement.Escape(clientId) + "</client_id>" : "");
			filters.ot(!AttributeHelpers.YK(status) ? "<status>" + SecurityElement.Escape(status) + "</status>" : "");
			request.ot(filters.ToString());
			// A rows@next value already on RequestNode becomes the request's page element.
			if (RequestNode.GetAttr("rows@next") != null)
			{
				request.ot("<page>");
				request.ot(RequestNode.GetAttr("rows@next") ?? "");
				request.ot("</page>");
			}
			if (groupByDate)
			{
				request.ot("<group_by>date</group_by>");
			}
			request.ot("</request>");
			RequestNode.SetAttr("data", request.ToString());
			// These pairs map the paging attributes, the status and the error text of the response
			// to row attribute names; HandleResponse checks error_message.
			RequestNode.SetAttr("elementmappath#1", "/response/reports@pages");
			RequestNode.SetAttr("elementmapname#1", "response@pages");
			RequestNode.SetAttr("elementmappath#2", "/response/reports@page");
			RequestNode.SetAttr("elementmapname#2", "response@page");
			RequestNode.SetAttr("elementmappath#3", "/response/reports@per_page");
			RequestNode.SetAttr("elementmapname#3", "response@per_page");
			RequestNode.SetAttr("elementmappath#4", "/response/reports@total");
			RequestNode.SetAttr("elementmapname#4", "response@total");
			RequestNode.SetAttr("elementmappath#4", "/response@status");
			RequestNode.SetAttr("elementmapname#4", "response@status");
			RequestNode.SetAttr("elementmapname#5", "error_message");
			RequestNode.SetAttr("elementmappath#5", "/response/error");
			RequestNode.SetAttr("repeatelement#", "/response/error");
		}

		public void HandleResponse(AttributeBag row)
		{
			if (!AttributeHelpers.YK(row.GetAttr("error_message")))
			{
				throw new ConnectorException("Freshbooks exception", "Server Error: " + row.GetAttr("error_message"));
			}
			string[] names = row.ListAttrs("*");
			foreach (string name in names)
			{
				if (xpathColumns.ContainsKey(name))
				{
					// The names were listed before this loop, so attributes added here are not
					// visited again.
					row.SetAttr(xpathColumns.c(name).ToString(), row.GetAttr(name));
				}
			}
			// rowCount advances only while a limit is set. With limit 2 the first two rows pass;
			// the third raises it to 3, so that row and every later one return before sM.
			if (hasLimit && ++rowCount > limit)
			{
				return;
			}
			this.connectorContext.sM();
		}

		private int limit = 0;
		private bool hasLimit = false;
		private int rowCount = 0;
		private TypedMap<string, string> xpathColumns = new TypedMap<string, string>();
		private bool groupByDate = false;
	}
}
