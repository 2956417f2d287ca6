/*
 * Holds an int-keyed table of ColumnDescriptor values, created empty.
 */
using CacheProvider;

namespace CacheProvider
{
	internal class ResultCache
	{
		public ResultCache()
		{
			this.entries = new LookupTable<int, global::ColumnDescriptor>();
		}

		private LookupTable<int, global::ColumnDescriptor> entries;
	}
}
