/*
 * Subpacket class whose constructor only fixes its type settings.
 */
namespace rys250J
{
	internal sealed class XrL : XQF
	{
		public XrL()
		{
			this.T(16, 3, false);
			base.H = 3;
		}
	}
}
