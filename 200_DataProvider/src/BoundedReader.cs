namespace DataProvider
{
	/// <summary>
	/// Passes calls through to the inner result set but stops forward moves after limit rows; a
	/// negative limit is treated as zero.
	/// </summary>
	internal class BoundedReader : ResultSet
	{
		private ResultSet inner;
		private int limit;
		private int position;
		public BoundedReader(ResultSet inner,
			int limit)
		{
			bool valid = limit >= 0;
			if (!valid)
			{
				limit = 0;
			}
			this.inner = inner;
			this.limit = limit;
			position = 0;
		}
		private bool StepBack()
		{
			position--;
			bool result;
			bool valid = position >= 0;
			if (!valid)
			{
				position = 0;
			}
			result = true;
			return result;
		}
		private bool StepForward()
		{
			bool result;
			// The counter is checked before the inner set moves, so the inner set never steps past
			// the limit.
			bool inRange = position < limit;
			if (!inRange)
			{
				result = false;
			}
			else
			{
				position++;
				result = true;
			}
			return result;
		}
		private bool StepTo(int index)
		{
			bool result;
			bool valid = index >= 0;
			if (!valid)
			{
				// Any negative index maps to -1 and passes the bound check, leaving position at
				// zero.
				index = -1;
			}
			valid = index < limit;
			if (!valid)
			{
				result = false;
			}
			else
			{
				position = index + 1;
				result = true;
			}
			return result;
		}
		public bool MovePrevious()
		{
			// The inner set moves first; the counter only follows when that move succeeded.
			bool result = inner.MovePrevious() && StepBack();
			return result;
		}
		public bool MoveNext()
		{
			bool result = StepForward() && inner.MoveNext();
			return result;
		}
		public bool SeekTo(int index)
		{
			// Example: with limit 5, SeekTo(4) is allowed and sets position to 5; SeekTo(5) fails
			// without touching the inner set.
			bool result = StepTo(index) && inner.SeekTo(index);
			return result;
		}
		public void Reset()
		{
			inner.Reset();
			position = 0;
		}
		public ConnectionSettings5[] GetColumns()
		{
			ConnectionSettings5[] result = inner.GetColumns();
			return result;
		}
		public object GetValue(int index)
		{
			object result = inner.GetValue(index);
			return result;
		}
		public object GetValueAt(int index,
			int column)
		{
			object result = inner.GetValueAt(index,
				column);
			return result;
		}
		public int FieldCount()
		{
			int result = inner.FieldCount();
			return result;
		}
		public int CurrentIndex()
		{
			int result = inner.CurrentIndex();
			return result;
		}
		public void Accept(IConnectionHandler handler)
		{
			inner.Accept(handler);
		}
	}
}
