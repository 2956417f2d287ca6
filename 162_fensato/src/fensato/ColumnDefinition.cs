/*
 * Plain data holder with three string fields and one integer, and no behavior.
 */
using fensato;

namespace fensato
{
	internal sealed class ColumnDefinition
	{
		public string V = null;
		public string k = null;
		public string a = null;
		public int Y;
	}
}
