/*
 * Collects handled results into a list after passing true to DataRow2.w on each one, so every
 * result must be a DataRow2.
 */
namespace QueryEngine
{
	internal class EntryCollection : IResultHandler
	{
		public void ApplyResult(IRequestParameters b)
		{
			((DataRow2)b).w(true);
			items.Add(b);
			count++;
		}

		internal ResultList<IRequestParameters> GetItems()
		{
			return items;
		}

		private ResultList<IRequestParameters> items = new ResultList<IRequestParameters>();

		private int count = 0;
	}
}
