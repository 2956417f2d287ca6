/*
 * Describes one FROM source: a table with optional catalog, schema and alias, a nested query, a
 * nested join under a parent reference, or a function call. Every shorter constructor chains into
 * the eight-argument one. All fields except metadata are readonly, so a reference keeps its parts
 * after construction. GetRootTable follows parents and subqueries down to a plain table.
 */
namespace QueryEngine
{
	internal sealed class TableReference2 : IDescriptorWriter, IValueHolder
	{
		private readonly string catalog;

		private readonly string schema;

		private readonly string tableName;

		private readonly string alias;

		private readonly AliasRef joinClause;

		private readonly TableReference2 parent;

		private readonly IQueryTarget subquery;

		private readonly FunctionCall2 details;

		private QueryMetadata metadata;

		/// <summary>
		/// The function's Name() serves as both table name and alias.
		/// </summary>
		public TableReference2(FunctionCall2 function) : this(null, null, function.Name(), function.Name(), null, null, null, function)
		{
		}

		public TableReference2(string name) : this(null, null, name, name, null, null, null, null)
		{
		}

		public TableReference2(string name, string aliasName) : this(null, null, name, aliasName, null, null, null, null)
		{
		}

		public TableReference2(string catalogName, string schemaName, string name) : this(catalogName, schemaName, name, name, null, null, null, null)
		{
		}

		public TableReference2(string catalogName, string schemaName, string name, string aliasName) : this(catalogName, schemaName, name, aliasName, null, null, null, null)
		{
		}

		public TableReference2(IQueryTarget query, string name, string aliasName) : this(null, null, name, aliasName, null, null, query, null)
		{
		}

		/// <summary>
		/// Nested queries and nested joins get the fixed names "NESTED_QUERY" and "NESTED_JOIN", so
		/// only the alias tells them apart by name.
		/// </summary>
		public TableReference2(IQueryTarget query, string aliasName) : this(null, null, "NESTED_QUERY", aliasName, null, null, query, null)
		{
		}

		public TableReference2(string aliasName, TableReference2 parentTable) : this(null, null, "NESTED_JOIN", aliasName, null, parentTable, null, null)
		{
		}

		public TableReference2(string catalogName, string schemaName, string name, string aliasName, TableReference2 parentTable) : this(catalogName, schemaName, name, aliasName, null, parentTable, null, null)
		{
		}

		public TableReference2(string catalogName, string schemaName, string name, string aliasName, AliasRef join, TableReference2 parentTable, IQueryTarget query, FunctionCall2 function)
		{
			catalog = catalogName;
			schema = schemaName;
			tableName = name;
			alias = aliasName;
			joinClause = join;
			parent = parentTable;
			subquery = query;
			details = function;
		}

		public object Clone()
		{
			// The copy is shallow: join clause, parent, subquery, details and metadata are shared
			// with the original.
			TableReference2 copy = new TableReference2(catalog, schema, tableName, alias, joinClause, parent, subquery, details);
			copy.metadata = metadata;
			return copy;
		}

		public string GetCatalog()
		{
			return catalog;
		}

		public string GetSchema()
		{
			return schema;
		}

		public string GetTableName()
		{
			return tableName;
		}

		public string GetAlias()
		{
			return alias;
		}

		public AliasRef GetJoinClause()
		{
			return joinClause;
		}

		public TableReference2 GetParent()
		{
			return parent;
		}

		public IQueryTarget GetSubquery()
		{
			return subquery;
		}

		public FunctionCall2 GetDetails()
		{
			return details;
		}

		public string GetQualifiedName()
		{
			// Passing '\0' turns quoting off, since both quote checks compare against 0.
			return GetQualifiedNameQuoted('\0');
		}

		public string GetQualifiedNameQuoted(char quote)
		{
			// Uses the same char on both sides, so pairs such as '[' and ']' need
			// BuildQualifiedName.
			return BuildQualifiedName(quote, quote);
		}

		/// <summary>
		/// Appends catalog, schema and table in that order and skips null parts. Each present part
		/// is wrapped in the quote chars unless a char is 0. A "." goes before schema and table
		/// only when builder.B() is positive.
		/// </summary>
		public string BuildQualifiedName(char openQuote, char closeQuote)
		{
			SqlBuilder builder = new SqlBuilder();
			if (catalog != null)
			{
				if (openQuote != 0)
				{
					builder.eW(openQuote);
				}
				builder.eW(catalog);
				if (closeQuote != 0)
				{
					builder.eW(closeQuote);
				}
			}
			if (schema != null)
			{
				if (builder.B() > 0)
				{
					builder.eW(".");
				}
				if (openQuote != 0)
				{
					builder.eW(openQuote);
				}
				builder.eW(schema);
				if (closeQuote != 0)
				{
					builder.eW(closeQuote);
				}
			}
			if (tableName != null)
			{
				if (builder.B() > 0)
				{
					builder.eW(".");
				}
				if (openQuote != 0)
				{
					builder.eW(openQuote);
				}
				builder.eW(tableName);
				if (closeQuote != 0)
				{
					builder.eW(closeQuote);
				}
			}
			return builder.ToString();
		}

		public string GetDisplayName()
		{
			string text = GetTableName();
			// The alias is used instead when ParameterKind.h rejects the table name.
			if (!ParameterKind.h(text))
			{
				text = GetAlias();
			}
			return text;
		}

		public TableReference2 GetRootTable()
		{
			// Parents are followed before subqueries. For a nested join whose parent wraps a
			// subquery over table t, the parent step and then the subquery's FirstSource lead to
			// t's reference. With neither a parent nor a subquery, the reference itself is the
			// root.
			if (parent != null)
			{
				return parent.GetRootTable();
			}
			if (subquery != null)
			{
				TableReference2 first = subquery.FirstSource();
				if (first != null)
				{
					return first.GetRootTable();
				}
			}
			return this;
		}

		public void Accept(IVisitor visitor)
		{
			visitor.OnTableVisit(this);
		}

		public bool HasSubquery()
		{
			return subquery != null;
		}

		public bool HasParent()
		{
			return parent != null;
		}

		public bool HasDetails()
		{
			return details != null;
		}

		public bool HasJoinClause()
		{
			return GetJoinClause() != null;
		}

		public bool HasDifferentAlias()
		{
			// True when only an alias is set, or when both are set and MetadataHelper.HH reports
			// them different. A table name with a null alias gives false.
			bool result = (GetTableName() == null && GetAlias() != null) || (GetTableName() != null && GetAlias() != null && !MetadataHelper.HH(GetTableName(), GetAlias()));
			return result;
		}
	}
}
