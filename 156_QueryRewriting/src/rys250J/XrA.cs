/*
 * Subpacket class whose constructor only fixes its type settings.
 */
namespace rys250J
{
	internal sealed class XrA : XQF
	{
		public XrA()
		{
			this.T(23, 4, false);
			base.H = 3;
		}
	}
}
