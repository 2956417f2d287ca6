/*
 * Subpacket type 23; KFQ.p fills it with the single byte 128.
 */
namespace fi240Q
{
	internal sealed class Khd : KFF
	{
		public Khd()
		{
			this.v(23, 4, false);
			this.jlj = 3;
		}
	}
}
