/*
 * Presents a fetcher as a forward-only result set. Next advances the fetcher, Close releases its
 * batches, and GetValue reads the current row by column position. Previous and Absolute always
 * return false, and page watchers are ignored.
 */
namespace mivavik170S
{
	internal sealed class IdH : EvdeFen.Sql.IResultSet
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
		/// <summary>
		/// IdO.G converts the fetched value from the column's own type to dataType. An RF result is
		/// then passed through X() when the convertdatetimetogmt property is set (default false).
		/// </summary>
		public object GetValue(int index, int dataType)
		{
			bool convertToGmt = Rz.xA(this.connection.GetConnectionProperty("convertdatetimetogmt"), false);
			// The column index is passed to the fetcher as is, with no offset added.
			object value = IdO.G(HH.B, this.columns[index].GetDataType(), dataType, this.fetcher.gR(index));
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
			// Returns whatever gO reports, which for IdF is the current batch's row count.
			int count = this.fetcher.gO();
			return count;
		}
		public void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher watcher)
		{
		}
		private readonly IAX fetcher;
		private readonly EvdeFen.Sql.ColumnInfo[] columns;
		private readonly EvdeFen.Sql.IDataConnection connection;
		/// <summary>
		/// Initialize a result set object.
		/// </summary>
		/// <param name="columns"> the column metadata. </param>
		/// <param name="fetcher"> the data fetcher. </param>
		/// <param name="connection"> the connection. </param>
		public IdH(EvdeFen.Sql.ColumnInfo[] columns, IAX fetcher, EvdeFen.Sql.IDataConnection connection)
		{
			this.columns = columns;
			this.fetcher = fetcher;
			this.connection = connection;
		}
	}
}
