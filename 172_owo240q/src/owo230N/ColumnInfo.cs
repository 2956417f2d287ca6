/*
 * Plain data holder of seven strings, two ints and a bool, defaulting to null, zero and false.
 */
namespace owo230N
{
	internal class ColumnInfo
	{
		public string n, K, V, G;

		public int v, A;

		public string x, F, m;

		public bool g;
	}
}
