/*
 * Holds one symbol's index, name and value as public fields.
 */
namespace QueryEngine
{
	internal sealed class SymbolEntry
	{
		public int index = 0;
		public string name = null, value = null;
	}
}
