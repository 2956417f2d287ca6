/*
 * Subpacket class whose constructor only fixes its type settings.
 */
namespace rys250J
{
	internal sealed class XiB : XQF
	{
		public XiB()
		{
			this.T(28, 1, false);
			base.H = 3;
		}
	}
}
