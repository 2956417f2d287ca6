namespace mivavik170S
{
	/// <summary>
	/// Forward-only result set whose column i reads fetcher value i + columnOffset.
	/// </summary>
	internal sealed class IdE : EvdeFen.Sql.IResultSet
    {
		public bool Previous()
		{
			return false;
		}
		public bool Next()
		{
            bool hasRow = this.fetcher.gl();
            return hasRow;
		}
		public bool Absolute(int index)
		{
			return false;
		}
		public void Close()
		{
			this.fetcher.gg();
		}
		public EvdeFen.Sql.ColumnInfo[] GetMetadata()
		{
			EvdeFen.Sql.ColumnInfo[] result = this.columns;
			return result;
		}
		public object GetValue(int index)
		{
			int dataType = this.columns[index].GetDataType();
			object value = GetValue(index, dataType);
			return value;
		}
		public object GetValue(int index, int dataType)
		{
			bool convertToGmt = Rz.xA(this.connection.GetConnectionProperty("convertdatetimetogmt"), false);
			// The offset applies only to the fetched row; metadata is still indexed by the plain
			// column index.
			object value = IdO.G(HH.B, this.columns[index].GetDataType(), dataType, this.fetcher.gR(index + this.columnOffset));
			if (value is RF && convertToGmt)
			{
				value = ((RF)value).X();
			}
			object result = value;
			return result;
		}
		public int GetColumnCount()
		{
			int count = this.columns.Length;
			return count;
		}
		public int GetRowsAffected()
		{
			// Row count of the current batch only.
			int count = this.fetcher.gO();
			return count;
		}
		public void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher watcher)
		{
		}
		private readonly IAX fetcher;
		private readonly EvdeFen.Sql.ColumnInfo[] columns;
		private readonly int columnOffset;
		private readonly EvdeFen.Sql.IDataConnection connection;
		/// <summary>
		/// Initialize a find result set object.
		/// </summary>
		/// <param name="columns"> the column metadata. </param>
		/// <param name="fetcher"> the data fetcher. </param>
		/// <param name="columnOffset"> the offset added to the column index when reading a value. </param>
		/// <param name="connection"> the connection. </param>
		public IdE(EvdeFen.Sql.ColumnInfo[] columns, IAX fetcher, int columnOffset, EvdeFen.Sql.IDataConnection connection)
		{
			this.columns = columns;
			this.fetcher = fetcher;
			this.columnOffset = columnOffset;
			this.connection = connection;
		}
	}
}
