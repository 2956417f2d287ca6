/*
 * Fetches a report. RA maps each column's other:internalxpath to its column name and strips a
 * trailing groupbydate from the table name, remembering that it did. It then builds the request
 * XML with optional date, client, status and page filters and starts the request with this object
 * as the receiver. Rx raises any server error, copies mapped values onto their column names, and
 * emits rows until the limit is passed.
 */
using System;
using System.Security;

namespace dfo150w {
	internal class Nqu : Nqd, kd, qR {
		private NAM context;

		public string AP() {
			string info = "";
			return info;
		}

		public void RA(NAM call) {
			this.context = call;
			base.K(call);
			NLP query = base.T.xI("_query");
			string table = query.Lx("Table");
			foreach (NLP column in base.C) {
				if (!NtP.FH(column.Lx("other:internalxpath"))) {
					columnMap.f(column.Lx("other:internalxpath"), column.Lx("columnname"));
				}
			}

			string suffix = "groupbydate";
			// The match ignores case, and when it matches the request later gains a group_by date
			// element.
			this.groupByDate = table.ToLower().EndsWith(suffix);
			if (this.groupByDate) {
				table = NbE.C(table, 0, table.Length - suffix.Length);
			}

			this.BuildRequest(table);
			this.limit = NtP.K(query.Lx("limit"), 0);
			if (this.limit > 0) {
				this.hasLimit = true;
			}

			call.Nw((kd)new NvA(), base.L, (qR)this);
		}

		/// <summary>
		/// The method is report.get followed by the table name, so table profit gives
		/// report.getprofit.
		/// </summary>
		private void BuildRequest(string report) {
			string service = "report";
			string dateTo = context.xE("date_to");
			string dateFrom = context.xE("date_from");
			string clientId = context.xE("client_id");
			string status = context.xE("status");
			NhO request = new NhO();
			request.Ly("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			request.Ly("<request method=\"");
			request.Ly(service);
			request.Ly(".");
			request.Ly("get" + report);
			request.Ly("\">");
			NhO filters = new NhO();
			// Each filter is added only when its input is present. Dates pass through NtP.jf with
			// the yyyy-MM-dd HH:mm:ss pattern, and all values are XML-escaped.
			filters.Ly(!NtP.FH(dateTo) ? "<date_to>" + SecurityElement.Escape(NtP.jf(dateTo, "yyyy-MM-dd HH:mm:ss")) + "</date_to>" : "");
			filters.Ly(!NtP.FH(dateFrom) ? "<date_from>" + SecurityElement.Escape(NtP.jf(dateFrom, "yyyy-MM-dd HH:mm:ss")) + "</date_from>" : "");
			filters.Ly(!NtP.FH(clientId) ? "<client_id>" + SecurityElement.Escape(clientId) + "</client_id>" : "");
			filters.Ly(!NtP.FH(status) ? "<status>" + SecurityElement.Escape(status) + "</status>" : "");
			request.Ly(filters.ToString());
			// A page element is added only when rows@next is already set on L.
			if (this.L.Lx("rows@next") != null) {
				request.Ly("<page>");
				request.Ly(SecurityElement.Escape(this.L.Lx("rows@next") ?? ""));
				request.Ly("</page>");
			}

			if (this.groupByDate) {
				request.Ly("<group_by>date</group_by>");
			}

			request.Ly("</request>");
			this.L.AO("data", request.ToString());
			// Each elementmappath entry is paired with the elementmapname entry that has the same
			// number.
			this.L.AO("elementmappath#1", "/response/reports@pages");
			this.L.AO("elementmapname#1", "response@pages");
			this.L.AO("elementmappath#2", "/response/reports@page");
			this.L.AO("elementmapname#2", "response@page");
			this.L.AO("elementmappath#3", "/response/reports@per_page");
			this.L.AO("elementmapname#3", "response@per_page");
			this.L.AO("elementmappath#4", "/response/reports@total");
			this.L.AO("elementmapname#4", "response@total");
			this.L.AO("elementmappath#4", "/response@status");
			this.L.AO("elementmapname#4", "response@status");
			this.L.AO("elementmapname#5", "error_message");
			this.L.AO("elementmappath#5", "/response/error");
			this.L.AO("repeatelement#", "/response/error");
		}

		public void Rx(NLP row) {
			// A server error becomes NRP before any mapping, so a failing reply emits no row.
			if (!NtP.FH(row.Lx("error_message"))) {
				throw new NRP("Freshbooks exception", "Server Error: " + row.Lx("error_message"));
			}

			// Each field whose name matches an other:internalxpath gets a copy under its column
			// name, and all other fields are left unchanged.
			foreach (string name in row.LI("*")) {
				if (this.columnMap.ContainsKey(name)) {
					row.AO(this.columnMap.f(name).ToString(), row.Lx(name));
				}
			}

			// rowCount only rises when a limit is set. With limit 3, the fourth and later rows
			// still reach this point but are not emitted.
			if (this.hasLimit && ++this.rowCount > this.limit) {
				return;
			}

			this.context.xI();
		}

		private int limit = 0;
		private bool hasLimit = false;
		private int rowCount = 0;
		private Nbb<string, string> columnMap = new Nbb<string, string>();
		private bool groupByDate = false;
	}
}
