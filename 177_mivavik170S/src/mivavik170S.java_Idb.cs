/*
 * A paged result set over a fetcher. Row reads use gl and gR as in the plain result set, while the
 * page methods map to the fetcher's gy, gO, gC and gB. Both rows in page and rows affected come
 * from gO.
 */
namespace mivavik170S
{
	internal sealed class Idb : EvdeFen.Sql.IResultSet, EvdeFen.Sql.IPageResult
    {
		/// <summary>
		/// For IdF this sets the row directly, without a bounds check, so the next GetValue reads
		/// row index of the current page.
		/// </summary>
		public bool SetIndexWithinPage(int index)
		{
			bool result = fetcher.gy(index);
			return result;
		}
		public int GetRowsInPage()
		{
			int count = fetcher.gO();
			return count;
		}
		/// <summary>
		/// No cache is kept, so the size is ignored and GetCacheSize reports 0.
		/// </summary>
		public void SetCacheSize(int size)
		{
			
		}
		public int GetCacheSize()
		{
			int size = 0;
			return size;
		}
		public bool MoveToFirstPage()
		{
			bool moved = fetcher.gC();
			return moved;
		}
		/// <summary>
		/// For IdF this is false outside page mode, or once the cursor id is 0.
		/// </summary>
		public bool NextPage()
		{
			bool moved = fetcher.gB();
			return moved;
		}
		public bool IsPagingSupport()
		{
			bool supported = true;
			return supported;
		}
		public bool Previous()
		{
			return false;
		}
		public bool Next()
		{
            bool hasRow = fetcher.gl();
            return hasRow;
		}
		/// <summary>
		/// Only index -1 is handled, which rewinds to the first page. Any other index returns false
		/// without moving.
		/// </summary>
		public bool Absolute(int index)
		{
			bool moved;
			if(-1 == index)
			{
				moved = MoveToFirstPage();
			} else
			{
				moved = false;
			}
			return moved;
		}
		public void Close()
		{
			fetcher.gg();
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
			int count = fetcher.gO();
			return count;
		}
		public void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher watcher)
		{
		}
		private readonly IAX fetcher;
		private readonly EvdeFen.Sql.ColumnInfo[] columns;
		private readonly EvdeFen.Sql.IDataConnection connection;
		/// <summary>
		/// Initialize a paged find result set object.
		/// </summary>
		/// <param name="columns"> the column metadata. </param>
		/// <param name="fetcher"> the data fetcher. </param>
		/// <param name="connection"> the connection. </param>
		public Idb(EvdeFen.Sql.ColumnInfo[] columns, IAX fetcher, EvdeFen.Sql.IDataConnection connection)
		{
			this.columns = columns;
			this.fetcher = fetcher;
			this.connection = connection;
		}
	}
}
