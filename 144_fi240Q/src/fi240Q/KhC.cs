/*
 * Subpacket type 9; KFQ.Ir returns m() from it, or 0.
 */
namespace fi240Q
{
	internal sealed class KhC : KFF
	{
		public KhC()
		{
			this.v(9, 6, false);
			this.jlj = 3;
		}
	}
}
