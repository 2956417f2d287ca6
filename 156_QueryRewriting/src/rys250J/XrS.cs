/*
 * Subpacket class whose constructor only fixes its type settings.
 */
namespace rys250J
{
	internal sealed class XrS : XQF
	{
		public XrS()
		{
			this.T(24, 1, false);
			base.H = 3;
		}
	}
}
