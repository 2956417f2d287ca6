/*
 * Resolves a table name that may point into data nested inside a base table, with parts joined by
 * the connection's separator character. Parse first tries the whole name as a known table and then
 * only records its API name. Otherwise it takes the first part as the base table and turns the
 * remaining parts into a value expression of quoted keys and numeric indexes, plus a path
 * expression. The results are read through the getters after Parse.
 */
using System;

namespace QueryEngine
{
	internal class NestedTableName
	{
		public NestedTableName(DataConnection connection)
		{
			this.separator = DynamoDbHelper.GetSeparatorChar(connection);
			this.tables = connection.QueryTables(connection.GetCatalogName(), connection.GetSchemaName(), null);
		}

		public NestedTableName(TableList tables, char separator)
		{
			this.tables = tables;
			this.separator = separator;
		}

		public string GetApiName()
		{
			return this.apiName;
		}

		public string GetPathExpression()
		{
			return this.pathExpression;
		}

		public string GetValueExpression()
		{
			return this.valueExpression;
		}

		public string GetOriginalName()
		{
			return this.originalName;
		}

		/// <summary>
		/// Returns this so the getters can follow directly. A failed lookup of the whole name is
		/// ignored, but a failed lookup of the first part propagates.
		/// </summary>
		public NestedTableName Parse(string name)
		{
			this.originalName = name;
			SqlBuilder valueBuilder = new SqlBuilder();
			SqlBuilder pathBuilder = new SqlBuilder();
			string[] parts = StringUtil.SplitName(name, this.separator);
			ITableEntry table = null;
			try
			{
				table = this.tables.GetTableByName(name);
			}
			catch (Exception)
			{
			}
			if (table != null)
			{
				this.apiName = table.GetProperty("other:tableApiName");
			}
			else
			{
				// A single-part name that is not a known table cannot be nested, so it is
				// rejected.
				if (parts.Length == 1)
				{
					throw new CdcException("", "Invalid table name : " + name);
				}
				this.apiName = this.tables.GetTableByName(parts[0]).GetProperty("other:tableApiName");
				bool inValuePath = true;
				bool indexed = false;
				// Example with separator '.': T.items.[1].name gives the value expression
				// "items"[1]."name" and the path items[1].name.
				for (int i = 1; i < parts.Length; i++)
				{
					string part = parts[i];
					bool isLast = i == parts.Length - 1;
					string separatorText = isLast ? "" : ("" + this.separator);
					string dot = isLast ? "" : ".";
					if (part.Equals("[x]"))
					{
						// [x] ends the value expression: its trailing dot is trimmed once and
						// later parts are not added to it. The preceding part goes into the path.
						if (inValuePath)
						{
							valueBuilder.SetLength(valueBuilder.GetLength() - 1);
							inValuePath = false;
						}
						pathBuilder.Append(parts[i - 1]).Append(separatorText);
					}
					else if (part.StartsWith("[") && part.EndsWith("]") && StringUtil.IsNumber(LikeMatcher.Substring(part, 1, part.Length - 1)))
					{
						// A numeric index replaces the value expression's trailing dot. In the
						// path, only the first index other than [0] is kept, attached to its
						// parent part, and from then on every plain part is added as well.
						if (inValuePath)
						{
							valueBuilder.SetLength(valueBuilder.GetLength() - 1);
							valueBuilder.Append(part).Append(dot);
						}
						if (!indexed && !part.Equals("[0]"))
						{
							indexed = true;
							pathBuilder.Append(parts[i - 1]).Append(part).Append(separatorText);
						}
					}
					else
					{
						if (inValuePath)
						{
							valueBuilder.Append("\"").Append(part).Append("\"").Append(dot);
						}
						if (indexed || isLast)
						{
							pathBuilder.Append(part).Append(separatorText);
						}
					}
				}
				// An empty builder leaves its expression null. When the whole name matched a
				// table, neither assignment runs.
				this.valueExpression = ((valueBuilder.GetLength() == 0) ? null : valueBuilder.ToString());
				this.pathExpression = ((pathBuilder.GetLength() == 0) ? null : pathBuilder.ToString());
			}
			return this;
		}

		private char separator;

		private TableList tables;

		private string originalName;

		private string apiName;

		private string pathExpression = null;

		private string valueExpression = null;
	}
}
