/*
 * Holds public fields with no behaviour of its own; every field keeps its type default except y,
 * which starts at -1.
 */
namespace galdavo
{
	internal sealed class dOl
	{
		public lI F;

		public bool G;

		public bTd w;

		public bool N;

		public string c;

		public string[] deg;

		public int y = -1;

		public string X;

		public string g;

		public string S;

		public string B;

		public bool D;

		public bool M;

		public bool O;

		public bool l;

		public bool r;

		public bool b;

		public bool i;

		public bool h;

		public bool Y;

		public bool a;

		public bool j;
	}
}
