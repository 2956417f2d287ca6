/*
 * Runs a select. RA reads FBMethod, FBQuery and limit from the _query record, hands the method and
 * query to o, and starts the request through Nw with this object as the receiver, so Rx handles
 * each returned row. Rx stops on an error and returns early for fail or zero-total replies. It
 * then sets rows@next when another page should be fetched. Finally it fills each requested column,
 * either by joining repeated values or by rebuilding nested XML for aggregate columns through X.
 * The static tables pair each aggregate column with its element name, key prefix and child field
 * list.
 */
using System;

namespace dfo150w {
	internal class NqS : Nqd, kd, qR {
		private NAM context;

		public string AP() {
			string info = "";
			return info;
		}

		public void RA(NAM call) {
			// Kept because Rx runs later and writes columns and emits rows through this same call.
			this.context = call;
			base.K(call);
			NLP query = base.T.xI("_query");
			string fbQuery = query.Lx("FBQuery");
			this.o(query.Lx("FBMethod"), fbQuery);
			// Only a positive limit turns on hasLimit, so a limit of zero or less leaves rows
			// uncapped in Rx.
			this.limit = NtP.K(query.Lx("limit"), 0);
			if (this.limit > 0) {
				this.hasLimit = true;
			}

			call.Nw((kd)new NvA(), this.L, (qR)this);
		}

		/// <summary>
		/// Joins the numbered values name#1 through name#count with commas, in order: two values a
		/// and b give "a,b", and a count of 0 gives an empty string.
		/// </summary>
		private string JoinValues(NLP row, string name) {
			string result = "";
			int count = row.LL(name);
			for (int index = 1; index <= count; index++) {
				if (index > 1) {
					result += ",";
				}

				result += row.Lx(name + "#" + index);
			}

			return result;
		}

		/// <summary>
		/// Rebuilds an XML fragment from flattened row keys. Each pass of the loop handles one
		/// group, keyed first by prefix_field0, then prefix_1_field0, prefix_2_field0 and so on,
		/// and it stops at the first suffix whose first field has no values. For the contact
		/// fields, the first group yields
		/// &lt;contact&gt;&lt;contact_id&gt;…&lt;/contact_id&gt;…&lt;/contact&gt; with escaped
		/// values.
		/// </summary>
		public string X(NLP row, string elementName, string prefix, string[] fields) {
			int count = 0;
			string suffix = "";
			NhO result = new NhO();
			while (row.LL(string.Concat(prefix, suffix, "_", fields[0])) > 0) {
				count++;
				bool isCollection = false;
				// Only prefixes listed in byh take the collection branch, and byh holds just the
				// credits prefix.
				foreach (string name in NqS.byh) {
					if (prefix == name) {
						isCollection = true;
					}
				}

				if (isCollection) {
					int items = row.LL(string.Concat(prefix, suffix, "_", fields[0]));
					for (int item = 1; item <= items; item++) {
						Nbt<string> attributes = new Nbt<string>();
						// Only fields containing @ are used in this branch, and they become
						// attributes of the item element.
						for (int field = 0; field < fields.Length; field++) {
							if (fields[field].Contains("@")) {
								attributes.Add(fields[field]);
							}
						}

						result.Ly(string.Concat("<", fields[0], " "));
						using (NbG<string> enumerator = attributes.e()) {
							while (enumerator.MoveNext()) {
								string attribute = enumerator.Current;
								// The attribute name is the text after @. The field itself serves
								// as a format string for the value key, with an empty suffix for
								// item 1 and _1, _2 and so on for later items.
								result.Ly(string.Concat(NbE.W(attribute, attribute.IndexOf("@") + 1), "=\"", row.Lx(string.Concat(prefix, suffix, "_", string.Format(attribute, (object)(item == 1 ? "" : "_" + (item - 1))))), "\""));
							}
						}

						result.Ly(">" + row.Lx(prefix + suffix + "_" + fields[0] + "#" + item));
						result.Ly(string.Concat("</", fields[0], ">"));
					}
				} else {
					result.Ly(string.Concat("<", elementName, ">"));
					for (int field = 0; field < fields.Length; field++) {
						result.Ly("<" + fields[field] + ">" + System.Security.SecurityElement.Escape(row.Lx(string.Concat(prefix, suffix, "_", fields[field]))) + "</" + fields[field] + ">");
					}

					result.Ly(string.Concat("</", elementName, ">"));
				}

				// Set after the group so that the first group has no suffix, the second uses _1,
				// and so on.
				suffix = "_" + count;
			}

			return result.ToString();
		}

		/// <summary>
		/// Called once per returned row. The order matters: error check, early returns for empty
		/// results, the paging hint, then column output, so a failed page emits nothing.
		/// </summary>
		public void Rx(NLP row) {
			if (!NtP.FH(row.Lx("error"))) {
				throw new NRP("Select", row.Lx("error"));
			}

			// A status of fail, in any letter case, ends handling with no row. The total check
			// runs only when no status is present, and a total of 0 also returns.
			if (!NtP.FH(row.Lx("response@status"))) {
				if (row.Lx("response@status").ToLower().Equals("fail")) {
					return;
				}
			} else if (!NtP.FH(row.Lx("response@total"))) {
				if (row.Lx("response@total").Equals("0")) {
					return;
				}
			}

			// Missing paging fields default to 0, so with pages at 0 no next page is requested.
			int page = NtP.K(row.Lx("response@page"), 0);
			int pages = NtP.K(row.Lx("response@pages"), 0);
			if (pages > page) {
				row.AO("rows@next", (page + 1).ToString());
			}

			int perPage = NtP.K(row.Lx("response@per_page"), 0);
			int index = NtP.K(row.Lx("_index"), 0) + 1;
			// Gives the row's position across pages: page 3 with 25 per page and _index 4 gives
			// index 5 and rowNumber 2*25+5 = 55.
			int rowNumber = (page - 1) * perPage + index;
			bool morePages = page < pages;
			bool pageFull = index >= perPage;
			bool pastLimit = rowNumber > this.limit && this.hasLimit;
			bool atLimit = rowNumber >= this.limit && this.hasLimit;
			// The next page is requested when this row fills the page and more pages exist, and,
			// if a limit is set, only while the row is below it: with limit 50, rowNumber 50 stops
			// paging.
			if (morePages && pageFull) {
				if (!this.hasLimit) {
					row.AO("rows@next", (page + 1).ToString());
				} else if (!atLimit) {
					row.AO("rows@next", (page + 1).ToString());
				}
			}

			// With no columns, no values are written and no row is emitted.
			if (base.C != null) {
				foreach (NLP column in base.C) {
					string internalName = column.Lx("other:internalname");
					// Underscores are removed before matching, and the stripped name is also the
					// name the value is written under.
					string columnName = column.Lx("ColumnName").Replace("_", "");
					string value = "";
					string table = row.Lx("tableName");
					// Aggregate columns are chosen by table and column name, and each one passes
					// its element name, key prefix and field list from the static tables to X.
					if (table.Equals("clients") && columnName.Equals("ContactAggregate")) {
						value = this.X(row, NqS.N, NqS.bxz, NqS.l);
					} else if (table.Equals("clients") && columnName.Equals("CreditAggregate")) {
						value = this.X(row, NqS.I, NqS.A, NqS.u);
					} else if (table.Equals("contractors") && columnName.Equals("ProjectAggregate")) {
						value = this.X(row, NqS.x, NqS.C, NqS.p);
					} else if (table.Equals("estimates") && columnName.Equals("ContactAggregate")) {
						value = this.X(row, NqS.H, NqS.m, NqS.W);
					} else if (table.Equals("estimates") && columnName.Equals("LineAggregate")) {
						value = this.X(row, NqS.bya, NqS.e, NqS.R);
					} else if (table.Equals("invoices") && columnName.Equals("ContactAggregate")) {
						value = this.X(row, NqS.byb, NqS.d, NqS.y);
					} else if (table.Equals("invoices") && columnName.Equals("LineAggregate")) {
						value = this.X(row, NqS.V, NqS.r, NqS.n);
					} else if (table.Equals("projects") && columnName.Equals("TaskAggregate")) {
						value = this.X(row, NqS.F, NqS.w, NqS.byc);
					} else if (table.Equals("projects") && columnName.Equals("StaffAggregate")) {
						value = this.X(row, NqS.bye, NqS.byd, NqS.D);
					} else if (table.Equals("recurrings") && columnName.Equals("ContactAggregate")) {
						value = this.X(row, NqS.byf, NqS.J, NqS.E);
					} else if (table.Equals("recurrings") && columnName.Equals("LineAggregate")) {
						value = this.X(row, NqS.G, NqS.T, NqS.byg);
					} else if (!NtP.FH(internalName)) {
						value = this.JoinValues(row, internalName);
					} else {
						value = this.JoinValues(row, columnName);
					}

					this.context.jx(columnName, value);
				}

				// Rows whose rowNumber is above the limit still get their column values but are
				// not emitted.
				if (!pastLimit) {
					this.context.xI();
				}
			}
		}

		private int limit = 0;
		private bool hasLimit = false;

		public NqS() {
		}

		/// <summary>
		/// Each aggregate uses three statics: a field list, a key prefix made of the plural and
		/// singular names joined by an underscore, and an element name.
		/// </summary>
		static NqS() {
			l = new string[] { "contact_id", "username", "first_name", "last_name", "email", "phone1", "phone2" };
			bxz = "contacts_contact";
			N = "contact";
			u = new string[] { "credit", "currency" };
			A = "credits";
			I = "credit";
			p = new string[] { "project_id" };
			C = "projects_project";
			x = "project";
			W = new string[] { "contact_id" };
			m = "contacts_contact";
			H = "contact";
			R = new string[] { "name", "description", "unit_cost", "quantity", "amount", "tax1_name", "tax2_name", "tax1_percent", "tax2_percent", "type" };
			e = "lines_line";
			bya = "line";
			y = new string[] { "contact_id" };
			d = "contacts_contact";
			byb = "contact";
			n = new string[] { "line_id", "amount", "name", "description", "unit_cost", "quantity", "tax1_name", "tax2_name", "tax1_percent", "tax2_percent", "type" };
			r = "lines_line";
			V = "line";
			byc = new string[] { "task_id" };
			w = "tasks_task";
			F = "task";
			D = new string[] { "staff_id" };
			byd = "staff_staff";
			bye = "staff";
			E = new string[] { "contact_id" };
			J = "contacts_contact";
			byf = "contact";
			byg = new string[] { "line_id", "name", "description", "unit_cost", "quantity", "amount", "tax1_name", "tax2_name", "tax1_percent", "tax2_percent", "type" };
			T = "lines_line";
			G = "line";
			// Must come after A is assigned, since byh copies its value.
			byh = new string[] { A };
		}

		public static string[] l;
		public static string bxz;
		public static string N;
		public static string[] u;
		public static string A;
		public static string I;
		public static string[] p;
		public static string C;
		public static string x;
		public static string[] W;
		public static string m;
		public static string H;
		public static string[] R;
		public static string e;
		public static string bya;
		public static string[] y;
		public static string d;
		public static string byb;
		public static string[] n;
		public static string r;
		public static string V;
		public static string[] byc;
		public static string w;
		public static string F;
		public static string[] D;
		public static string byd;
		public static string bye;
		public static string[] E;
		public static string J;
		public static string byf;
		public static string[] byg;
		public static string T;
		public static string G;
		public static string[] byh;
	}
}
