/*
 * A named group holding a list of symbol entries and a string-to-integer table; the constructor
 * stores only the name.
 */
namespace QueryEngine
{
	internal sealed class SymbolGroup
	{
		private string name = null;
		private SynchronizedTable<string, int> indexByName = new SynchronizedTable<string, int>();
		private ValueList<SymbolEntry> entries = new ValueList<SymbolEntry>();

		public SymbolGroup(string b)
		{
			this.name = b;
		}
	}
}
