/*
 * Wraps a reader and hides the columns that the column mapping marks as pseudo columns. GetColumns
 * builds the visible list once, together with an array from visible position to inner position.
 * GetValue and GetConvertedValue translate through that array, so GetColumns must run before
 * either. Movement, Close, row count and hashing go straight to the inner reader.
 */
namespace QueryRewriting
{
	using System;
	internal class PseudoColumnFilterReader : DataReaderWrapper
	{
		private readonly DataReaderWrapper inner;
		private readonly ColumnMapping columnMapping;
		private CommandContext context;
		private ColumnDescriptor[] columns;
		private int[] ordinals;
		private readonly string[] keptColumns;
		
		public PseudoColumnFilterReader(DataReaderWrapper reader, ColumnMapping mapping, System.String[] kept, CommandContext commandContext)
		{
			this.inner = reader;
			this.columnMapping = mapping;
			this.keptColumns = kept;
			this.context = commandContext;
		}
		
		public bool MovePrevious()
		{
			bool result = this.inner.MovePrevious();
			return result;
		}
		
		public bool MoveNext()
		{
			bool result = this.inner.MoveNext();
			return result;
		}
		
		public bool MoveTo(int row)
		{
			bool result = this.inner.MoveTo(row);
			return result;
		}
		
		public void Close()
		{
			this.inner.Close();
		}
		
		public ColumnDescriptor[] GetColumns()
		{
			ColumnDescriptor[] array;
			if (this.columns != null)
			{
				array = this.columns;
			}
			else
			{
				array = this.inner.GetColumns();
				ValueList<ColumnDescriptor> kept = new ValueList<ColumnDescriptor>();
				ValueList<int> keptOrdinals = new ValueList<int>();
				// A column is kept without a mapping lookup when it reports IsSigned or when its
				// native type name appears in the kept list, compared ignoring case; otherwise the
				// mapping's IsPseudoColumn property decides, defaulting to false.
				for (int i = 0; i < array.Length; i++)
				{
					ColumnDescriptor column = array[i];
					if (column.IsSigned() || StringUtil.ContainsIgnoreCase(this.keptColumns, column.GetNativeTypeName()))
					{
						kept.Add(array[i]);
						keptOrdinals.Add(i);
					}
					else
					{
						bool isPseudo = false;
						// A CodedException from the mapping lookup is swallowed, so the column is
						// treated as ordinary and kept.
						try
						{
							ColumnDescriptor info = this.columnMapping.GetColumn(column.GetNativeTypeName());
							isPseudo = StringUtil.ToBoolean(info.GetStringProperty("IsPseudoColumn"), false);
						}
						catch (CodedException)
						{
						}
						if (isPseudo)
						{
							if (this.context != null)
							{
								this.context.Log(RealDbDataAccess.LogDebugLevel, LogCategory.MetaCache, "Discard the pseudo column: " + column.GetNativeTypeName(), new object[0]);
							}
						}
						else
						{
							// Expression columns are copied into a new descriptor that passes
							// false where IsExpression would go; other columns are kept as they
							// are.
							if (column.IsExpression())
							{
								kept.Add(new ErrorInfo(column.GetOrdinal(), column.GetColumnName(), column.GetTableName(), column.GetSchemaName(), column.GetBaseSchemaName(), column.GetNativeTypeName(), column.GetBaseColumnName(), column.GetColumnSize(), column.GetPrecision(), column.GetScale(), column.GetFlags(), column.GetOffset(), column.IsUnique(), column.IsAutoIncrement(), column.IsReadOnly(), column.IsHidden(), false, column.IsSigned(), column.IsNullable(), column.GetBaseTableName(), column.GetCatalogName(), PairListHelper.Flatten(column)));
								keptOrdinals.Add(i);
							}
							else
							{
								kept.Add(column);
								keptOrdinals.Add(i);
							}
						}
					}
				}
				// Example: inner columns A, P and B, with P a pseudo column, give two visible
				// columns and ordinals [0, 2], so outer ordinal 1 reads inner column 2.
				this.columns = kept.ToArray(typeof(ColumnDescriptor));
				this.ordinals = new int[keptOrdinals.GetCount()];
				for (int i = 0; i < keptOrdinals.GetCount(); i++)
				{
					this.ordinals[i] = keptOrdinals.Get(i);
				}
				array = this.columns;
			}
			return array;
		}
		
		public object GetValue(int ordinal)
		{
			int inner_index = this.ordinals[ordinal];
			object result = inner.GetValue(inner_index);
			return result;
		}
		
		public object GetConvertedValue(int ordinal, int typeCode)
		{
			int inner_index = this.ordinals[ordinal];
			object result = this.inner.GetConvertedValue(inner_index, typeCode);
			return result;
		}
		
		/// <summary>
		/// Returns 0 until GetColumns has run; Close leaves the built list in place.
		/// </summary>
		public int GetColumnCount()
		{
			int result;
			if (this.columns != null)
			{
				result = this.columns.Length;
			}
			else
			{
				result = 0;
			}
			return result;
		}
		
		public int GetRowCount()
		{
			int result = this.inner.GetRowCount();
			return result;
		}
		
		public void AddToHash(IHashSink sink)
		{
			this.inner.AddToHash(sink);
		}
	}
}
