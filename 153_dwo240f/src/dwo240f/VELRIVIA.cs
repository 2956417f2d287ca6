/*
 * Produces SQL text for DDL statements as a subclass of uu. It covers table renames, column
 * definitions, primary-key clauses and index renames. Identifiers pass through QuoteName: DW
 * doubles the closing delimiter and the shared gYk pattern wraps the result.
 */
using System;
using MelmeTro;
using dwo240f;
using dwo244b;

namespace dwo240f 
{
	class VELRIVIA: uu
    {
		/// <summary>
		/// Returns a RENAME TABLE statement only when the statement is a gYh whose action is a gYT;
		/// in every other case it returns null.
		/// </summary>
		public virtual string Vf(gYX statement)
        {
			var table = statement as gYh;
			var action = table != null ? table.w() : null;
			if (action is gYT) {
			    var rename = (gYT) action;
				var sb = new JqO();
				sb.Pu(@"RENAME TABLE ");
				if (statement.uM() != null) {
					sb.Pu(FormatName(statement.uM()));
				}

				sb.Pu(" TO ").Pu(FormatName(rename.uM()));
				return sb.ToString();
			} else {
				return null;
			}

		}
		
		public override string WW(gXN column)
		{
			var sb = new JqO();
			sb.Pu(QuoteName(column.s));
			// The type text comes from gYD.c using the column's J, g and D members.
			sb.Pu(" ").Pu(gYD.c(column.J, column.g, column.D));

			// NOT NULL is emitted when cbp is false or when p is set, so a column flagged p gets
			// NOT NULL even if cbp allows nulls.
			if (!column.cbp || column.p) {
				sb.Pu(" NOT NULL");
			}

			if (column.W) {
				sb.Pu(" UNIQUE");
			}

			if (!LA.Gh (column.cbq)) {
				sb.Pu(" IDENTITY");
			}

			if (!LA.Gh (column.V)) {
				// The default value is appended as given, without quoting.
				sb.Pu(" DEFAULT ").Pu (column.V);
			}
            
			return sb.ToString();
		}

		public override string WO(gXL<gXN> columns)
		{
			var sb = new JqO();
			var iterator = columns.Q();
			try {
				while(iterator.MoveNext()){
					gXN col = iterator.Current;
					if (col.p) {
						// sb.i() > 0 puts a comma only before the second and later key names.
						if (sb.i() > 0) {
							sb.Pu(", ");
						}

						sb.Pu(QuoteName(col.s));
					}
				}
				}finally{
				if(iterator != null)
					((IDisposable) iterator).Dispose();
			}

			if (sb.i() > 0) {
				// The prefix is inserted at position 0 after the list is built, so two key columns
				// a and b give PRIMARY KEY(a, b) with each name quoted. When no column has p set,
				// the base class decides.
				sb.EE(0, "PRIMARY KEY(");
				sb.Pu(")");
				return sb.ToString();
			} else {
				return base.WO(columns);
			}
		}
		
		public override string WJ(gIP alteration)
		{
			if (alteration is gIC) {
				var f = (gIC) alteration;
				if (gYY.INDEX == f.F()) {
					var sb = new JqO();
					sb.Pu(" RENAME ");
					// This cast assumes every index alteration of type gIC is also a gYC; any
					// other type throws InvalidCastException.
					var i = (gYC) alteration;
					sb.Pu(QuoteName(i.y().R())).Pu(" TO ").Pu(QuoteName(i.w().R()));
					return sb.ToString();
				}
			}

			return null;
		}

		/// <summary>
		/// Escapes a value by doubling each occurrence of the first character of close; it does not
		/// add the delimiters. For example, a"b becomes a""b with the default quote.
		/// </summary>
		public override string DW(string value, string open, string close)
		{
			if(LA.Gh(value)) return value;

			// An empty open or close string turns escaping off and returns the value unchanged; a
			// null one selects the double quote for both.
			if ((open != null && open.Length == 0) || (close != null && 0 == close.Length)) return value;

			if (open == null || null == close) {
				open = "\"";
				close = "\"";
			}

			var closeChar = close[0];
			var sb = new JqO();

			for (var k = 0; k < value.Length; k++) {
				var ch = value[k];
				if (ch == closeChar) {
					sb.Pu(ch);
				}

				sb.Pu(ch);
			}

			return sb.ToString();
		}

		/// <summary>
		/// One shared gYk holds the identifier pattern "{0}" in double quotes and the parameter
		/// pattern @{0}; VC returns this same instance.
		/// </summary>
		private static gYk sqlFormat = new gYk(@"""{0}""", "@{0}", false, true, false, false, false);

		public override gYk VC()
		{
			var k = sqlFormat;
			return k;
		}

		/// <summary>
		/// Quotes each non-null part of name.b() and joins them with DsW.l.D. Parts at index 3 or
		/// above are placed through arr.w at k - 3; null parts are skipped.
		/// </summary>
		private string FormatName(DsJ name)
		{
			var arr = new gEA<string>();
			var parts = name.b();
			for (var k = 0; k < parts.Length; k++) {
				if (parts[k] != null) {
					var tmp = QuoteName(parts[k]);
					if (k < 3) {
						arr.Add(tmp);
					} else {
						arr.w(k - 3, tmp);
					}
				}
			}
			return LA.Ej(DsW.l.D, arr);
		}

		private string QuoteName(string name)
		{
			// The name is escaped first and then wrapped by sqlFormat.j, so embedded double quotes
			// are doubled inside the result.
			var tmp = sqlFormat.j(this.DW(name, @"""", @""""));
			return tmp;
		}
	}
}
