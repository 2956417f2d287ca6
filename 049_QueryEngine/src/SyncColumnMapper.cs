/*
 * Wraps the reader returned by a LogMiner query and describes its columns with the mined table's
 * metadata where names match. The constructor builds one descriptor per reader column. It starts
 * from a generic one named after the first table column's metadata and swaps in the table column
 * with the same display name. GetValue then converts each raw value using that descriptor's
 * precision as its type code. Row movement and closing pass through to the inner reader, while
 * null checks, depth and row count return fixed values.
 */
using System.IO.Compression;
using System.Data.Common;
using System.Windows.Forms;

namespace QueryEngine
{
	internal sealed class SyncColumnMapper : DbConnection2
	{
		#region Member Variables
	
		private DbConnection2 inner;
		private ExtendedDescriptor[] columns;
		private DataValueConverter converter;
		
        /// <summary>
        /// Replace the reported sizes and scale when a column's precision is 7 and its field size
        /// is not positive.
        /// </summary>
        private static int DefaultNumberSize = 38;
        private static int DefaultNumberScale = 0;
        
		#endregion
	
		#region Constructors
	
		/// <summary>
		/// Constructor
		/// </summary>
		public SyncColumnMapper(DbConnection2 b, ColumnMetadata[] c)
		{
			inner = b;
			converter = DataValueConverter.Default.Clone();
			var array = inner.GetColumns();
			columns = new ExtendedDescriptor[array.Length];
			for (var i = 0; i < array.Length; i++)
			{
				// c must hold at least one entry, since c[0] names every generic descriptor by
				// name, qualifier, schema and catalog.
				columns[i] = CreateCdcColumn(array[i], c[0].GetName(), c[0].GetQualifier(), c[0].GetSchemaName(), c[0].GetCatalogName());
				for (var j = 0; j < c.Length; j++)
				{
					// The first table column that StringUtil.Qn matches by display name replaces
					// the generic descriptor. Columns with no match, which can include SCN and the
					// _cdatasync columns, keep the generic one.
					if (StringUtil.Qn(columns[i].GetDisplayName(), c[j].GetDisplayName()))
					{
						columns[i] = this.CreateColumnInfo(c[j]);
						break;
					}
				}
			}
		}
		#endregion
		#region Methods 
		
		#region Override Methods
		/// <summary>
		/// Always false, whatever the inner reader's state.
		/// </summary>
		public bool IsClosed() 
		{
			bool val = false;
			return val;
		}

		public bool HasRows() 
		{
			var result = inner.HasRows();
			return result;
		}

		/// <summary>
		/// Always false. Nulls only show up as null values from GetValue.
		/// </summary>
		public bool IsNullAt(int p)
		{
			bool val = false;
			return val;
		}

		public void Close()
		{
			if (inner != null)
			{
				inner.Close();
			}
		}
		public ColumnMetadata[] GetColumns()
		{
			ColumnMetadata[] result = columns;
			return result;
		}

		public object GetValue(int n)
		{
			// The descriptor's precision, not the value's runtime type, picks the conversion.
			var value = this.ConvertColumnValue(inner.GetValue(n), columns[n].GetPrecision());
			return value;
		}

		/// <summary>
		/// Same conversion as GetValue but with the caller's type code, as GetStartPosition does
		/// with 16.
		/// </summary>
		public object GetValueConverted(int column, int datatype)
		{
			object value = this.ConvertColumnValue(inner.GetValue(column), datatype);
			return value;
		}
		public int GetDepth()
		{
			int val = 0;
			return val;
		}

		public int GetRowCount()
		{
			int val = 0;
			return val;
		}
				
		public void SetReadOptions(IStateSink b)
		{
		}
		private object ConvertColumnValue(object object_0, int total_type)
		{
			// Null passes through for every type code.
			if (object_0 == null)
			{
				return null;
			}
			// Code 16 goes through FormatValue. Each other listed code converts the value's string
			// form with ConvertValue using that same code and 0. Any other code, for example 4,
			// returns the raw value unchanged.
			switch (total_type)
			{
			case 16:
				return this.converter.FormatValue(object_0);
			case 11:
				return this.converter.ConvertValue(object_0.ToString(), 11, 0);
			case 12:
				return this.converter.ConvertValue(object_0.ToString(), 12, 0);
			case 3:
				return this.converter.ConvertValue(object_0.ToString(), 3, 0);
			case 1:
				return this.converter.ConvertValue(object_0.ToString(), 1, 0);
			case 5:
				return this.converter.ConvertValue(object_0.ToString(), 5, 0);
			case 7:
				return this.converter.ConvertValue(object_0.ToString(), 7, 0);
			case 8:
				return this.converter.ConvertValue(object_0.ToString(), 8, 0);
			case 15:
				return this.converter.ConvertValue(object_0.ToString(), 15, 0);
			case 10:
				return this.converter.ConvertValue(object_0.ToString(), 10, 0);
			case 17:
				return this.converter.ConvertValue(object_0.ToString(), 17, 0);
			case 6:
				return this.converter.ConvertValue(object_0.ToString(), 6, 0);
			case 2:
				return this.converter.ConvertValue(object_0.ToString(), 2, 0);
			}
			return object_0;
		}
		#endregion

		#region Internal Methods

        protected internal ExtendedDescriptor CreateColumnInfo(ColumnMetadata b)
        {
            // useColumnSize is false only when precision is 7 and field size is 0 or less. For
            // example, precision 7 with field size 0 gives 38 for max length, 38 for field size
            // and 0 in place of GetStoreIndex.
            bool useColumnSize = b.GetPrecision() != 7 || b.GetFieldSize() > 0;
            var result = new ExtendedDescriptor(b.GetOrdinal(), b.GetName(), b.GetQualifier(), b.GetSchemaName(), b.GetSchemaName(), b.GetDisplayName(), b.GetDisplayName(), b.GetPrecision(), b.GetScale(), useColumnSize ? b.GetMaxLength() : DefaultNumberSize, useColumnSize ? b.GetFieldSize() : DefaultNumberSize, useColumnSize ? b.GetStoreIndex() : DefaultNumberScale, false, false, false, true, false, false, false, b.GetStoreTypeName(), b.GetCollationName(), NameValueHelper.ToPairList(b));
            return result;
        }

		protected internal ExtendedDescriptor CreateCdcColumn(ColumnMetadata table_Schema, string string_5, string string_6, string string_7, string string_8)
		{
			ExtendedDescriptor result;
			bool useColumnSize = table_Schema.GetPrecision() != 7 || table_Schema.GetFieldSize() > 0;
			// The _cdatasync_deleted column gets 3 for both precision and scale, so GetValue
			// converts it with code 3. Other columns keep their own. Names come from the four
			// string arguments, not from table_Schema.
			if (StringUtil.Qn(table_Schema.GetDisplayName(), "_cdatasync_deleted"))
			{
				result = new ExtendedDescriptor(table_Schema.GetOrdinal(), string_5, string_6, string_7, string_8, table_Schema.GetDisplayName(), table_Schema.GetDisplayName(), 3, 3, useColumnSize ? table_Schema.GetMaxLength() : DefaultNumberSize, useColumnSize ? table_Schema.GetFieldSize() : DefaultNumberSize, useColumnSize ? table_Schema.GetStoreIndex() : DefaultNumberScale, false, false, false, true, false, false, false, table_Schema.GetStoreTypeName(), table_Schema.GetCollationName(), NameValueHelper.ToPairList(table_Schema));
			}
			else
			{
				result = new ExtendedDescriptor(table_Schema.GetOrdinal(), string_5, string_6, string_7, string_8, table_Schema.GetDisplayName(), table_Schema.GetDisplayName(), table_Schema.GetPrecision(), table_Schema.GetScale(), useColumnSize ? table_Schema.GetMaxLength() : DefaultNumberSize, useColumnSize ? table_Schema.GetFieldSize() : DefaultNumberSize, useColumnSize ? table_Schema.GetStoreIndex() : DefaultNumberScale, false, false, false, true, false, false, false, table_Schema.GetStoreTypeName(), table_Schema.GetCollationName(), NameValueHelper.ToPairList(table_Schema));
			}
			return result;
		}
		#endregion
		#endregion
	}
}
