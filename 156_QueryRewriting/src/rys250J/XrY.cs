/*
 * Subpacket class whose constructor only fixes its type settings.
 */
namespace rys250J
{
	internal sealed class XrY : XQF
	{
		public XrY()
		{
			this.T(4, 5, false);
			base.H = 3;
		}
	}
}
