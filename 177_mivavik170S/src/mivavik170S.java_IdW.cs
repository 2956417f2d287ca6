/*
 * A result set with no columns and no rows. Next always returns false, every value read returns
 * null, and Close and AddNextPageWatcher do nothing.
 */
namespace mivavik170S
{
	sealed class IdW : EvdeFen.Sql.IResultSet
    {
		public bool Previous()
		{
			return false;
		}
		public bool Next()
		{
			return false;
		}
		public bool Absolute(int index)
		{
			return false;
		}
		public void Close()
		{
			
		}
		public EvdeFen.Sql.ColumnInfo[] GetMetadata()
		{
			return new EvdeFen.Sql.ColumnInfo[0];
		}
		public object GetValue(int index)
		{
			return null;
		}
		public object GetValue(int index, int dataType)
		{
			return null;
		}
		public int GetColumnCount()
		{
			return 0;
		}
		public int GetRowsAffected()
		{
			return 0;
		}
		public void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher watcher)
		{
		}
	}
}
