/*
 * Wraps a row set and rewrites its column metadata from column definitions and override columns,
 * changing hidden flags, type codes, sizes and store index, and widening long text columns. When a
 * definition changes a column's type, a ConverterMap records a converter for that column, and the
 * read methods use it to turn the wrapped row set's raw value into the new type. The column array
 * is built once; GetValue calls GetColumns first so converters exist before lookup, while
 * GetScaledValue applies converters only after one of those calls has built them. Navigation and
 * disposal go straight through.
 */
using System;

namespace QueryEngine
{
	internal sealed class MappedRowSet : DbConnection2
	{
		private ColumnCollection2 overrides;
		private ColumnList<ColumnDefinition2> definitions;
		private ColumnMetadata[] columns;
		private DbConnection2 inner;
		private ConverterMap converters;
		private bool showHidden;
		private AlterOptions options;

		public MappedRowSet(DbConnection2 inner, ColumnCollection2 overrides, ColumnList<ColumnDefinition2> definitions, AlterOptions options, bool showHidden)
		{
			this.inner = inner;
			this.overrides = overrides;
			this.definitions = definitions;
			columns = null;
			this.options = options;
			this.showHidden = showHidden;
		}

		public bool MovePrevious()
		{
			return this.inner.MovePrevious();
		}

		public bool MoveNext()
		{
			return this.inner.MoveNext();
		}

		public bool SeekRow(int row)
		{
			return this.inner.SeekRow(row);
		}

		public void Dispose()
		{
			this.inner.Dispose();
		}

		public ColumnMetadata[] GetColumns()
		{
			if (columns == null)
			{
				// Without overrides or definitions the wrapped columns are used as they are, apart
				// from the long-text pass below.
				if (this.overrides != null || definitions != null)
				{
					TypedList<ColumnMetadata> mapped = new TypedList<ColumnMetadata>();
					foreach (ColumnMetadata column in this.inner.GetColumns())
					{
						ColumnDefinition2 definition = FindDefinition(column.GetDisplayName());
						ColumnMetadata existing = null;
						if (this.overrides != null)
						{
							existing = this.overrides.ContainsName(column.GetDisplayName()) ? this.overrides.GetByName(column.GetDisplayName()) : null;
						}
						// A column is rebuilt when a definition names it, when an override with
						// the same name differs on the hidden flag, or when showHidden is set;
						// otherwise the original descriptor is kept.
						if (definition != null || (existing != null && column.IsHidden() != existing.IsHidden()) || showHidden)
						{
							// Hidden flag precedence is definition, then override, then the
							// column's own flag, and showHidden forces false over all of them.
							bool hidden = column.IsHidden();
							if (definition != null)
							{
								hidden = definition.Hidden;
							}
							else if (existing != null)
							{
								hidden = existing.IsHidden();
							}
							if (showHidden)
							{
								hidden = false;
							}
							int dataType = column.GetPrecision();
							if (definition != null && !StringUtil.IsEmpty(definition.DataType))
							{
								// A converter is registered only when the definition's type code
								// differs from the column's; it is stored under the column's
								// ordinal and the new type, and the map is sized from the wrapped
								// column count when first needed.
								if (dataType != SchemaHelper.GetTypeCode(definition.DataType))
								{
									dataType = SchemaHelper.GetTypeCode(definition.DataType);
									if (converters == null)
									{
										converters = new ConverterMap(this.inner.GetColumns().Length);
									}
									converters.SetConverter(column.GetOrdinal(), dataType, ConverterFactory.SelectConverter(column.GetPrecision(), dataType));
								}
							}
							int maxLength = column.GetMaxLength();
							int fieldSize = column.GetFieldSize();
							if (definition != null && !StringUtil.IsEmpty(definition.Size))
							{
								// The definition's size sets both max length and field size, with
								// 255 as the fallback value.
								maxLength = StringUtil.ToInt(definition.Size, 255);
								fieldSize = StringUtil.ToInt(definition.Size, 255);
							}
							int storeIndex = column.GetStoreIndex();
							if (definition != null && !StringUtil.IsEmpty(definition.Scale))
							{
								// The definition's Scale text replaces the store index value, with
								// 0 as the fallback.
								storeIndex = StringUtil.ToInt(definition.Scale, 0);
							}
							mapped.Add(new ExtendedDescriptor(column.GetOrdinal(), column.GetName(), column.GetQualifier(), column.GetSchemaName(), column.GetCatalogName(), column.GetDisplayName(), column.GetTableName(), dataType, column.GetScale(), maxLength, fieldSize, storeIndex, column.IsAutoIncrement(), column.IsReadOnly(), column.IsNullable(), column.IsUnique(), column.IsIndexed(), hidden, column.IsComputed(), column.GetStoreTypeName(), column.GetCollationName(), NameValueHelper.FlattenDescriptor(column)));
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
					columns = this.inner.GetColumns();
				}
				// With a positive threshold, each visible type-16 column longer than it gets max
				// length int.MaxValue: with threshold 4000, a length of 8000 becomes int.MaxValue
				// and 255 is unchanged.
				if (this.options.LongTextThreshold > 0)
				{
					TypedList<ColumnMetadata> resized = new TypedList<ColumnMetadata>();
					foreach (ColumnMetadata column in columns)
					{
						if (column.GetPrecision() == 16 && !column.IsHidden() && column.GetMaxLength() > this.options.LongTextThreshold)
						{
							resized.Add(new ExtendedDescriptor(column.GetOrdinal(), column.GetName(), column.GetQualifier(), column.GetSchemaName(), column.GetCatalogName(), column.GetDisplayName(), column.GetTableName(), column.GetPrecision(), column.GetScale(), int.MaxValue, column.GetFieldSize(), column.GetStoreIndex(), column.IsAutoIncrement(), column.IsReadOnly(), column.IsNullable(), column.IsUnique(), column.IsIndexed(), column.IsHidden(), column.IsComputed(), column.GetStoreTypeName(), column.GetCollationName(), NameValueHelper.FlattenDescriptor(column)));
						}
						else
						{
							resized.Add(column);
						}
					}
					columns = resized.ToArray();
				}
			}
			return columns;
		}

		public object GetValue(int index)
		{
			GetColumns();
			if (converters != null)
			{
				ColumnMetadata[] current = GetColumns();
				// The converter is looked up by read index and the column's mapped type. An
				// identity entry means only the type code changed, so the wrapped row set's scaled
				// read at the new type is used; any other converter gets the raw value.
				ValueCaster converter = converters.GetConverter(index, current[index].GetPrecision());
				if (converter != null)
				{
					if (ConverterFactory.Identity.Equals(converter))
					{
						return this.inner.GetScaledValue(index, current[index].GetPrecision());
					}
					return converter.Convert(this.inner.GetValue(index), this.options);
				}
			}
			return this.inner.GetValue(index);
		}

		public object GetScaledValue(int index, int dataType)
		{
			if (converters != null)
			{
				ValueCaster converter = converters.GetConverter(index, dataType);
				// Here an identity entry is skipped and the requested type goes straight to the
				// wrapped row set.
				if (converter != null && !ConverterFactory.Identity.Equals(converter))
				{
					return converter.Convert(this.inner.GetValue(index), this.options);
				}
			}
			return this.inner.GetScaledValue(index, dataType);
		}

		public int GetColumnCount()
		{
			return this.inner.GetColumnCount();
		}

		public int GetAffectedRows()
		{
			return this.inner.GetAffectedRows();
		}

		public void SetWarnings(IStateSink sink)
		{
			this.inner.SetWarnings(sink);
		}

		/// <summary>
		/// Returns the first definition whose Name matches ignoring case, or null; the enumerator
		/// is disposed even on an early return.
		/// </summary>
		private ColumnDefinition2 FindDefinition(string name)
		{
			if (definitions != null)
			{
				ItemSequence<ColumnDefinition2> cursor = definitions.CreateEnumerator();
				try
				{
					while (cursor.MoveNext())
					{
						ColumnDefinition2 definition = cursor.Current;
						if (StringUtil.EqualsIgnoreCase(name, definition.Name))
						{
							return definition;
						}
					}
				}
				finally
				{
					if (cursor != null)
					{
						((IDisposable)cursor).Dispose();
					}
				}
			}
			return null;
		}
	}
}
