using System.Collections.Generic;
namespace DataProvider
{
	/// <summary>
	/// Holds rows in a queue so they can be handed back later; a null row passed to Analyze starts
	/// replaying whatever is queued.
	/// </summary>
	internal class ResultBuffer2 : IRegionAnalyzer
	{
		private bool replaying;
		private int pendingCount;
		public bool IsReachable()
		{
			bool result = false;
			return result;
		}
		public IChildCollection GetCurrentRow()
		{
			IChildCollection row,
			 result;
			// The current row is served unless a replay is running with queued rows left, in which
			// case the oldest queued row comes first.
			bool useCurrent = pendingCount <= 0 || !replaying;
			if (!useCurrent)
			{
				row = queue.Dequeue();
				pendingCount--;
			}
			else
			{
				row = current;
				current = null;
			}
			result = row;
			return result;
		}
		public bool Analyze(IChildCollection row, bool enqueue, bool discard)
		{
			bool result;
			bool hasRow = !(row == null);
			if (!hasRow)
			{
				// A null row ends a batch: replay begins only when something was queued.
				pendingCount = queue.Count;
				replaying = pendingCount > 0;
				result = true;
			}
			else
			{
				hasRow = !enqueue;
				if (!hasRow)
				{
					queue.Enqueue(row);
					result = false;
				}
				else
				{
					hasRow = !discard;
					if (!hasRow)
					{
						// Discarding drops every queued row and keeps an existing current row, so
						// only the first row since it was taken is kept.
						queue.Clear();
						replaying = false;
						hasRow = !(current == null);
						if (!hasRow)
						{
							current = row;
						}
					}
					else
					{
						current = row;
						replaying = true;
					}
					pendingCount = queue.Count;
					result = !discard;
				}
			}
			return result;
		}
		/// <summary>
		/// Returns true on the first call only and false after it.
		/// </summary>
		public bool IsClosed()
		{
			bool value = first;
			first = false;
			bool result = value;
			return result;
		}
		private Queue<IChildCollection> queue = new Queue<IChildCollection>();
		private IChildCollection current = null;
		private bool first = true;
	}
}
