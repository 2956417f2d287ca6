/*
 * Turns a parsed select statement into a relative search path with a query string. Build
 * lower-cases the table name, resets the lists and calls BuildUrl. BuildUrl maps the table to an
 * endpoint, adds a count parameter from the query limit, and walks the WHERE clause with
 * AddCondition to collect name/value pairs from equality comparisons. BuildQueryString then joins
 * those pairs and URL-encodes each value. Column names are resolved through the
 * DescriptorCollection given to SetResolver, so SetResolver must run before Build for column
 * attributes to apply.
 */
using System;

namespace QueryEngine
{
	///<summary>Builds the request path and query string of a search from a select statement.</summary>
	internal partial class SearchQueryBuilder : ColumnListBuilder
	{
		/// <summary>
		/// Recreated empty on each Build call, then filled by BuildUrl and AddCondition.
		/// </summary>
		public SequenceView<QueryParam> parameters;
		public SequenceView<string> pathSegments;
		private string tableName;

		public void SetResolver(DescriptorCollection resolver)
		{
			this.resolver = resolver;
		}

		private ISqlExpression source = null;
		private DescriptorCollection resolver = null;

		public SearchQueryBuilder(ISqlExpression source)
		{
			this.source = source;
		}

		/// <summary>
		/// The separator is "&amp;" when url already contains "?" and "?" otherwise, and it is
		/// added only when at least one parameter exists. Parameters named "id", in any case, are
		/// left out; names are lower-cased and values URL-encoded. Every pair except the one at the
		/// last index gets a trailing "&amp;".
		/// </summary>
		private string BuildQueryString(string url)
		{
			string query = "";
			int count = parameters.Count();

			if (count > 0)
			{
				if (url.IndexOf("?") != -1)
				{
					query += "&";
				}
				else
				{
					query += "?";
				}
			}

			for (int i = 0; i < count; i++)
			{
				if (!MetadataHelper.EqualsIgnoreCase(parameters.Get(i).name, "id"))
				{
					string pair = parameters.Get(i).name.ToLower();
					pair += "=";
					pair += MetadataHelper.UrlEncode(parameters.Get(i).Value);
					if (i == count - 1)
					{
						query += pair;
					}
					else
					{
						query = query + pair + "&";
					}
				}
			}

			return query;
		}

		public string Build()
		{
			this.tableName = source.GetTableName().ToLower();
			pathSegments = new SequenceView<string>();
			parameters = new SequenceView<QueryParam>();
			return BuildUrl();
		}

		private string BuildUrl()
		{
			// Keys are lower-case, matching the tableName that Build lower-cases.
			TypedHashtable<string, string> endpoints = new TypedHashtable<string, string>();
			endpoints.Set("imagesearch", "images/search");
			endpoints.Set("videosearch", "videos/search");
			endpoints.Set("newssearch", "news/search");
			endpoints.Set("websearch", "search");
			endpoints.Set("search", "search");
			endpoints.Set("spellingsuggestions", "suggestions");

			// A limit of -1 or above 100 becomes DefaultCount (50) for the "search" table and
			// MaxCount (100) for the other tables. A limit from 1 to 100 is used as given. A limit
			// of 0, or any value below -1, adds no count. For LIMIT 250 on newssearch, the count
			// is 100.
			int count = ((SelectQuery)source).GetLimit();
			if (count == -1 || count > 100)
			{
				if (MetadataHelper.EqualsIgnoreCase(this.tableName, "search"))
				{
					count = DefaultCount;
				}
				else
				{
					count = MaxCount;
				}
				parameters.Add(new QueryParam("count", count.ToString()));
			}
			else if (count > 0 && count <= 100)
			{
				parameters.Add(new QueryParam("count", count.ToString()));
			}

			if (source.GetConstraint() != null)
			{
				// Only constraints that AddCondition recognises add parameters; any others are
				// ignored.
				AddCondition(source.GetConstraint());
			}

			string url = "";
			url += endpoints.Get(this.tableName.ToLower());
			url += BuildQueryString(url);
			return url;
		}

		private void AddCondition(SqlExpression condition)
		{
			// Only AND nodes are descended. An OR node, or any other logical operator, adds
			// nothing from either side.
			if (condition is LogicalCondition)
			{
				LogicalCondition logical = (LogicalCondition)condition;
				if (logical.GetOperator() == LogicalOperator.And)
				{
					AddCondition(logical.Left());
					AddCondition(logical.Right());
				}
			}
			else if (condition is ComparisonCondition)
			{
				ComparisonCondition comparison = (ComparisonCondition)condition;
				ToggleFlag op = comparison.GetOperator();
				string name = null;
				string value = null;
				ColumnInfo left = new ColumnInfo();
				ColumnInfo right = new ColumnInfo();

				if (comparison.Left() is CommandType)
				{
					left = ResolveColumn((CommandType)comparison.Left());
				}
				else if (comparison.Left() is ColumnDefinition2)
				{
					left = ResolveLiteral((ColumnDefinition2)comparison.Left());
				}

				if (comparison.Right() is CommandType)
				{
					right = ResolveColumn((CommandType)comparison.Right());
				}
				else if (comparison.Right() is ColumnDefinition2)
				{
					right = ResolveLiteral((ColumnDefinition2)comparison.Right());
				}

				// Exactly one side must be a column. Both column = literal and literal = column
				// yield a name and a value, while two columns, or two non-columns, are skipped.
				// For WHERE 'cats' = query, the name is the resolved name of query and the value
				// is "cats".
				if (left.kind == ColumnKind.Column)
				{
					if (right.kind == ColumnKind.Column) return;
					value = right.name;
					name = left.name;
				}
				else
				{
					if (right.kind != ColumnKind.Column) return;
					name = right.name;
					value = left.name;
				}

				// Only equality comparisons add a parameter. When the column's "other:urlname"
				// attribute is set, it replaces the name used in the query string.
				if (op == ToggleFlag.Equal)
				{
					QueryEngine.ColumnInfo column = this.FindColumn(name);
					if (!MetadataHelper.IsNullOrEmpty(column.GetAttribute("other:urlname")))
					{
						name = column.GetAttribute("other:urlname");
					}
					parameters.Add(new QueryParam(name, value));
				}
			}
		}

		/// <summary>
		/// The kind is Column even when the resolver finds no such column, and the name then stays
		/// "". An "other:internalcolumnname" attribute is used in preference to the column's own
		/// name.
		/// </summary>
		private ColumnInfo ResolveColumn(CommandType reference)
		{
			ColumnInfo info = new ColumnInfo();
			info.kind = ColumnKind.Column;
			QueryEngine.ColumnInfo column = this.FindColumn(reference.ColumnName());
			if (column != null)
			{
				info.column = column;
				string name = column.GetAttribute("other:internalcolumnname");
				if (MetadataHelper.IsNullOrEmpty(name))
				{
					name = column.Name();
				}
				info.name = name;
			}
			return info;
		}

		/// <summary>
		/// The kind follows the literal's data type. A Null literal gets kind Null and a null name,
		/// while any other type keeps Unknown along with its text.
		/// </summary>
		private ColumnInfo ResolveLiteral(ColumnDefinition2 literal)
		{
			ColumnInfo info = new ColumnInfo();
			DataValue value = literal.Evaluate();
			if (value.GetDataType() == ParameterDirection2.String)
			{
				info.kind = ColumnKind.String;
			}
			else if (value.GetDataType() == ParameterDirection2.Number)
			{
				info.kind = ColumnKind.Number;
			}
			else if (value.GetDataType() == ParameterDirection2.Date)
			{
				info.kind = ColumnKind.Date;
			}
			info.name = value.GetText(null);
			if (value.GetDataType() == ParameterDirection2.Null)
			{
				info.kind = ColumnKind.Null;
				info.name = null;
			}
			return info;
		}

		/// <summary>
		/// Returns null when no resolver is set or it is empty; otherwise it returns the resolver's
		/// AddItem result for the name.
		/// </summary>
		private QueryEngine.ColumnInfo FindColumn(string name)
		{
			QueryEngine.ColumnInfo column = null;
			if (this.resolver != null && !this.resolver.IsEmpty())
			{
				column = this.resolver.AddItem(name);
			}
			return column;
		}

		/// <summary>
		/// The count values BuildUrl uses when the limit is missing or over 100. They are public
		/// static fields, not constants.
		/// </summary>
		public static int MaxCount = 100;
		public static int DefaultCount = 50;

		/// <summary>
		/// The result of resolving one side of a comparison: name holds a column's name or a
		/// literal's text, and kind tells which of the two it is.
		/// </summary>
		internal sealed class ColumnInfo
		{
			public string name = "";
			public ColumnKind kind = ColumnKind.Unknown;
			public QueryEngine.ColumnInfo column = null;
		}

		public sealed class QueryParam
		{
			public string name;
			public string Value;

			public QueryParam(string name, string value)
			{
				this.name = name;
				this.Value = value;
			}
		}
	}
}
