/*
 * Holds a fixed set of column descriptions and answers index-based and name-based queries about
 * them. It does this by forwarding to the base lookups S and n, then reading one accessor of the
 * column that comes back. FindIndexOfColumn searches the columns with LikeMatcher patterns and
 * backs HasColumn, FindColumnByNames and the IndexOf wrappers. FilterColumns builds a new
 * collection from the current one, dropping some pseudo columns and, unless asked to keep them,
 * the columns whose Xa() is true. CompareColumns and GetPropertyValue key on the same four name
 * accessors.
 */
using System;

namespace QueryEngine
{
	internal class ColumnMetadataCollection : ComparerBase<IColumnInfo>
	{
		public ColumnMetadataCollection(IColumnInfo[] columnData)
			: base(columnData)
		{
		}

		/// <summary>
		/// Starts from an empty array rather than null.
		/// </summary>
		public ColumnMetadataCollection()
			: base(new IColumnInfo[0])
		{
		}

		public IColumnInfo GetColumn(int i)
		{
			return S(i);
		}

		public IColumnInfo FindColumn(string i)
		{
			return n(i);
		}

		public int GetPrecision(int i)
		{
			return S(i).mJ();
		}

		public string GetCatalogName(int i)
		{
			return S(i).mw();
		}

		public string GetSchemaName(int i)
		{
			return S(i).mK();
		}

		public string GetTableName(int i)
		{
			return S(i).mc();
		}

		public string GetColumnName(int i)
		{
			return S(i).mf();
		}

		public string GetColumnNameByName(string i)
		{
			return n(i).mf();
		}

		public string GetDataTypeName(int i)
		{
			return S(i).mu();
		}

		public int GetDataTypeCode(int i)
		{
			return S(i).mm();
		}

		public int GetDataTypeCodeByName(string i)
		{
			return n(i).mm();
		}

		public bool IsNullable(int i)
		{
			return S(i).mN();
		}

		public bool IsReadOnly(int i)
		{
			return S(i).mZ();
		}

		public bool IsIdentity(int i)
		{
			return S(i).XE();
		}

		public bool IsUnique(int i)
		{
			return S(i).Xl();
		}

		public bool IsUniqueByName(string i)
		{
			return n(i).Xl();
		}

		public bool IsPrimaryKey(int i)
		{
			return S(i).Xy();
		}

		public bool IsPrimaryKeyByName(string i)
		{
			return n(i).Xy();
		}

		public bool HasColumn(string i, string j)
		{
			return FindColumnByNames(i, j) != null;
		}

		/// <summary>
		/// Property names are matched with StringUtil.Ay. An unrecognised name falls back to the
		/// table-name accessor, the same one returned for "TableName".
		/// </summary>
		protected internal override string GetPropertyValue(IColumnInfo column, string columnType)
		{
			if (StringUtil.Ay("CatalogName", columnType))
			{
				return column.mw();
			}
			if (StringUtil.Ay("SchemaName", columnType))
			{
				return column.mK();
			}
			if (StringUtil.Ay("TableName", columnType))
			{
				return column.mc();
			}
			if (StringUtil.Ay("ColumnName", columnType))
			{
				return column.mf();
			}
			return column.mc();
		}

		/// <summary>
		/// Returns null both when no column matches and when S throws CdcException for the index
		/// that was found.
		/// </summary>
		public IColumnInfo FindColumnByNames(string i, string j)
		{
			int num = IndexOfColumnByName(i, j);
			try
			{
				return (num <= -1) ? null : S(num);
			}
			catch (CdcException)
			{
				return null;
			}
		}

		/// <summary>
		/// Both wrappers pass null for the leading arguments, so IndexOfColumnByName(i, j) ends up
		/// as FindIndexOfColumn(null, null, i, j).
		/// </summary>
		public int IndexOfColumnByName(string i, string j)
		{
			return IndexOfColumn(null, i, j);
		}

		public int IndexOfColumn(string i, string j, string k)
		{
			return FindIndexOfColumn(null, i, j, k);
		}

		/// <summary>
		/// Returns the index of the first column that passes both filters. It returns -1 when no
		/// column does, or when anything in the scan throws.
		/// </summary>
		public int FindIndexOfColumn(string i, string j, string k, string l)
		{
			try
			{
				// flag picks the first filter: when set, j must match column.mq(); when clear, i
				// must match column.mc(), unless i is null. flag2 works the same way: when set, l
				// is matched against column.mu(); when clear, k is matched against column.mf().
				bool flag = !StringUtil.wF(j) && !LikeMatcher.M(j, i);
				bool flag2 = !StringUtil.wF(l) && !LikeMatcher.M(l, k);
				for (int m = 0; m < g(); m++)
				{
					IColumnInfo column = S(m);
					if ((flag && !LikeMatcher.M(j, column.mq())) || (!flag && i != null && !LikeMatcher.M(i, column.mc())))
					{
						continue;
					}
					if (flag2 && !LikeMatcher.M(l, column.mu()))
					{
						continue;
					}
					// Without flag2 the name filter is required, so a null k rejects every column
					// and the call returns -1.
					if (!flag2)
					{
						if (k == null)
						{
							continue;
						}
						if (!LikeMatcher.M(k, column.mf()))
						{
							continue;
						}
					}
					return m;
				}
			}
			catch (Exception)
			{
			}
			return -1;
		}

		public IColumnInfo[] GetAllColumns()
		{
			return u.V();
		}

		/// <summary>
		/// j keeps the columns whose Xa() is true. k is passed to MetaHelper.S together with a
		/// table name to fetch that table's list. i names the table for pseudo columns whose own
		/// table name is null.
		/// </summary>
		public ColumnMetadataCollection FilterColumns(string i, bool j, string k)
		{
			if (i == null)
			{
				i = "";
			}
			ItemList<IColumnInfo> columns = new ItemList<IColumnInfo>();
			try
			{
				// Caches MetaHelper.S results for this call only, keyed by upper-cased table name,
				// so pseudo columns from "Orders" and from "ORDERS" cause a single lookup.
				SyncHashtable<string, ItemList<ColumnDefinition2>> tableColumns = new SyncHashtable<string, ItemList<ColumnDefinition2>>();
				using (ColumnEnumerator<IColumnInfo> enumerator = u.e())
				{
					while (enumerator.MoveNext())
					{
						IColumnInfo item = enumerator.Current;
						// Only columns whose IsPseudoColumn property StringUtil.Ax reads as true
						// (default false) go through the table check. Those for which MetaHelper.O
						// returns true are dropped.
						if (StringUtil.Ax(item.cD("IsPseudoColumn"), false))
						{
							string key = ((item.mc() != null) ? item.mc() : i);
							ItemList<ColumnDefinition2> value;
							if (tableColumns.ContainsKey(key.ToUpper()))
							{
								value = tableColumns.Get(key.ToUpper());
							}
							else
							{
								value = MetaHelper.S(k, key);
								tableColumns.Put(key.ToUpper(), value);
							}
							if (MetaHelper.O(value, item.mf()))
							{
								continue;
							}
						}
						if (item.Xa() && !j)
						{
							continue;
						}
						columns.Add(item);
					}
				}
			}
			catch (Exception exception)
			{
				// Any failure in the scan, including one from MetaHelper, is rethrown as a
				// CdcException of kind ConnectionException that wraps the original.
				throw new CdcException("ConnectionException", ExceptionFormatter.k(exception), exception);
			}
			return new ColumnMetadataCollection(columns.ToArrayOf(typeof(IColumnInfo)));
		}

		public override string GetProperty(int i, string j)
		{
			return S(i).cD(j);
		}

		public override string GetProperty(string i, string j)
		{
			return n(i).cD(j);
		}

		public override string[] GetPropertyArray(int i, string j)
		{
			return S(i).mD();
		}

		public override string[] GetPropertyArrayByName(string i)
		{
			return n(i).mD();
		}

		/// <summary>
		/// Orders two non-null columns by their mw, mK, mc and mf values in turn, comparing each
		/// pair with d and returning the first nonzero result. A null sorts before any column, and
		/// two nulls compare equal.
		/// </summary>
		public override int CompareColumns(IColumnInfo i, IColumnInfo j)
		{
			if (i != null && j != null)
			{
				int num = d(i.mw(), j.mw());
				if (num != 0)
				{
					return num;
				}
				num = d(i.mK(), j.mK());
				if (num != 0)
				{
					return num;
				}
				num = d(i.mc(), j.mc());
				if (num != 0)
				{
					return num;
				}
				num = d(i.mf(), j.mf());
				if (num != 0)
				{
					return num;
				}
				return 0;
			}
			if (i != null)
			{
				return 1;
			}
			if (j != null)
			{
				return -1;
			}
			return 0;
		}

		protected internal override string GetColumnNameKey(IColumnInfo i)
		{
			return i.mf();
		}

		/// <summary>
		/// When g() is above zero, the message names the table of column 0, for example "Invalid
		/// column index [7] for table 'T'."
		/// </summary>
		protected internal override void ThrowInvalidColumnIndex(int i)
		{
			if (g() > 0)
			{
				throw new CdcException("SqlException", ErrorFactory2.x("Invalid column index [{0}] for table '{1}'.", i, GetTableName(0)));
			}
			throw new CdcException("SqlException", ErrorFactory2.x("Invalid column index [{0}]", i));
		}

		protected internal override void ThrowInvalidColumnName(string i)
		{
			if (g() > 0)
			{
				throw new CdcException("SqlException", ErrorFactory2.x("Invalid column name '{0}' for table '{1}'.", i, GetTableName(0)));
			}
			throw new CdcException("SqlException", ErrorFactory2.x("Invalid column name '{0}'.", i));
		}

		/// <summary>
		/// Code 1001 excludes columns whose Xa() is true. Code 1002 excludes pseudo columns, and
		/// also any column whose property read throws. All other codes defer to the base.
		/// </summary>
		protected internal override bool ShouldIncludeColumn(IColumnInfo i, int j, string val, string type)
		{
			if (j == 1001)
			{
				return !i.Xa();
			}
			if (j == 1002)
			{
				try
				{
					return !StringUtil.Ax(i.cD("IsPseudoColumn"), false);
				}
				catch (Exception)
				{
					return false;
				}
			}
			return base.ShouldIncludeColumn(i, j, val, type);
		}
	}
}
