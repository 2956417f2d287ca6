/*
 * Subpacket class whose constructor only fixes its type settings.
 */
namespace rys250J
{
	internal sealed class XrZ : XQF
	{
		public XrZ()
		{
			this.T(27, 4, false);
			base.H = 3;
		}
	}
}
