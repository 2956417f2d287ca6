/*
 * Pairs a CacheQuery with an integer index, both fixed at construction, and hands them back
 * through getters. It also has an IRowSet field that the constructor does not set.
 */
using QueryEngine;
namespace QueryEngine
{
	internal class ExpressionContext
	{
		private readonly CacheQuery query;

		private readonly int index;

		private IRowSet handle;

		public ExpressionContext(CacheQuery query, int index)
		{
			this.query = query;
			this.index = index;
		}

		public CacheQuery GetContext()
		{
			CacheQuery result = this.query;
			return result;
		}

		public int GetIndex()
		{
			int result = this.index;
			return result;
		}

		public IRowSet GetHandle()
		{
			IRowSet result = this.handle;
			return result;
		}
	}
}
