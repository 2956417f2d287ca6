/*
 * Translates a parsed query into a search request URL. P() loads the table's definitions from Cat
 * and walks the where tree into a flat list of name/value/operator rows. Alongside it runs a list
 * of the logical operator seen before each row. BuildUrl rewrites that list through the
 * related-attribute rules, appends each row to the BaseUrl setting as a URL parameter, and
 * ApplyOrdering then adds sort parameters. Every lookup helper reads the loaded definitions, so
 * LoadIntrospection has to run first. O() reports whether a condition used the id column, which is
 * only known once P() has run.
 */
using System;

namespace bl160i {
	/// <summary>
	/// This class builds the search request URL from the conditions and the ordering of a query.
	/// </summary>
	internal class Cah : VEK {
		private CJE<LK> conditions;
		/// <summary>
		/// Each entry is { position of the row in conditions, as a string; logical operator
		/// recorded when that row was added }. These positions must be kept in step whenever
		/// conditions is rebuilt, because ApplyConditionalAttributes reads rows through them.
		/// </summary>
		private CJE<string[]> conditionOperators;
		private Vfz<string, Vfz<string, string>> introspection;
		private VQD query = null;
		private VVz columns = null;
		private String logicaloperator = "";
		private String tablename = "";
		private CEs settings = null;
		/// <summary>
		/// Set by CollectConditions when the column side of a condition is named id, compared
		/// before any urlname renaming.
		/// </summary>
		private bool byid = false;

		/// <summary>
		/// Tells whether the query filters on the id column.
		/// </summary>
		public bool O() {
			return this.byid;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="query"> The query that is translated into a request.</param>
		/// <param name="columns"> The columns of the queried table.</param>
		/// <param name="settings"> The connection settings.</param>
		public Cah(VQD query, VVz columns, CEs settings) {
			this.columns = columns;
			this.query = query;
			this.settings = settings;
		}

		private void LoadIntrospection() {
			// The name is lowercased because Cat stores its tables under lowercase keys such as
			// websearch and imagesearch. Cat.Q() builds those definitions on first use, before n
			// is read.
			this.tablename = this.query.u().ToLower();
			Cat.Q();
			this.introspection = Cat.n.T(this.tablename);
		}

		/// <summary>
		/// This method returns the request URL.
		/// </summary>
		public String P() {
			this.LoadIntrospection();

			// Clearing these lets one instance build a fresh URL on each call instead of carrying
			// rows over from an earlier call.
			this.logicaloperator = "";
			this.conditions = new CJE<LK>();
			this.conditionOperators = new CJE<string[]>();

			String a = this.BuildRequest();
			return a;
		}

		/// <summary>
		/// This method determines the request parameters from the conditions and the ordering.
		/// </summary>
		/// <returns></returns>
		private String BuildRequest() {
			String web_request = "";

			if (this.query.tl() != null)
			{
				this.CollectConditions(this.query.tl());
			}

			// Image searches get a fixed searchType=image row. It gets no entry in
			// conditionOperators, so the conditional rules never apply to it.
			if (this.query.u().ToLower().Equals("imagesearch") == true)
			{
				this.conditions.Add(new LK("searchType", "image", "="));
			}

			web_request = this.BuildUrl();

			// The ordering text is split on commas into entries of the form "column direction".
			// ApplyOrdering runs after BuildUrl, so sort parameters follow the condition
			// parameters.
			String[] columnsnotused = Lg.UI(this.O(this.query, false), ",");
			// Check to see if there are any ordering parameters that are needed still
			web_request = this.ApplyOrdering(web_request, columnsnotused);

			return web_request;
		}

		/// <summary>
		/// This method collects the conditions of the where clause
		/// </summary>
		private void CollectConditions(VQU a) {
			// The left subtree is visited before logicaloperator is set, so each leaf records the
			// operator set most recently during the walk. For x = 1 OR y = 2, the first row
			// records an empty operator and the second records Or.
			if (a is VQs)
			{
				VQs expressions = (VQs)a;
				// Capture also the ones inside parenthesis
				this.CollectConditions(expressions.s());
				// Any other logical operator aborts the whole build with an error.
				if (!(expressions.y() == Vhg.And || expressions.y() == Vhg.Or))
				{
					throw CKa.Q("500", "'{0}' is not supported for column '{1}' in ProviderGoogle.", expressions.y());
				}

				this.logicaloperator = expressions.y().ToString();

				this.CollectConditions(expressions.E());

			}
			else if (a is VhE)
			{
				String left = null;
				String right = null;
				Vph column = null;
				VCt location3 = new VCt();
				VCt location4 = new VCt();

				VhE op = (VhE)a;
				VBf operatortoken = op.s();
				try
				{
					if (op.T() is Vhp)
					{
						// Each side is resolved to a location whose bqw says whether it is a
						// column. Column references go through VEa.d with the table's columns, and
						// literals go through VEa.x. A side of any other kind keeps its fresh,
						// empty VCt.
						location3 = (VCt)VEa.d((Vhp)op.T(), (VCh)location3, this.columns, "other:internalcolumnname");
					}
					else if (op.T() is Vta)
					{
						location3 = (VCt)VEa.x((Vta)op.T(), (VCh)location3);
					}

					if (op.E() is Vhp)
					{
						location4 = (VCt)VEa.d((Vhp)op.E(), (VCh)location4, this.columns, "other:internalcolumnname");
					}
					else if (op.E() is Vta)
					{
						location4 = (VCt)VEa.x((Vta)op.E(), (VCh)location4);
					}
				}
				catch (LE e)
				{
					throw e;
				}

				// Check to see which side is the column
				if (location3.bqw == VEa.Vb.Column)
				{
					if (location4.bqw == VEa.Vb.Column)
					{
						return;
					}
					else
					{
						// The first argument is the column so assign properly
						column = location3.w;
						right = location4.N;
						left = location3.N;
					}
				}
				else if (location4.bqw != VEa.Vb.Column)
				{
					return;
				}
				else
				{
					// The second argument is the column so assign properly
					column = location4.w;
					left = location4.N;
					right = location3.N;
				}
				String Operation = op.N();

				bool comesfromrealcolumn = false;
				if (Lg.m("id", left))
				{
					this.byid = true;
				}

				// When the column lists supported operators (space-separated symbols, such as "=
				// !=" for Site), the condition's operator must equal one of them or the build
				// fails. A column without the list accepts any operator.
				if (!Lg.Qe(this.GetColumnProperty(column, "other:supportedoperators")))
				{
					bool operationsupported = false;
					String[] supportedoperators = Lg.UI(this.GetColumnProperty(column, "other:supportedoperators"), " ");

					// Check to see if the operation is supported by the particular column
					foreach (String supportedoperator in supportedoperators)
					{
						if (Lg.m(supportedoperator, Operation)) operationsupported = true;
					}

					if (!operationsupported)
					{
						throw new LE("500", "The column " + left + " Does not support the '" + operatortoken + "' operator.");
					}
				}

				if (!Lg.Qe(this.GetColumnProperty(column, "other:converttopastdates")))
				{
					if (Lg.m(this.GetColumnProperty(column, "other:converttopastdates"), "true"))
					{
						comesfromrealcolumn = true;
					}
				}
				// Boolean columns are sent as 0 or 1
				if (!Lg.Qe(this.GetColumnProperty(column, "other:integerboolean")) && Lg.m(this.GetColumnProperty(column, "other:integerboolean"), "true"))
				{
					// For integer-boolean columns such as DuplicateFilter, the literal false
					// becomes 0 and true becomes 1. Any other value passes through unchanged.
					if (Lg.m(right, "false")) right = "0";
					if (Lg.m(right, "true")) right = "1";
				}

				// If the column name and the URL parameter name differ, use the URL parameter name
				if (!Lg.Qe(this.GetColumnProperty(column, "other:urlname")))
				{
					// From here on the row carries the URL parameter name; for example,
					// SearchTerms becomes q. That is the name the rules in Cat match on.
					left = this.GetColumnProperty(column, "other:urlname");
				}

				// If the column needs to be converted, do it. 
				if (comesfromrealcolumn == true)
				{
					right = this.ConvertToPastDays(right);
				}
				if (Lg.Qe(this.logicaloperator))
				{
					this.logicaloperator = "";
				}

				// The stored position is the current count, which is the index the row is about to
				// take, so entry and row stay paired.
				this.conditionOperators.Add(new string[] { this.conditions.v().ToString(), this.logicaloperator });
				this.conditions.Add(new LK(left, right, Operation));
			}
		}

		/// <summary>
		/// This method converts a date into the number of days that have passed since then
		/// </summary>
		/// <param name="fieldvalue"> string to be converted</param>
		/// <returns> the converted date</returns>
		private String ConvertToPastDays(String fieldvalue)
		{
			String value = "0";

			// The result is the day difference between now and the date, prefixed with d. For
			// example, a difference of 200000 in ff() units gives 200000 / 86400 = 2 by integer
			// division, so the result is "d2".
			LB currentDateTime = LB.f();

			LB d = null;
			try
			{
				// Any parse failure is reported as an LE error naming the value.
				d = LB.v(fieldvalue);
			}
			catch (Exception)
			{
				// Invalid date format
				throw new LE("500", fieldvalue + " is not a valid date.");
			}

			// Assert the date is in the past
			if (currentDateTime.ff() >= d.ff())
			{
				// Calculate the days
				value = ((currentDateTime.ff() - d.ff()) / 86400L).ToString();
			}
			else
			{
				// A date later than now yields d1 rather than a negative count.
				value = "1";
			}

			String sDate = "d" + value;
			return sDate;
		}

		/// <summary>
		/// This method converts the incoming where search to attribute parameters for the web request.
		/// </summary>
		/// <returns></returns>
		private String BuildUrl() {

			// Order matters here. Related attributes rewrite the rows and renumber
			// conditionOperators first. The conditional rules then read rows through those
			// renumbered positions. Finally, excludeTerms rows made by the != rule are merged into
			// one comma-separated value.
			this.conditions = this.ExpandRelatedAttributes(this.conditions);

			this.ApplyConditionalAttributes();

			MergeValues(this.conditions, "excludeTerms", ",", true);

			String request = this.settings.eq("BaseUrl");

			for (int i = 0; i < this.conditions.v(); i++)
			{
				// The quote flag comes from urlparamneedsquotes, looked up by the row's parameter
				// name and parsed as an integer, with 0 when absent. A non-numeric value makes
				// int.Parse throw.
				int usequotes = Lg.Qe(this.GetColumnAttribute(this.conditions.B(i).C, "other:urlparamneedsquotes")) ? 0 : int.Parse(this.GetColumnAttribute(this.conditions.B(i).C, "other:urlparamneedsquotes"));
				request = CaQ.K(request, this.conditions.B(i).C, this.conditions.B(i).o, usequotes);
			}
			return request;
		}

		/// <summary>
		/// Rebuilds the rows in two passes. The first pass collects rows produced by the
		/// relatedattrs and relatedattrsstaticval rules, together with the indices of the rows they
		/// replace. The second pass appends every surviving row after all generated rows. For
		/// example, Site = 'x.com' (row siteSearch, x.com, =) becomes siteSearch x.com with
		/// operator eq plus siteSearchFilter i, and the original row is dropped.
		/// </summary>
		private CJE<LK> ExpandRelatedAttributes(CJE<LK> a) {
			CJE<LK> RowsCopy = new CJE<LK>();
			CJE<int> DeletedRows = new CJE<int>();
			for (int j = 0; j < a.v(); j++)
			{
				LK row = a.B(j);

				this.ApplyRelatedAttributes(row, j, "relatedattrs", false, RowsCopy, DeletedRows);
				this.ApplyRelatedAttributes(row, j, "relatedattrsstaticval", true, RowsCopy, DeletedRows);
			}

			CJE<string[]> RemappedOperators = new CJE<string[]>();
			for (int j = 0; j < a.v(); j++)
			{
				bool wasdeleterow = false;
				for (int i = 0; i < DeletedRows.v(); i++)
				{
					if (DeletedRows.B(i) == j)
						wasdeleterow = true;
				}

				// Operator entries follow their row: the entry for old index j is re-keyed to the
				// row's new position, which is RowsCopy's current count. Entries of dropped rows
				// are discarded, and generated rows get none.
				if (!wasdeleterow) {
					for (int k = 0; k < this.conditionOperators.v(); k++)
					{
						if (int.Parse(this.conditionOperators.B(k)[0]) == j)
							RemappedOperators.Add(new string[] { RowsCopy.v().ToString(), this.conditionOperators.B(k)[1] });
					}
					RowsCopy.Add(a.B(j));
				}
			}
			// The stored indices follow the kept rows to their new positions.
			this.conditionOperators = RemappedOperators;
			return RowsCopy;
		}

		private void ApplyRelatedAttributes(LK row, int index, string prefix, bool staticvalue, CJE<LK> newrows, CJE<int> deletedrows) {
			int i = 1;
			// Rules are read as prefix1, prefix2 and so on, and the scan stops at the first number
			// with no value, so a gap hides every later rule. Each rule has the form "source
			// target|operators", such as "q excludeTerms|ne".
			while (!Lg.Qe(this.GetAttribute(prefix + i)))
			{
				string attrvalue = this.GetAttribute(prefix + i);
				i++;

				string[] sidesplit = Lg.UI(attrvalue, "|");
				string[] names = Lg.UI(sidesplit[0], " ");
				string[] operators = Lg.UI(sidesplit[1], " ");

				if (Lg.m(row.C, names[0]))
				{
					bool matchvertical = false;
					String only = "";
					foreach (String onlyatime in operators)
					{
						// The row's symbol is turned into a code before matching (= to eq, != to
						// ne, > to lt), because the rules list codes. The matched code becomes the
						// new row's operator.
						if (Lg.m(ToOperatorCode(row.T), onlyatime))
						{
							matchvertical = true;
							only = onlyatime;
						}
					}

					if (matchvertical)
					{
						// relatedattrs copies the row's value under the target name.
						// relatedattrsstaticval instead splits the target at = into a fixed name
						// and value, as in siteSearchFilter=i.
						if (!staticvalue)
						{
							newrows.Add(new LK(names[1], row.o, only));
						}
						else
						{
							string[] pair = Lg.UI(names[1], "=");
							newrows.Add(new LK(pair[0], pair[1], only));
						}
						// The source index is recorded once per matching rule, so it may appear
						// more than once; the second pass only tests membership.
						deletedrows.Add(index);
					}
				}
			}
		}

		private static String ToOperatorCode(String a) {
			return ConvertOperator(a, false);
		}

		/// <summary>
		/// With b true, codes become symbols; with b false, symbols become codes. A value matching
		/// no listed form, such as like, is returned unchanged.
		/// </summary>
		private static String ConvertOperator(String a, bool b) {
			String res = a;
			if (b)
			{
				if (Lg.m(a, "eq")) res = "=";
				if (Lg.m(a, "ne")) res = "!=";
				if (Lg.m(a, "ne")) res = "<>";
				if (Lg.m(a, "lt")) res = ">";
				if (Lg.m(a, "st")) res = "<";
				if (Lg.m(a, "lte")) res = ">=";
				if (Lg.m(a, "ste")) res = "<=";
			}
			else
			{
				if (Lg.m(a, "=")) res = "eq";
				if (Lg.m(a, "!=")) res = "ne";
				if (Lg.m(a, "<>")) res = "ne";
				if (Lg.m(a, ">")) res = "lt";
				if (Lg.m(a, "<")) res = "st";
				if (Lg.m(a, ">=")) res = "lte";
				if (Lg.m(a, "<=")) res = "ste";
			}

			return res;
		}

		/// <summary>
		/// For each operator entry, the row it points at qualifies if it is named as a rule's
		/// source, uses =, and its recorded logical operator equals one of the rule's values. A
		/// qualifying row yields a target row with the same value. The first row giving a target
		/// name stays in conditions, and later ones are removed. Example: rows 0 and 1 on q yield
		/// orTerms a and orTerms b. Row 1 is deleted, and after merging a single orTerms a,b row is
		/// appended.
		/// </summary>
		private void ApplyConditionalAttributes() {
			CJE<LK> NewRows = new CJE<LK>();
			CJE<String> identitydetection = new CJE<String>();
			CJE<int> DeletedRows = new CJE<int>();
			for (int j = 0; j < this.conditionOperators.v(); j++)
			{
				int key = int.Parse(this.conditionOperators.B(j)[0]);
				String value = this.conditionOperators.B(j)[1];

				int i = 1;
				while (!Lg.Qe(this.GetAttribute("relatedattrswithconditionals" + i)))
				{
					string attrvalue = this.GetAttribute("relatedattrswithconditionals" + i);
					i++;

					string[] sidesplit = Lg.UI(attrvalue, "|");
					string[] names = Lg.UI(sidesplit[0], " ");
					string[] values = Lg.UI(sidesplit[1], " ");

					// Check to see if they use the right column with the equal operator
					if (Lg.m(this.conditions.B(key).C, names[0]) && Lg.m(this.conditions.B(key).T, "="))
					{
						bool matchvertical = false;
						foreach (String onlyvalue in values)
						{
							if (Lg.m(value, onlyvalue))
							{
								matchvertical = true;
							}
						}

						if (matchvertical)
						{
							NewRows.Add(new LK(names[1], this.conditions.B(key).o, "="));

							if (!identitydetection.Contains(names[1]))
								identitydetection.Add(names[1]);
							else
							{
								DeletedRows.Add(key);
							}
						}
					}
				}
			}

			foreach (String name in identitydetection)
				MergeValues(NewRows, name, ",", true);

			// Positions reach this list in ascending order, so removing from the end backwards
			// leaves the earlier positions pointing at the same rows.
			for (int j = DeletedRows.v() - 1; j >= 0; j--)
			{
				this.conditions.N(DeletedRows.B(j));
			}

			for (int j = 0; j < NewRows.v(); j++)
			{
				this.conditions.Add(NewRows.B(j));
			}
		}

		/// <summary>
		/// Joins the values of every row named b with separator c and writes the joined value into
		/// the rows that still carry that name. With d true, every match after the first is removed
		/// beforehand. Example: rows excludeTerms x and excludeTerms y become one row holding x,y.
		/// With no match, the list is left as it was and an empty string is returned.
		/// </summary>
		private static String MergeValues(CJE<LK> a, String b, String c, bool d) {
			String search = "";
			CJE<int> DeletedRows = new CJE<int>();
			CJE<String> identitydetection = new CJE<String>();
			for (int j = 0; j < a.v(); j++)
			{
				LK row = a.B(j);
				if (Lg.m(b, row.C))
				{
					search += row.o + c;
					if (identitydetection.Contains(b))
					{
						DeletedRows.Add(j);
					}
					else
					{
						identitydetection.Add(b);
					}
				}
			}

			if (d)
			{
				for (int j = DeletedRows.v() - 1; j >= 0; j--)
				{
					a.N(DeletedRows.B(j));
				}
			}
			if (search.Length > 0)
			{
				// Drops the final separator, so "x,y," becomes "x,y".
				search = CJw.N(search, 0, search.Length - c.Length);
			}

			for (int j = 0; j < a.v(); j++)
			{
				if (Lg.m(b, a.B(j).C))
				{
					a.B(j).o = search;
				}
			}

			return search;
		}

		/// <summary>
		/// Each non-empty entry must be "column direction", separated by a space. The column is
		/// looked up among the table's columns, and the entry is ignored if the found column's name
		/// differs. If orderbysupported is true, a sort parameter is added: Date gives date-sdate,
		/// with :a appended when the direction equals VQJ.Y. If it is false the build fails, and if
		/// it is absent nothing is added.
		/// </summary>
		private String ApplyOrdering(string request, String[] parametersnotuesd) {
			for (int i = 0; i < parametersnotuesd.Length; i++)
			{
				String[] pair;
				Vph columndef;
				if (Lg.Qe(parametersnotuesd[i]))
				{ } // Move on
				else
				{
					pair = Lg.UI(parametersnotuesd[i], " ");
					columndef = VEa.y(pair[0], this.columns);
					if (Lg.m(pair[0], columndef.w()) == true && Lg.Qe(this.GetColumnProperty(columndef, "other:orderbysupported")) == false && Lg.m(this.GetColumnProperty(columndef, "other:orderbysupported"), "true"))
						request = CaQ.K(request, "sort", pair[0].ToLower() + "-s" + pair[0].ToLower() + ((pair[1] == VQJ.Y.ToString()) ? ":a" : ""), 0);
					if (Lg.m(pair[0], columndef.w()) == true && Lg.Qe(this.GetColumnProperty(columndef, "other:orderbysupported")) == false && Lg.m(this.GetColumnProperty(columndef, "other:orderbysupported"), "false"))
					{
						throw new LE("500", "The column {0} does not support ordering.", pair[0]);
					}
				}
			}
			return request;
		}

		private String GetAttribute(String a) {
			// A table-level "attrs" entry takes precedence; otherwise the connection setting of
			// the same name is used. Null means the attribute is absent, which ends the numbered
			// rule scans.
			if (this.introspection != null && this.introspection.ContainsKey("attrs") == true && this.introspection.T("attrs").ContainsKey(a) == true)
			{
				return this.introspection.T("attrs").T(a);
			}
			else if (!Lg.Qe(this.settings.eq(a)))
			{
				return this.settings.eq(a);
			}
			else
				return null;
		}

		private String GetColumnAttribute(String a, String b) {
			// Checks the table-level "attrs" map first, then an entry keyed by the name a. Unlike
			// GetColumnProperty, there is no fallback to the column definition itself.
			if (this.introspection != null && this.introspection.ContainsKey("attrs") == true && this.introspection.T("attrs").ContainsKey(b) == true)
			{
				return this.introspection.T("attrs").T(b);
			}
			else if (this.introspection != null && this.introspection.ContainsKey(a) == true && this.introspection.T(a).ContainsKey(b) == true)
			{
				return this.introspection.T(a).T(b);
			}
			else
				return null;
		}

		private String GetColumnProperty(Vph a, String b) {
			// Lookup order is table-level "attrs", then the Cat entry under the column's w() name,
			// then the column's own property. The result is null when none of these supplies the
			// value.
			if (this.introspection != null && this.introspection.ContainsKey("attrs") == true && this.introspection.T("attrs").ContainsKey(b) == true)
			{
				return this.introspection.T("attrs").T(b);
			}
			else if (this.introspection != null && this.introspection.ContainsKey(a.w()) == true && this.introspection.T(a.w()).ContainsKey(b) == true)
			{
				return this.introspection.T(a.w()).T(b);
			}
			else if (!Lg.Qe(a.Q(b)))
			{
				return a.Q(b);
			}
			else
				return null;
		}
	}
}
