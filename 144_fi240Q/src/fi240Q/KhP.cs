/*
 * Subpacket type 27; KFQ.IC uses the first byte of j().
 */
namespace fi240Q
{
	internal sealed class KhP : KFF
	{
		public KhP()
		{
			this.v(27, 4, false);
			this.jlj = 3;
		}
	}
}
