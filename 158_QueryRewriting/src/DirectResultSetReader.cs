/*
 * Variant of ResultSetReader that evaluates every column with a source itself instead of reading
 * it by ordinal from the inner reader. ConvertsOnRead returning true makes BuildOrdinals give such
 * columns -1. ReadValue then evaluates the source and converts the result only when the requested
 * type differs from the resolved one.
 */
namespace QueryRewriting
{
	using System;
	internal class DirectResultSetReader : ResultSetReader
	{
		public DirectResultSetReader(ConfigSource config, DbObject source, DataReaderWrapper reader) : base(config, source, reader)
		{
		}
		
		/// <summary>
		/// Builds the descriptor from the source's resolved info through CreateColumnFromField;
		/// ownerName is not used.
		/// </summary>
		protected internal override ColumnDescriptor CreateColumn(int ordinal, System.String ownerName, NamedReference reference, ColumnSource source)
		{
			ColumnDescriptor result = this.CreateColumnFromField(ordinal, reference, source);
			return result;
		}
		
		protected internal override bool ConvertsOnRead()
		{
			bool result = true;
			return result;
		}
		
		protected internal override System.Object ReadValue(int ordinal, int typeCode, int size)
		{
			System.Object result;
			if (this.Reader == null)
			{
				result = null;
			}
			else
			{
				int innerOrdinal = this.columnOrdinals[ordinal];
				if (innerOrdinal > -1)
				{
					result = this.ReadRawValue(ordinal, typeCode, innerOrdinal);
				}
				else
				{
					ColumnSource source = this.columnSources[ordinal];
					if (source == null)
					{
						return null;
					}
					System.Object value;
					try
					{
						value = source.Evaluate(this.cursor, this.Reader);
					}
					catch (System.Exception ex)
					{
						if (base.Logger != null)
						{
							base.Logger.Log(0, LogCategory.SqlResultSet, ex);
						}
						throw ExceptionFactory.Wrap(ex);
					}
					// With -99 the evaluated value is returned unconverted; otherwise ConvertValue
					// runs only when the requested code differs from the code of the source's
					// resolved data type.
					if (typeCode == -99)
					{
						result = value;
					}
					else
					{
						ResolvedInfo info;
						try
						{
							info = source.GetResolvedInfo(this.cursor);
						}
						catch (System.Exception ex)
						{
							if (base.Logger != null)
							{
								base.Logger.Log(0, LogCategory.SqlResultSet, ex);
							}
							throw ExceptionFactory.Wrap(ex);
						}
						int sourceTypeCode = TypeResolver2.GetTypeCode(info.DataType);
						if (typeCode == sourceTypeCode)
						{
							result = value;
						}
						else
						{
							result = this.ConvertValue(typeCode, size, value, source, sourceTypeCode);
						}
					}
				}
			}
			return result;
		}
	}
}
