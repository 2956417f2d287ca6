/*
 * Static map of named string tables, plus per-instance string entries.
 */
namespace AddInCore
{
	internal partial class StringTableCache
	{
		private static OrderedMap<string, OrderedMap<string, string>> tables;
		private OrderedMap<string, string> entries = new OrderedMap<string, string>();
		/// <summary>
		/// Only code inside this class can construct instances.
		/// </summary>
		private StringTableCache()
		{}
	}
}
