/*
 * Rewrites known meta-query texts into resolver-specific SQL. ResolveName scans the fixed
 * MetaQueries list and splices in GetQuery's text for each entry found. JoinQuoted builds quoted
 * value lists.
 */
namespace QueryEngine
{
	internal abstract class SchemaQueryBase2 : INameResolver
	{
		public SchemaQueryBase2(DataConnection a)
		{
			this.Connection = a;
		}

		/// <summary>
		/// Receives the exact MetaQueries entry that matched and returns the text that replaces it.
		/// </summary>
		protected internal abstract string GetQuery(string query);

		public string ResolveName(string a)
		{
			// Entries are tried in array order against the text as rewritten so far; text matching
			// no entry comes back unchanged.
			for (int b = 0; b < SchemaQueryBase2.MetaQueries.Length; b++)
			{
				bool f = StringUtil.k(a, SchemaQueryBase2.MetaQueries[b], true);
				if (f)
				{
					string d = this.GetQuery(SchemaQueryBase2.MetaQueries[b]);
					a = StringUtil.Td(a, SchemaQueryBase2.MetaQueries[b], d);
				}
			}
			string e = a;
			return e;
		}

		/// <summary>
		/// Returns null for a null or empty array; values are wrapped in single quotes with
		/// embedded quotes doubled.
		/// </summary>
		protected internal static string JoinQuoted(string[] a)
		{
			bool f = a != null && a.Length != 0;
			string result;
			if (!f)
			{
				result = null;
			}
			else
			{
				SqlBuilder b = new SqlBuilder();
				for (int d = 0; d < a.Length; d++)
				{
					bool f2 = b.C() > 0;
					if (f2)
					{
						b.Py(", ");
					}
					// Example: {a, o'b} gives 'a', 'o''b'.
					b.Py("'").Py(a[d] == null ? a[d] : a[d].Replace("'", "''")).Py("'");
				}
				result = b.ToString();
			}
			return result;
		}

		private static string[] MetaQueries = new string[]
		{
			"SELECT * FROM ASYS_TABLES",
			"SELECT * FROM ASYS_VIEWS",
			"SELECT * FROM ASYS_TABLECOLUMNS",
			"SELECT * FROM ASYS_VIEWCOLUMNS",
			"SELECT * FROM ASYS_PROCEDURES",
			"SELECT * FROM ASYS_FUNCTIONS",
			"SELECT * FROM ASYS_PROCEDUREPARAMETERS",
			"SELECT * FROM ASYS_FUNCTIONPARAMETERS",
			"SELECT * FROM ASYS_CONSTRAINTS",
			"SELECT * FROM ASYS_CHECKCONSTRAINTS",
			"SELECT * FROM ASYS_CONSTRAINTCOLUMNS",
			"SELECT * FROM ASYS_FOREIGNKEYCONSTRAINTS",
			"SELECT * FROM ASYS_FOREIGNKEYS",
			"SELECT * FROM ASYS_VIEWCONSTRAINTS",
			"SELECT * FROM ASYS_VIEWCONSTRAINTCOLUMNS",
			"SELECT * FROM ASYS_VIEWFOREIGNKEYS"
		};

		protected internal DataConnection Connection;
	}
}
