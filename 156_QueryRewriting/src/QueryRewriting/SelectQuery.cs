/*
 * Represents a table or subquery reference in a parsed statement. It holds a qualified name both
 * as catalog, schema and name fields and as a parts array, plus an alias, optional where, parent
 * and nested-source links, and modifiers. Instances are created only through QueryBuilder: Build
 * fills the parts array and defaults the alias, then the private constructor copies every builder
 * field. The two nested builders are shortcuts that fix the name and set one link. GetResult
 * copies a query by feeding its values into a fresh builder, and RenderWithQuotes turns the parts
 * back into dotted text.
 */
using System;

namespace QueryRewriting
{
	public sealed class SelectQuery : IVisitorTarget, IResultHolder
	{
		public sealed class QueryBuilder
		{
			internal string name;

			internal string alias = null;

			internal TableSource2 source = null;

			internal string catalog = null;

			internal string schema = null;

			internal TableSource where = null;

			internal SelectQuery parent = null;

			internal ColumnSetNode nestedSource = null;

			internal TableReference modifiers = null;

			internal QueryOrdering ordering = null;

			internal string[] parts = null;

			internal int limit = -1;

			internal QueryFlags2 flags = null;

			internal IResultHolder compound = null;

			public QueryBuilder(string name)
			{
				this.name = name;
			}

			public QueryBuilder(string catalog, string schema, string name)
			{
				this.catalog = catalog;
				this.schema = schema;
				this.name = name;
			}

			/// <summary>
			/// Copies references, not objects: the new builder shares the query's where, parent,
			/// nested source, source and parts array until Build clones the parts.
			/// </summary>
			public QueryBuilder(SelectQuery query)
			{
				this.name = query.GetName();
				this.alias = query.GetAlias();
				this.source = query.GetSource();
				this.catalog = query.GetCatalog();
				this.schema = query.GetSchema();
				this.where = query.GetWhere();
				this.parent = query.GetParent();
				this.nestedSource = query.GetNestedSource();
				this.modifiers = query.GetModifiers();
				this.ordering = query.GetOrdering();
				this.parts = query.GetNameParts();
				this.limit = query.limit;
				this.flags = query.flags;
				this.compound = query.compound;
			}

			public SelectQuery.QueryBuilder WithName(string value)
			{
				this.name = value;
				SelectQuery.QueryBuilder result = this;
				return result;
			}

			public SelectQuery.QueryBuilder WithAlias(string value)
			{
				this.alias = value;
				SelectQuery.QueryBuilder result = this;
				return result;
			}

			public SelectQuery.QueryBuilder WithSource(TableSource2 value)
			{
				this.source = value;
				SelectQuery.QueryBuilder result = this;
				return result;
			}

			public SelectQuery.QueryBuilder WithCatalog(string value)
			{
				this.catalog = value;
				SelectQuery.QueryBuilder result = this;
				return result;
			}

			public SelectQuery.QueryBuilder WithSchema(string value)
			{
				this.schema = value;
				SelectQuery.QueryBuilder result = this;
				return result;
			}

			public SelectQuery.QueryBuilder WithWhere(TableSource value)
			{
				this.where = value;
				SelectQuery.QueryBuilder result = this;
				return result;
			}

			public SelectQuery.QueryBuilder WithParent(SelectQuery value)
			{
				this.parent = value;
				SelectQuery.QueryBuilder result = this;
				return result;
			}

			public SelectQuery.QueryBuilder WithNestedSource(ColumnSetNode value)
			{
				this.nestedSource = value;
				SelectQuery.QueryBuilder result = this;
				return result;
			}

			public SelectQuery.QueryBuilder WithModifiers(TableReference value)
			{
				this.modifiers = value;
				SelectQuery.QueryBuilder result = this;
				return result;
			}

			public SelectQuery.QueryBuilder WithOrdering(QueryOrdering value)
			{
				this.ordering = value;
				SelectQuery.QueryBuilder result = this;
				return result;
			}

			public SelectQuery.QueryBuilder WithParts(string[] value)
			{
				this.parts = value;
				SelectQuery.QueryBuilder result = this;
				return result;
			}

			public SelectQuery.QueryBuilder WithLimit(int value)
			{
				this.limit = value;
				SelectQuery.QueryBuilder result = this;
				return result;
			}

			public SelectQuery.QueryBuilder WithFlags(QueryFlags2 value)
			{
				this.flags = value;
				SelectQuery.QueryBuilder result = this;
				return result;
			}

			public SelectQuery.QueryBuilder WithCompound(IResultHolder value)
			{
				this.compound = value;
				SelectQuery.QueryBuilder result = this;
				return result;
			}

			/// <summary>
			/// Build writes catalog, schema and name into a copy of a supplied parts array, which
			/// must hold at least three slots, so the query it came from keeps its own parts.
			/// </summary>
			public SelectQuery Build()
			{
				// With no parts supplied, a fresh three-slot array is laid out as catalog, schema,
				// name, which is the layout RenderWithQuotes reads.
				bool flag = this.parts == null;
				if (flag)
				{
					SelectQuery.QueryBuilder builder = this;
					string[] array = new string[3];
					array[0] = this.catalog;
					array[1] = this.schema;
					array[2] = this.name;
					builder.parts = array;
				}
				else
				{
					// The clone is needed because the next lines overwrite slots, and the array
					// may be the one another SelectQuery still holds (see the copy constructor and
					// GetResult).
					this.parts = (string[])this.parts.Clone();
					// Catalog and schema are each combined with the existing slot by
					// StringUtil2.Coalesce, and the result goes back into both the field and the
					// array so the two stay in step; GetResult relies on this because it passes
					// only parts, not catalog or schema.
					this.catalog = StringUtil2.Coalesce(this.catalog, this.parts[0]);
					this.parts[0] = this.catalog;
					this.schema = StringUtil2.Coalesce(this.schema, this.parts[1]);
					this.parts[1] = this.schema;
					// The builder's name always replaces slot 2, so WithName after WithParts
					// renames the copy.
					this.parts[2] = this.name;
				}
				// When no alias was given, the alias becomes the name, e.g. a builder for "orders"
				// with no WithAlias yields alias "orders"; HasDistinctAlias then reports false.
				bool flag2 = this.alias == null;
				if (flag2)
				{
					this.alias = this.name;
				}
				SelectQuery result = new SelectQuery(this);
				return result;
			}
		}

		/// <summary>
		/// Builds a query named "NESTED_QUERY" that wraps a ColumnSetNode; if WithAlias is never
		/// called, Build makes the alias "NESTED_QUERY" as well.
		/// </summary>
		public sealed class NestedQueryBuilder
		{
			internal readonly ColumnSetNode nestedSource;

			internal string alias = null;

			public NestedQueryBuilder(ColumnSetNode nestedSource)
			{
				this.nestedSource = nestedSource;
			}

			public SelectQuery.NestedQueryBuilder WithAlias(string value)
			{
				this.alias = value;
				SelectQuery.NestedQueryBuilder result = this;
				return result;
			}

			public SelectQuery BuildNested()
			{
				SelectQuery result = new SelectQuery.QueryBuilder("NESTED_QUERY").WithAlias(this.alias).WithNestedSource(this.nestedSource).Build();
				return result;
			}
		}

		/// <summary>
		/// Builds a query named "NESTED_JOIN" whose parent is the joined query, so GetRootQuery on
		/// the result walks into that query.
		/// </summary>
		public sealed class NestedJoinBuilder
		{
			internal readonly SelectQuery joined;

			internal string alias = null;

			public NestedJoinBuilder(SelectQuery joined)
			{
				this.joined = joined;
			}

			public SelectQuery.NestedJoinBuilder WithAlias(string value)
			{
				this.alias = value;
				SelectQuery.NestedJoinBuilder result = this;
				return result;
			}

			public SelectQuery BuildJoin()
			{
				SelectQuery result = new SelectQuery.QueryBuilder("NESTED_JOIN").WithAlias(this.alias).WithParent(this.joined).Build();
				return result;
			}
		}

		private readonly string catalog;

		private readonly string schema;

		private readonly string name;

		private readonly string alias;

		private readonly TableSource where;

		private readonly SelectQuery parent;

		private readonly ColumnSetNode nestedSource;

		private readonly TableSource2 source;

		private readonly TableReference modifiers;

		private readonly QueryOrdering ordering;

		/// <summary>
		/// Laid out by Build as catalog, schema, name in slots 0 to 2; a longer array supplied
		/// through WithParts keeps its extra slots.
		/// </summary>
		private readonly string[] parts;

		private int limit;

		private QueryFlags2 flags;

		private IResultHolder compound;

		/// <summary>
		/// Name given to queries created by ForTable; HasNoName compares against it.
		/// </summary>
		private static readonly string unnamedMarker = "____";

		private SelectQuery(SelectQuery.QueryBuilder builder)
		{
			this.parts = builder.parts;
			this.catalog = builder.catalog;
			this.schema = builder.schema;
			this.name = builder.name;
			this.alias = builder.alias;
			this.source = builder.source;
			this.where = builder.where;
			this.parent = builder.parent;
			this.nestedSource = builder.nestedSource;
			this.modifiers = builder.modifiers;
			this.ordering = builder.ordering;
			this.limit = builder.limit;
			this.flags = builder.flags;
			this.compound = builder.compound;
		}

		/// <summary>
		/// Creates an alias-only reference whose name is the unnamed marker, so HasNoName returns
		/// true for it.
		/// </summary>
		public static SelectQuery ForTable(string alias)
		{
			SelectQuery query = new SelectQuery.QueryBuilder(SelectQuery.unnamedMarker).WithAlias(alias).Build();
			return query;
		}

		/// <summary>
		/// Where, nested source and compound are cloned and the parent is copied recursively
		/// through its own GetResult. Source, modifiers, ordering and flags are shared by
		/// reference. Build clones the parts and takes catalog and schema from them, because this
		/// builder starts with null catalog and schema.
		/// </summary>
		public object GetResult()
		{
			object copy = new SelectQuery.QueryBuilder(this.name).WithParts(this.parts).WithAlias(this.alias).WithWhere((this.where != null) ? ((TableSource)this.where.Clone()) : null).WithParent((this.parent != null) ? ((SelectQuery)this.parent.GetResult()) : null).WithNestedSource((this.nestedSource != null) ? ((ColumnSetNode)this.nestedSource.Clone()) : null).WithSource(this.source).WithModifiers(this.modifiers).WithOrdering(this.ordering).WithFlags(this.flags).WithCompound((this.compound != null) ? ((IResultHolder)this.compound.GetResult()) : null).Build();
			return copy;
		}

		public string GetCatalog()
		{
			string value = this.catalog;
			return value;
		}

		public string GetSchema()
		{
			string value = this.schema;
			return value;
		}

		public string GetName()
		{
			string value = this.name;
			return value;
		}

		public string GetAlias()
		{
			string value = this.alias;
			return value;
		}

		public TableSource GetWhere()
		{
			TableSource value = this.where;
			return value;
		}

		public SelectQuery GetParent()
		{
			SelectQuery value = this.parent;
			return value;
		}

		public ColumnSetNode GetNestedSource()
		{
			ColumnSetNode value = this.nestedSource;
			return value;
		}

		public TableSource2 GetSource()
		{
			TableSource2 value = this.source;
			return value;
		}

		/// <summary>
		/// The '\0' character means "no quoting" throughout the render methods.
		/// </summary>
		public string Render()
		{
			string value = this.RenderQuoted('\0');
			return value;
		}

		public string RenderQuoted(char quote)
		{
			string text = this.RenderWithQuotes(quote, quote);
			return text;
		}

		public string RenderWithQuotes(char openQuote, char closeQuote)
		{
			// Only qualified references go through parts; a bare name such as "orders" renders as
			// the name field alone, quoted if requested.
			bool flag = this.catalog != null || this.schema != null;
			string result;
			if (flag)
			{
				ResultList<string> list = new ResultList<string>();
				int index = 0;
				while (true)
				{
					bool flag2 = index < this.parts.Length;
					if (!flag2)
					{
						break;
					}
					// Null slots are dropped entirely, e.g. parts {null, "dbo", "t"} renders
					// "dbo.t".
					bool flag3 = this.parts[index] == null;
					if (!flag3)
					{
						TextBuilder builder = new TextBuilder();
						// An empty slot still adds an empty entry to the list but gets no quotes,
						// e.g. {"", "s", "t"} gives entries "", "s", "t".
						bool flag4 = !StringUtil2.IsNullOrEmpty(this.parts[index]);
						if (flag4)
						{
							bool flag5 = openQuote != '\0';
							if (flag5)
							{
								builder.Append(openQuote);
							}
							builder.Append(this.parts[index]);
							bool flag6 = closeQuote != '\0';
							if (flag6)
							{
								builder.Append(closeQuote);
							}
						}
						// Slots 0 to 2 append in order; any extra slot i goes to list position
						// i-3, e.g. {"c", "s", "t", "x"} becomes entries x, c, s, t.
						bool flag7 = index < 3;
						if (flag7)
						{
							list.Add(builder.ToString());
						}
						else
						{
							list.Insert(index - 3, builder.ToString());
						}
					}
					index++;
				}
				result = StringUtil2.Join(".", list);
			}
			else
			{
				result = this.QuoteName(openQuote, closeQuote);
			}
			return result;
		}

		/// <summary>
		/// Only openQuote is tested: when it is set, both characters are concatenated around the
		/// name; otherwise the name is returned unchanged.
		/// </summary>
		private string QuoteName(char openQuote, char closeQuote)
		{
			string result;
			bool flag = openQuote != '\0';
			if (flag)
			{
				result = openQuote + this.name + closeQuote;
			}
			else
			{
				result = this.name;
			}
			return result;
		}

		/// <summary>
		/// Falls back to the alias only when the name fails ColumnBinding.IsValidIdentifier and an
		/// alias exists; otherwise the name is returned as it is, even if it is invalid.
		/// </summary>
		public string GetDisplayName()
		{
			string displayName = this.GetName();
			bool flag = !ColumnBinding.IsValidIdentifier(displayName) && this.alias != null;
			if (flag)
			{
				displayName = this.alias;
			}
			return displayName;
		}

		public string[] GetNameParts()
		{
			string[] result = this.parts;
			return result;
		}

		/// <summary>
		/// Parent links take priority over the nested source. For a NESTED_JOIN over query P, where
		/// P has no parent or nested source, the result is P. A nested source whose GetSelectQuery
		/// returns null leaves this query as the root.
		/// </summary>
		public SelectQuery GetRootQuery()
		{
			SelectQuery result;
			bool flag = this.parent != null;
			if (flag)
			{
				result = this.parent.GetRootQuery();
			}
			else
			{
				bool flag2 = this.nestedSource != null;
				if (flag2)
				{
					SelectQuery query = this.nestedSource.GetSelectQuery();
					bool flag3 = query != null;
					if (flag3)
					{
						result = query.GetRootQuery();
						return result;
					}
				}
				result = this;
			}
			return result;
		}

		public TableReference GetModifiers()
		{
			TableReference result = this.modifiers;
			return result;
		}

		public QueryOrdering GetOrdering()
		{
			QueryOrdering result = this.ordering;
			return result;
		}

		public QueryFlags2 GetFlags()
		{
			QueryFlags2 result = this.flags;
			return result;
		}

		public void Accept(IVisitor visitor)
		{
			visitor.VisitQuery(this);
		}

		public bool HasNestedSource()
		{
			bool result = this.nestedSource != null;
			return result;
		}

		public bool HasParent()
		{
			bool result = this.parent != null;
			return result;
		}

		public bool HasSource()
		{
			bool result = this.source != null;
			return result;
		}

		/// <summary>
		/// Only nested source, parent and where are checked; a query that has just a source or
		/// modifiers still counts as empty.
		/// </summary>
		public bool IsEmpty()
		{
			return !this.HasNestedSource() && !this.HasParent() && !this.HasWhere();
		}

		public bool HasNoName()
		{
			bool result = StringUtil2.AreEqual(this.name, SelectQuery.unnamedMarker);
			return result;
		}

		public bool HasWhere()
		{
			bool result = this.GetWhere() != null;
			return result;
		}

		public bool HasModifiers()
		{
			bool result = this.modifiers != null;
			return result;
		}

		/// <summary>
		/// True when an alias exists and the name is null or differs by ordinal Equals, e.g. name
		/// "t" with alias "x" gives true, and alias "t" gives false.
		/// </summary>
		public bool HasDistinctAlias()
		{
			bool flag = this.GetName() == null && this.GetAlias() != null;
			flag = (flag || (this.GetName() != null && this.GetAlias() != null && !this.GetName().Equals(this.GetAlias())));
			return flag;
		}

		public static SelectQuery.QueryBuilder StartBuilder(string name)
		{
			SelectQuery.QueryBuilder result = new SelectQuery.QueryBuilder(name);
			return result;
		}

		public static SelectQuery.QueryBuilder BuilderFrom(SelectQuery query)
		{
			SelectQuery.QueryBuilder result = new SelectQuery.QueryBuilder(query);
			return result;
		}

		public static SelectQuery.QueryBuilder StartQualified(string catalog, string schema, string name)
		{
			SelectQuery.QueryBuilder result = new SelectQuery.QueryBuilder(catalog, schema, name);
			return result;
		}

		public static SelectQuery.NestedQueryBuilder StartNestedQuery(ColumnSetNode nestedSource)
		{
			SelectQuery.NestedQueryBuilder result = new SelectQuery.NestedQueryBuilder(nestedSource);
			return result;
		}

		public static SelectQuery.NestedJoinBuilder StartNestedJoin(SelectQuery joined)
		{
			SelectQuery.NestedJoinBuilder result = new SelectQuery.NestedJoinBuilder(joined);
			return result;
		}
	}
}
