/*
 * Lays per-column settings over another DataReader's schema and converts values to match.
 * GetColumns builds the schema once and rebuilds a column's definition when a config exists for
 * it, when its Xy flag disagrees with tableConfig, or when clearKeys is set. A configured type
 * change also registers a converter in converterCache. GetValue and GetMappedValue use
 * converterCache, which exists only after GetColumns has created it, so any read made before that
 * passes straight through.
 */
namespace QueryEngine
{
	internal class MappedRowSource : DataReader
	{
		/// <summary>
		/// Table config
		/// </summary>
		private ColumnMetadataCollection tableConfig;

		/// <summary>
		/// Columns config
		/// </summary>
		private NodeList<ColumnDefinition> columnConfigs;

		/// <summary>
		/// Table definition
		/// </summary>
		private IColumnInfo[] columns;

		/// <summary>
		/// Result set
		/// </summary>
		private DataReader source;

		/// <summary>
		/// Value converters by column and type
		/// </summary>
		private ConverterCache converterCache;

		/// <summary>
		/// Whether key flags are cleared
		/// </summary>
		private bool clearKeys;

		/// <summary>
		/// Sync options
		/// </summary>
		private SyncOptions options;

		public MappedRowSource(DataReader source, ColumnMetadataCollection tableConfig, NodeList<ColumnDefinition> columnConfigs, SyncOptions options, bool clearKeys)
		{
			this.source = source;
			this.tableConfig = tableConfig;
			this.columnConfigs = columnConfigs;
			columns = null;
			this.options = options;
			this.clearKeys = clearKeys;
		}

		public bool Read()
		{
			bool result = source.Read();
			return result;
		}

		public bool HasRows()
		{
			bool result = source.HasRows();
			return result;
		}

		public bool IsNull(int index)
		{
			bool result = source.IsNull(index);
			return result;
		}

		public void Close()
		{
			source.Close();
		}

		public IColumnInfo[] GetColumns()
		{
			ItemList<IColumnInfo> mapped;
			IColumnInfo column;
			ColumnDefinition config;
			IColumnInfo tableColumn;
			bool isKey;
			int dataType;
			int columnSize;
			int precision;
			int scale;
			ItemList<IColumnInfo> resized;
			IColumnInfo[] result;
			if (columns == null)
			{
				if (tableConfig != null || columnConfigs != null)
				{
					mapped = new ItemList<IColumnInfo>();
					IColumnInfo[] sourceColumns = source.GetColumns();
					for (int index = 0; index < sourceColumns.Length; index++)
					{
						column = sourceColumns[index];
						config = FindColumnConfig(column.mf());
						tableColumn = null;
						if (tableConfig != null)
						{
							// n is called only when U returns true for the name; otherwise
							// tableColumn stays null.
							tableColumn = tableConfig.U(column.mf()) ? tableConfig.n(column.mf()) : null;
						}
						if (config != null || (tableColumn != null && column.Xy() != tableColumn.Xy()) || clearKeys)
						{
							// isKey is taken from config.e first, then from the table column's
							// Xy(), then from the source column's own Xy(); clearKeys overrides
							// all of them with false.
							isKey = column.Xy();
							if (config != null)
							{
								isKey = config.e;
							}
							else
							{
								if (tableColumn != null)
								{
									isKey = tableColumn.Xy();
								}
							}
							if (clearKeys)
							{
								isKey = false;
							}
							dataType = column.mm();
							if (config != null && !StringUtil.wF(config.L))
							{
								// A converter is registered only when the type from
								// MetaHelper.x(config.L) differs from the source type.
								// ConverterFactory picks it: source type 1 mapped to 16 gets
								// ByteArrayHexConverter, and every other pair gets the shared
								// DefaultConverter.
								if (dataType != MetaHelper.x(config.L))
								{
									dataType = MetaHelper.x(config.L);
									if (converterCache == null)
									{
										// The cache is sized from the source column count and
										// created only on the first type change, so it stays null
										// when no column changes type.
										converterCache = new ConverterCache(source.GetColumns().Length);
									}
									converterCache.Set(column.mJ(), dataType, ConverterFactory.GetConverter(column.mm(), dataType));
								}
							}
							columnSize = column.mr();
							precision = column.mv();
							if (config != null && !StringUtil.wF(config.b))
							{
								// config.b sets both size and precision, with 255 as the fallback
								// passed to StringUtil.Aq; config.I sets the scale with fallback
								// 0.
								columnSize = StringUtil.Aq(config.b, 255);
								precision = StringUtil.Aq(config.b, 255);
							}
							scale = column.mG();
							if (config != null && !StringUtil.wF(config.I))
							{
								scale = StringUtil.Aq(config.I, 0);
							}
							mapped.Add(new ColumnDefinition3(column.mJ(), column.mw(), column.mK(), column.mc(), column.mq(), column.mf(), column.mu(), dataType, column.mX(), columnSize, precision, scale, column.mN(), column.mZ(), column.Xa(), column.XE(), column.Xl(), isKey, column.Xi(), column.Xs(), column.Xh(), ColumnMetadata.U(column)));
						}
						else
						{
							mapped.Add(column);
						}
					}
					columns = mapped.ToArray();
				}
				else
				{
					columns = source.GetColumns();
				}
				// When options.Q is positive, each type-16 column whose Xy() is false and whose
				// mr() exceeds Q is redefined with size int.MaxValue; for Q = 4000, a size of 8000
				// becomes int.MaxValue and a size of 255 is kept.
				if (options.Q > 0)
				{
					resized = new ItemList<IColumnInfo>();
					IColumnInfo[] current = columns;
					for (int index = 0; index < current.Length; index++)
					{
						column = current[index];
						if (column.mm() == 16 && !column.Xy() && column.mr() > options.Q)
						{
							resized.Add(new ColumnDefinition3(column.mJ(), column.mw(), column.mK(), column.mc(), column.mq(), column.mf(), column.mu(), column.mm(), column.mX(), int.MaxValue, column.mv(), column.mG(), column.mN(), column.mZ(), column.Xa(), column.XE(), column.Xl(), column.Xy(), column.Xi(), column.Xs(), column.Xh(), ColumnMetadata.U(column)));
						}
						else
						{
							resized.Add(column);
						}
					}
					columns = resized.ToArray();
				}
			}
			result = columns;
			return result;
		}

		public object GetValue(int index)
		{
			IColumnInfo[] current;
			IValueConverter converter;
			object result;
			if (converterCache != null)
			{
				current = GetColumns();
				// The converter is looked up by the mapped column's type, so it is found only when
				// that type matches the one used when the converter was registered.
				converter = converterCache.Get(index, current[index].mm());
				if (converter != null)
				{
					// PassThroughConverter does not override Equals, so this is a reference check
					// against the shared DefaultConverter; in that case the source is asked for
					// the value already mapped to the new type.
					if (ConverterFactory.DefaultConverter.Equals(converter))
					{
						result = source.GetMappedValue(index, current[index].mm());
					}
					else
					{
						// Any other converter gets the raw source value and the options; an empty
						// slot returns the raw source value.
						result = converter.ConvertValue(source.GetValue(index), options);
					}
				}
				else
				{
					result = source.GetValue(index);
				}
			}
			else
			{
				result = source.GetValue(index);
			}
			return result;
		}

		public object GetMappedValue(int index, int type)
		{
			IValueConverter converter;
			object result;
			if (converterCache != null)
			{
				converter = converterCache.Get(index, type);
				// Follows the same rule as GetValue but is keyed by the caller's type: the default
				// converter or an empty slot hands the request to the source's GetMappedValue.
				if (converter != null && !ConverterFactory.DefaultConverter.Equals(converter))
				{
					result = converter.ConvertValue(source.GetValue(index), options);
				}
				else
				{
					result = source.GetMappedValue(index, type);
				}
			}
			else
			{
				result = source.GetMappedValue(index, type);
			}
			return result;
		}

		public int FieldCount()
		{
			int result = source.FieldCount();
			return result;
		}

		public int RowCount()
		{
			int result = source.RowCount();
			return result;
		}

		public void ApplyFilter(IVisitor2 visitor)
		{
			source.ApplyFilter(visitor);
		}

		/// <summary>
		/// Gets the column configuration by column name
		/// </summary>
		/// <param name="name">Column name</param>
		/// <returns>Configuration if present, otherwise null.</returns>
		private ColumnDefinition FindColumnConfig(string name)
		{
			if (columnConfigs != null)
			{
				using (IExpressionEnumerator<ColumnDefinition> configs = columnConfigs.fr())
				{
					while (configs.MoveNext())
					{
						ColumnDefinition config = configs.Current;
						// Returns the first config whose Y passes StringUtil.Ay against the name,
						// or null when columnConfigs is null or nothing matches.
						if (StringUtil.Ay(name, config.Y))
						{
							return config;
						}
					}
				}
			}
			return null;
		}
	}
}
