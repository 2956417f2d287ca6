/*
 * Keeps symbol groups in a list alongside a table from name to integer.
 */
namespace QueryEngine
{
	internal class SymbolTable
	{
		private SynchronizedTable<string, int> indexByName = new SynchronizedTable<string, int>();
		private ValueList<SymbolGroup> groups = new ValueList<SymbolGroup>();
		
		public SymbolTable()
		{
			// The count is read before the Add, so the key maps to position 0, where the first
			// group with a null name lands.
			indexByName.Swap("", groups.GetCount());
			groups.Add(new SymbolGroup(null));
		}
	}
}
