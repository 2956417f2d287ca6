/*
 * Rewrites a source reader's column metadata using a column mapping, per-column specs, an unsigned
 * flag and bulk options, and converts values for columns whose type code a spec changed.
 * GetColumns builds and caches the rewritten descriptors once, and it is also where the
 * ConverterCache is created and filled. GetValue and GetValueOfType consult that cache, so before
 * GetColumns has run they pass every read straight to the source. Columns keep their order and
 * count, so an ordinal names the same column here as in the source. Row movement, IsNull, counts
 * and Configure are forwarded unchanged.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
	internal class RowFilterReader : DataReaderWrapper
	{
		private ColumnMapping columnMapping;
		private ColumnCollection<ColumnSpec> columnSpecs;
		private ColumnDescriptor[] columns;
		private DataReaderWrapper source;
		/// <summary>
		/// Created only when a spec changes some column's type code; it stays null otherwise.
		/// </summary>
		private ConverterCache converters;
		/// <summary>
		/// When true, every source column is rebuilt with IsSigned false, whatever the spec or
		/// mapping say.
		/// </summary>
		private bool forceUnsigned;
		private BulkOptions options;
		/// <summary>
		/// Created on first need from ValueParser2.Default.Clone() and shared by every converter
		/// made here.
		/// </summary>
		private ValueParser2 valueParser;
		public RowFilterReader(DataReaderWrapper source, ColumnMapping columnMapping, ColumnCollection<ColumnSpec> columnSpecs, BulkOptions options, bool forceUnsigned)
		{
			this.source = source;
			this.columnMapping = columnMapping;
			this.columnSpecs = columnSpecs;
			this.columns = null;
			this.options = options;
			this.forceUnsigned = forceUnsigned;
		}
		public bool HasPendingRow()
		{
			bool result = this.source.HasPendingRow();
			return result;
		}
		public bool ReadNext()
		{
			bool result = this.source.ReadNext();
			return result;
		}
		public bool IsNull(int ordinal)
		{
			bool result = this.source.IsNull(ordinal);
			return result;
		}
		public void Close()
		{
			this.source.Close();
		}
		public ColumnDescriptor[] GetColumns()
		{
			if (this.columns == null)
			{
				// With neither a mapping nor specs, the source columns are kept, and only the two
				// scale passes below can change them.
				if (this.columnMapping != null || this.columnSpecs != null)
				{
					ValueList<ColumnDescriptor> mapped = new ValueList<ColumnDescriptor>();
					ColumnDescriptor[] sourceColumns = this.source.GetColumns();
					for (int index = 0; index < sourceColumns.Length; index++)
					{
						ColumnDescriptor column = sourceColumns[index];
						ColumnSpec spec = this.FindColumnSpec(column.GetNativeTypeName());
						ColumnDescriptor mappedColumn = null;
						if (this.columnMapping != null)
						{
							// The mapping is looked up only when q reports a match for the native
							// type name; otherwise mappedColumn stays null.
							mappedColumn = (this.columnMapping.q(column.GetNativeTypeName()) ? this.columnMapping.A(column.GetNativeTypeName()) : null);
						}
						// A column is rebuilt when a spec names it, when its mapped column differs
						// in signedness, or when forceUnsigned is set. Otherwise the source
						// descriptor is reused as it is.
						if (spec != null || (mappedColumn != null && column.IsSigned() != mappedColumn.IsSigned()) || this.forceUnsigned)
						{
							// Signedness comes from the spec's K first, then the mapped column,
							// then the source column, and forceUnsigned overrides all of these
							// with false.
							bool signed = column.IsSigned();
							if (spec != null)
							{
								signed = spec.K;
							}
							else if (mappedColumn != null)
							{
								signed = mappedColumn.IsSigned();
							}
							if (this.forceUnsigned)
							{
								signed = false;
							}
							IList<string> properties = PairListHelper.Flatten(column);
							// The value from GetColumnSize is used as the type code here, in the
							// two passes below, and for converter lookups.
							int typeCode = column.GetColumnSize();
							// A non-empty chw whose DefaultValues2.M code differs from the
							// column's code replaces that code and registers a converter for this
							// column index and the new code. For example, a type-1 column given 16
							// gets a HexStringConverter, and any other pair gets the shared
							// default. A chw that yields the same code changes nothing.
							if (spec != null && !StringUtil.uu(spec.chw))
							{
								if (typeCode != DefaultValues2.M(spec.chw))
								{
									typeCode = DefaultValues2.M(spec.chw);
									if (this.converters == null)
									{
										this.converters = new ConverterCache(sourceColumns.Length);
									}
									this.converters.SetConverter(index, typeCode, ConverterFactory.CreateConverter(column.GetColumnSize(), typeCode, this.GetValueParser()));
									properties.Add("IsSpecifiedColumnDataType");
									properties.Add("true");
								}
							}
							int scale = column.GetScale();
							int flags = column.GetFlags();
							int offset = column.GetOffset();
							// Date/time types get scale and flags of 255 and may take their offset
							// from spec.g, parsed by nJ with 0 as its second argument. Other types
							// take scale and flags from spec.g and offset from spec.chv.
							if (RealDbDataAccess.IsDateTimeType(typeCode))
							{
								scale = 255;
								flags = 255;
								if (spec != null && !StringUtil.uu(spec.g))
								{
									offset = StringUtil.nJ(spec.g, 0);
								}
							}
							else
							{
								if (spec != null && !StringUtil.uu(spec.g))
								{
									scale = StringUtil.nJ(spec.g, 255);
									flags = StringUtil.nJ(spec.g, 255);
								}
								if (spec != null && !StringUtil.uu(spec.chv))
								{
									offset = StringUtil.nJ(spec.chv, 0);
								}
							}
							mapped.Add(new ErrorInfo(column.GetOrdinal(), column.GetColumnName(), column.GetTableName(), column.GetSchemaName(), column.GetBaseSchemaName(), column.GetNativeTypeName(), column.GetBaseColumnName(), typeCode, column.GetPrecision(), scale, flags, offset, column.IsUnique(), column.IsAutoIncrement(), column.IsReadOnly(), column.IsHidden(), column.IsExpression(), signed, column.IsNullable(), column.GetBaseTableName(), column.GetCatalogName(), properties));
						}
						else
						{
							mapped.Add(column);
						}
					}
					this.columns = mapped.A();
				}
				else
				{
					this.columns = this.source.GetColumns();
				}
				// When options.bet is positive, unsigned columns of type code 16 or 23 whose scale
				// exceeds it get scale int.MaxValue. With bet 100, a scale of 500 becomes
				// int.MaxValue and a scale of 80 stays as it is.
				if (this.options.bet > 0)
				{
					ValueList<ColumnDescriptor> adjusted = new ValueList<ColumnDescriptor>();
					foreach (ColumnDescriptor column in this.columns)
					{
						if ((column.GetColumnSize() == 16 || column.GetColumnSize() == 23 || column.GetColumnSize() == 16) && !column.IsSigned() && column.GetScale() > this.options.bet)
						{
							adjusted.Add(new ErrorInfo(column.GetOrdinal(), column.GetColumnName(), column.GetTableName(), column.GetSchemaName(), column.GetBaseSchemaName(), column.GetNativeTypeName(), column.GetBaseColumnName(), column.GetColumnSize(), column.GetPrecision(), int.MaxValue, column.GetFlags(), column.GetOffset(), column.IsUnique(), column.IsAutoIncrement(), column.IsReadOnly(), column.IsHidden(), column.IsExpression(), column.IsSigned(), column.IsNullable(), column.GetBaseTableName(), column.GetCatalogName(), PairListHelper.Flatten(column)));
						}
						else
						{
							adjusted.Add(column);
						}
					}
					this.columns = adjusted.A();
				}
				// The same rule is applied for type code 1 against options.q. It runs after the
				// bet pass, so it sees that pass's output.
				if (this.options.q > 0)
				{
					ValueList<ColumnDescriptor> adjusted = new ValueList<ColumnDescriptor>();
					foreach (ColumnDescriptor column in this.columns)
					{
						if ((column.GetColumnSize() == 1 || column.GetColumnSize() == 1) && !column.IsSigned() && column.GetScale() > this.options.q)
						{
							adjusted.Add(new ErrorInfo(column.GetOrdinal(), column.GetColumnName(), column.GetTableName(), column.GetSchemaName(), column.GetBaseSchemaName(), column.GetNativeTypeName(), column.GetBaseColumnName(), column.GetColumnSize(), column.GetPrecision(), int.MaxValue, column.GetFlags(), column.GetOffset(), column.IsUnique(), column.IsAutoIncrement(), column.IsReadOnly(), column.IsHidden(), column.IsExpression(), column.IsSigned(), column.IsNullable(), column.GetBaseTableName(), column.GetCatalogName(), PairListHelper.Flatten(column)));
						}
						else
						{
							adjusted.Add(column);
						}
					}
					this.columns = adjusted.A();
				}
			}
			return this.columns;
		}
		public object GetValue(int ordinal)
		{
			// When a converter is cached, the shared default makes the source convert to the
			// column's current type code through GetValueOfType. Any other converter converts the
			// raw source value. A missing converter falls through to a plain read.
			if (this.converters != null)
			{
				ColumnDescriptor[] currentColumns = this.GetColumns();
				IValueConverter converter = this.converters.GetConverter(ordinal, currentColumns[ordinal].GetColumnSize());
				if (converter != null)
				{
					if (ConverterFactory.DefaultConverter.Equals(converter))
					{
						return this.source.GetValueOfType(ordinal, currentColumns[ordinal].GetColumnSize());
					}
					return converter.Convert(this.source.GetValue(ordinal), this.options);
				}
			}
			return this.source.GetValue(ordinal);
		}
		public object GetValueOfType(int ordinal, int typeCode)
		{
			if (this.converters != null)
			{
				IValueConverter converter = this.converters.GetConverter(ordinal, typeCode);
				// Only a non-default converter in this type code's slot changes the result; both
				// null and the default leave the conversion to the source.
				if (!(converter == null || ConverterFactory.DefaultConverter.Equals(converter)))
				{
					return converter.Convert(this.source.GetValue(ordinal), this.options);
				}
			}
			return this.source.GetValueOfType(ordinal, typeCode);
		}
		public int GetFieldCount()
		{
			int result = this.source.GetFieldCount();
			return result;
		}
		public int GetDepth()
		{
			int result = this.source.GetDepth();
			return result;
		}
		public void Configure(IHashSink sink)
		{
			this.source.Configure(sink);
		}
		/// <summary>
		/// Returns the first spec whose e compares equal to the name under StringUtil.nk, or null
		/// when there are no specs or no match. The enumerator is disposed on every path.
		/// </summary>
		private ColumnSpec FindColumnSpec(string name)
		{
			if (this.columnSpecs != null)
			{
				ListEnumerator<ColumnSpec> enumerator = this.columnSpecs.N();
				try
				{
					while (enumerator.MoveNext())
					{
						ColumnSpec spec = enumerator.Current;
						if (StringUtil.nk(name, spec.e))
						{
							return spec;
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			return null;
		}
		private ValueParser2 GetValueParser()
		{
			if (this.valueParser == null)
			{
				this.valueParser = ValueParser2.Default.Clone();
			}
			return this.valueParser;
		}
	}
}
