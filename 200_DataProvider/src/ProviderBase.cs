/*
 * Supplies a fixed default column mapping: a table of sixteen data type descriptions, built anew
 * on every GetTypeInfo call unless the data source check against "odbc" holds, plus default,
 * length and conversion hooks that return null or false. The database context is only stored and
 * handed back. SetDataSource must run before GetTypeInfo for the odbc check to see the name.
 */
namespace DataProvider
{
	/// <summary>
	/// Column mapper that supplies default data type information.
	/// </summary>
	internal class ProviderBase : IColumnMapper, IHolder
	{
		/// <summary>
		/// Set through SetContext; within this class it is only read back by GetContext.
		/// </summary>
		private IDatabase database;
		private string dataSource;

		public void SetContext(IDatabase database)
		{
			this.database = database;
		}

		public IDatabase GetContext()
        {
			return database;
		}

		/// <summary>
		/// Sets the name of the data source.
		/// </summary>
		/// <param name="dataSource">Name of the data source</param>
		public virtual void SetDataSource(string dataSource)
        {
            // Read only by GetTypeInfo, which tests it against "odbc" on every call.
            this.dataSource = dataSource;
        }
        /// <summary>
        /// Gets all registered database types.
        /// </summary>
        /// <returns>An array of DataTypeInfo objects.</returns>
        public virtual PoolSettings[] GetTypeInfo()
        {
            // When StringUtil.tA("odbc", dataSource) is true, no table is returned at all, so
            // callers must handle a null array rather than an empty one.
            if (StringUtil.tA("odbc",this.dataSource))
            {
                return null;
            }
            // A new array with new entries is built on each call, so a caller that changes an
            // entry does not affect later calls; the order runs fixed from index 0 to 15.
            PoolSettings[] types = new PoolSettings[16];
	        types[0] = new PoolSettings("tinyint", 14, 3, null, null, null, 1, false, 2, false, false, false, "tinyint", 0, 0,null, 10);
	        types[1] = new PoolSettings("smallint", 10, 5, null, null, null, 1, false, 2, false, false, false, "smallint", 0, 0,null, 10);
	        types[2] = new PoolSettings("int", 11, 10, null, null, null, 1, false, 2, false, false, false, "int", 0, 0,null, 10);
	        types[3] = new PoolSettings("bigint", 12, 19, null, null, null, 1, false, 2, false, false, false, "bigint", 0, 0,null, 10);
	        types[4] = new PoolSettings("float", 15, 7, null, null, null, 1, false, 2, false, false, false, "float", null, null,null,2);
	        types[5] = new PoolSettings("double", 8, 15, null, null, null, 1, false, 2, false, false, false, "double", null, null,null, 10);
	        types[6] = new PoolSettings("numeric", 21, 38, null, null, null, 1, false, 2, false, false, false, "numeric", 0, 38,null, 10);
	        types[7] = new PoolSettings("decimal", 7, 38, null, null, null, 1, false, 2, false, false, false, "decimal", 0, 38,null, 10);
            types[8] = new PoolSettings("bit", 3, 1, null, null, null, 1, false, 2, null, false, null, "bit", 0, 0,null,null);
            // The date, time and character entries (indices 9 to 13) pass a single quote in the
            // fourth and fifth arguments, whereas the numeric, bit and binary entries pass null
            // there.
            types[9] = new PoolSettings("date", 5, 10, "'", "'", null, 1, false, 3, null, false, null, "date", null, 0,1,null);
            types[10] = new PoolSettings("datetime", 6, 27, "'", "'", null, 1, false, 3, null, false, null, "datetime", 0, 7,3,null);
            types[11] = new PoolSettings("time", 17, 16, "'", "'", null, 1, false, 3, null, false, null, "time", 0, 7,0,null);
            types[12] = new PoolSettings("varchar", 16, 2000, "'", "'", null, 1, false, 3, null, false, null, "varchar", null, null,null,null);
            types[13] = new PoolSettings("char", 23, 2000, "'", "'", null, 1, false, 3, null, false, null, "char", null, null, null,null);
            types[14] = new PoolSettings("binary", 1, 2000, null, null, null, 1, false, 2, null, false, null, "binary", null, null, null, null);
            types[15] = new PoolSettings("uuid", 9, 2000, null, null, null, 1, false, 2, null, false, null, "binary", null, null, null, null);
            return types;
        }

        /// <summary>
        /// Returns no column default.
        /// </summary>
        public virtual string GetColumnDefault(ConnectionSettings5 column)
        {
            // Always null in this base mapper; because the method is virtual, a subclass can
            // return a real default instead.
            string defaultValue = null;
            return defaultValue;
        }

        /// <summary>
        /// Returns whether the column length must be shortened; it never must.
        /// </summary>
        public virtual bool CheckColumnLength(ConnectionSettings5 column, int length)
        {
            // Always false here, whatever the length; a subclass can override this to request
            // shortening.
            bool shorten = false;
            return shorten;
        }
        
        /// <summary>
        /// Returns no converted value.
        /// </summary>
        public virtual object ConvertValue(object value, ConnectionSettings5 colInfo, int outType)
        {
            // Always null here regardless of the value or outType; a subclass can override this to
            // perform a conversion.
            object converted = null;
            return converted;
        }

	}
}
