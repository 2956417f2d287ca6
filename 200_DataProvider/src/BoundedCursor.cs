namespace DataProvider
{
	/// <summary>
	/// Adds the cursor members to the bounded reader by calling the same object, which must be both
	/// a cursor and a result set; these calls bypass the row limit.
	/// </summary>
	internal sealed class BoundedCursor : BoundedReader, IDataReader2
	{
		private IDataReader2 reader;
		public BoundedCursor(IDataReader2 reader,
			int limit) : base((ResultSet)reader,
			limit)
		{
			this.reader = reader;
		}
		public bool TryMove(int offset)
		{
			bool result = reader.TryMove(offset);
			return result;
		}
		public int GetCount()
		{
			int result = reader.GetCount();
			return result;
		}
		public void Skip(int count)
		{
			reader.Skip(count);
		}
		public int GetPosition()
		{
			int result = reader.GetPosition();
			return result;
		}
		public bool IsAtEnd()
		{
			bool result = reader.IsAtEnd();
			return result;
		}
		public bool IsOpen()
		{
			bool result = reader.IsOpen();
			return result;
		}
		public bool IsSupported()
		{
			bool result = true;
			return result;
		}
	}
}
