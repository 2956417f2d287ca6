/*
 * Wraps a SyncColumnMapper and exposes a column list that redefines the mapper's last two columns
 * and adds one more. Every row and value call passes straight to the mapper, so values keep their
 * positions. Only GetColumns and GetDepth differ, and the extended list is built on first request
 * and then cached.
 */
using System.IO.Compression;
using System.Data.Common;
using System.Windows.Forms;

namespace QueryEngine
{
	internal sealed class SyncColumnResultSet : DbConnection2
	{
		#region Member Variables
	
		private SyncColumnMapper mapper;
		private ExtendedDescriptor[] columns;
		
		#endregion
	
		#region Constructors
	
		/// <summary>
		/// Constructor
		/// </summary>
		public SyncColumnResultSet(SyncColumnMapper source)
		{
			mapper = source;
		}
		#endregion
		#region Methods 
		
		#region Override Methods
		public bool IsClosed() 
		{
			bool val = mapper.IsClosed();
			return val;
		}

		public bool HasRows() 
		{
			bool val = mapper.HasRows();
			return val;
		}

		public bool IsNullAt(int p)
		{
			bool val = mapper.IsNullAt(p);
			return val;
		}

		public void Close()
		{
			if (mapper != null)
			{
				mapper.Close();
			}
		}
		public ColumnMetadata[] GetColumns()
		{
			ColumnMetadata[] result;

			// For n mapper columns the array has n + 1 entries. Positions 0 to n-3 come from the
			// mapper, n-2 becomes _cdatasync_active, n-1 _cdatasync_start and n _cdatasync_end.
			// With SyncLogMinerSource's SCN, two fields, active and start, n is 5 and the six
			// entries are SCN, both fields, active, start and end.
			if (this.columns == null)
			{
				var array = mapper.GetColumns();
				columns = new ExtendedDescriptor[array.Length + 1];
				for (var i = 0; i < array.Length - 2; i++)
				{
					columns[i] = CreateCdcColumn(array[i], array[0].GetName(), array[0].GetQualifier(), array[0].GetSchemaName(), array[0].GetCatalogName());
					// The search covers all mapper columns and can hit column i itself, which then
					// is rebuilt from its own descriptor.
					for (var j = 0; j < array.Length; j++)
					{
						if (StringUtil.Qn(columns[i].GetDisplayName(),array[j].GetDisplayName()))
						{
							columns[i] = CreateColumnInfo(array[j]);
							break;
						}
					}
				}
				// Active gets precision 3 and max length 5, start and end precision 6 and max
				// length 2. All three take their naming from the first mapper column.
				columns[array.Length - 2] = new ExtendedDescriptor(array.Length - 2, array[0].GetName(), array[0].GetQualifier(), array[0].GetSchemaName(), array[0].GetCatalogName(), "_cdatasync_active", "_cdatasync_active", 3, 0, 5, 0, 0, false, false, false, true, false, false, false, null, null, null);
				columns[array.Length - 1] = new ExtendedDescriptor(array.Length-1, array[0].GetName(), array[0].GetQualifier(), array[0].GetSchemaName(), array[0].GetCatalogName(), "_cdatasync_start", "_cdatasync_start",  6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
				columns[array.Length] = new ExtendedDescriptor(array.Length, array[0].GetName(), array[0].GetQualifier(), array[0].GetSchemaName(), array[0].GetCatalogName(), "_cdatasync_end", "_cdatasync_end",  6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
			}
			result = columns;
			return result;
		}

		public object GetValue(int n)
		{
			// Reads by position from the mapper, whose own descriptors, not the ones built above,
			// decide the conversion.
			var value = mapper.GetValue(n);
			return value;
		}

		public object GetValueConverted(int column, int datatype)
		{
			object value = mapper.GetValueConverted(column, datatype);
			return value;
		}
		public int GetDepth()
		{
			// One level deeper than the mapper, which reports 0.
			var result = mapper.GetDepth() + 1;
			return result;
		}

		public int GetRowCount()
		{
			var result = mapper.GetRowCount();
			return result;
		}
				
		public void SetReadOptions(IStateSink b)
		{
			mapper.SetReadOptions(b);
		}
		#endregion

		#region Internal Methods

		private ExtendedDescriptor CreateColumnInfo(ColumnMetadata table_schema)
        {
            var ret = mapper.CreateColumnInfo(table_schema);
            return ret;
        }

        private ExtendedDescriptor CreateCdcColumn(ColumnMetadata schema, string string_5, string string_6, string string_7, string string_8)
		{
			var ret = mapper.CreateCdcColumn(schema, string_5, string_6, string_7, string_8);
			return ret;
		}
		#endregion
		#endregion
	}
}
