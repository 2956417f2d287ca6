/*
 * Subpacket type 30; KFQ.p fills it with the single byte 1.
 */
namespace fi240Q
{
	internal sealed class KhU : KFF
	{
		public KhU()
		{
			this.v(30, 4, false);
			this.jlj = 3;
		}
	}
}
