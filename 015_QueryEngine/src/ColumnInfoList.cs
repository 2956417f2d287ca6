/*
 * Holds index schema rows as a column collection and finds, compares and reads them by their
 * four-part name of catalog, schema, table and column. IndexOfColumn builds a probe row from the
 * four names and scans the entries in order with CompareColumns, which orders rows part by part.
 * GetColumnPart lets the base class read one named part of a row.
 */
namespace QueryEngine
{
	internal class ColumnInfoList : ColumnCollectionBase<IndexSchemaRow>
	{
		public ColumnInfoList(IndexSchemaRow[] keys) : base(keys)
		{
		}

		public ColumnInfoList() : base(new IndexSchemaRow[0])
		{
		}

		public IndexSchemaRow GetColumnAt(int i)
		{
			IndexSchemaRow result = this.GetItem(i);
			return result;
		}

		public IndexSchemaRow[] ToArray()
		{
			IndexSchemaRow[] result = this.items.ToArray();
			return result;
		}

		public int IndexOfColumn(string catalogName, string schemaName, string tableName, string columnName)
		{
			int count = this.Count();
			// Only the four name parts of this probe are read by CompareColumns, so the remaining
			// constructor arguments have no effect on matching.
			IndexSchemaRow temp = new IndexSchemaRow(catalogName, schemaName, tableName, null, columnName, false, false, -1, "A", -1, null);
			for (int i = 0; i < count; i++)
			{
				// A row whose fetch or comparison throws is skipped and the scan goes on. The
				// first index that compares equal is returned, and -1 means no row matched.
				try
				{
					IndexSchemaRow current = this.GetColumnAt(i);
					bool isEquals = this.CompareColumns(temp, current) == 0;
					if (isEquals)
					{
						int result = i;
						return result;
					}
				}
				catch (System.Exception)
				{
				}
			}
			int result2 = -1;
			return result2;
		}

		/// <summary>
		/// Compares catalog, then schema, then table, then column, and returns the first nonzero
		/// CompareValues result. For example, rows with equal catalogs and schemas "a" and "b"
		/// return CompareValues("a", "b") without reading tables or columns. If either row is null
		/// the result is 0, so the rows count as equal.
		/// </summary>
		public override int CompareColumns(IndexSchemaRow object_, IndexSchemaRow object2)
		{
			int value;
			int result;
			bool noException = !(object_ == null || object2 == null);
			if (noException)
			{
				value = this.CompareValues(object_.GetCatalogName(), object2.GetCatalogName());
				noException = (value != 0);
				if (!noException)
				{
					value = this.CompareValues(object_.GetSchemaName(), object2.GetSchemaName());
					noException = (value != 0);
					if (!noException)
					{
						value = this.CompareValues(object_.GetTableName(), object2.GetTableName());
						noException = (value != 0);
						if (!noException)
						{
							result = this.CompareValues(object_.GetColumnName(), object2.GetColumnName());
							return result;
						}
						result = value;
						return result;
					}
					else
					{
						result = value;
					}
				}
				else
				{
					result = value;
				}
			}
			else
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Matches the requested part name without regard to case. Any name other than the four
		/// known ones falls back to the table name.
		/// </summary>
		protected internal override string GetColumnPart(IndexSchemaRow object_, string columnName)
		{
			string result;
			bool noException = !StringHelper.EqualsIgnoreCase("CatalogName", columnName);
			if (!noException)
			{
				result = object_.GetCatalogName();
			}
			else
			{
				noException = !StringHelper.EqualsIgnoreCase("SchemaName", columnName);
				if (!noException)
				{
					result = object_.GetSchemaName();
				}
				else
				{
					noException = !StringHelper.EqualsIgnoreCase("TableName", columnName);
					if (!noException)
					{
						result = object_.GetTableName();
					}
					else
					{
						noException = !StringHelper.EqualsIgnoreCase("ColumnName", columnName);
						if (!noException)
						{
							result = object_.GetColumnName();
						}
						else
						{
							result = object_.GetTableName();
						}
					}
				}
			}
			return result;
		}

		protected internal override string GetAlias(IndexSchemaRow object_)
		{
			string result = null;
			return result;
		}
	}
}
