/*
 * McU subtype that adds two public int fields, u and W.
 */
namespace fendavel
{
	sealed class Mck:McU
	{
		public int u;
		public int W;
	}
}
