/*
 * Adapts an optional inner result set to the result set interface, adding a fixed affected-row
 * count. Every call forwards to the inner set when there is one; without it, moves return false,
 * values return null, the column list is empty and the column count is 0.
 */
using System;

namespace DataProvider
{
	internal class ResultSetWrapper : ResultSet
	{
		/// <summary>
		/// Fixed at construction; GetRecordsAffected returns it even when an inner set exists.
		/// </summary>
		private int recordsAffected = -1;
		private ResultSet inner = null;

		public ResultSetWrapper(Int32 recordsAffected, ResultSet inner)
		{
			this.recordsAffected = recordsAffected;
			this.inner = inner;
		}

		public Boolean MovePrevious()
		{
			bool result;
			if (inner == null)
			{
				result = false;
			}
			else
			{
				result = inner.MovePrevious();
			}
			return result;
		}

		public Boolean ReadNext()
		{
			bool result;
			if (inner == null)
			{
				result = false;
			}
			else
			{
				result = inner.ReadNext();
			}
			return result;
		}

		public Boolean MoveAbsolute(Int32 position)
		{
			bool result;
			if (inner == null)
			{
				result = false;
			}
			else
			{
				result = inner.MoveAbsolute(position);
			}
			return result;
		}

		public void Close()
		{
			if (inner != null)
			{
				inner.Close();
			}
		}

		public ConnectionSettings5[] GetColumns()
		{
			ConnectionSettings5[] result;
			if (inner == null)
			{
				// Returns an empty array rather than null, unlike DbMultipleResultSet without a
				// current set.
				result = new ConnectionSettings5[0];
			}
			else
			{
				result = inner.GetColumns();
			}
			return result;
		}

		public object GetValue(Int32 column)
		{
			object result;
			if (inner == null)
			{
				result = null;
			}
			else
			{
				result = inner.GetValue(column);
			}
			return result;
		}

		public object GetConvertedValue(Int32 column, Int32 targetType)
		{
			object result;
			if (inner == null)
			{
				result = null;
			}
			else
			{
				result = inner.GetConvertedValue(column, targetType);
			}
			return result;
		}

		public Int32 GetColumnCount()
		{
			int result;
			if (inner == null)
			{
				result = 0;
			}
			else
			{
				result = inner.GetColumnCount();
			}
			return result;
		}

		public Int32 GetRecordsAffected()
		{
			var result = recordsAffected;
			return result;
		}

		/// <summary>
		/// Observers are passed on to the inner set and dropped when there is none.
		/// </summary>
		public void SetObserver(IConnectionHandler observer)
		{
			if (inner != null)
			{
				inner.SetObserver(observer);
			}
		}
	}
}
