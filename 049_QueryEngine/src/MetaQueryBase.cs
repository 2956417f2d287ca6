/*
 * Rewrites meta queries for a DataConnection. Resolve checks the input against a fixed list of
 * sixteen SELECT statements over ASYS_ tables. For each entry that passes StringUtil.FY, it asks
 * the subclass's RewriteTableName for new text and reassigns the query from StringUtil.Fd. Entries
 * are tried in list order, so each later entry is tested against the text the earlier ones already
 * produced.
 */
namespace QueryEngine
{
	internal abstract class MetaQueryBase : INameResolver
	{
		/// <summary>
		/// Set once by the constructor and open to subclasses and the rest of the assembly.
		/// </summary>
		protected internal DataConnection context;

		private static string[] metaQueries = new string[16]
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

		public MetaQueryBase(DataConnection connection)
		{
			this.context = connection;
		}

		public string Resolve(string query)
		{
			for (int i = 0; i < MetaQueryBase.metaQueries.Length; i++)
			{
				// The exact list entry goes to RewriteTableName, not the matched input, so a
				// subclass can key its rewrite on these fixed strings.
				if (StringUtil.FY(query, MetaQueryBase.metaQueries[i], true))
				{
					string rewritten = this.RewriteTableName(MetaQueryBase.metaQueries[i]);
					query = StringUtil.Fd(query, MetaQueryBase.metaQueries[i], rewritten);
				}
			}
			return query;
		}

		/// <summary>
		/// Wraps each value in single quotes and joins them with ", ", for example {a, b} gives
		/// 'a', 'b'. Embedded quotes are doubled. Returns null when the array is null or empty.
		/// </summary>
		protected internal static string JoinQuoted(string[] values)
		{
			string result;
			if (values == null || values.Length == 0)
			{
				result = null;
			}
			else
			{
				TextBuilder builder = new TextBuilder();
				for (int i = 0; i < values.Length; i++)
				{
					if (builder.k() > 0)
					{
						builder.NV(", ");
					}
					builder.NV("'").NV(values[i] == null ? values[i] : values[i].Replace("'", "''")).NV("'");
				}
				result = builder.ToString();
			}
			return result;
		}

		protected internal abstract string RewriteTableName(string metaQuery);
	}
}
