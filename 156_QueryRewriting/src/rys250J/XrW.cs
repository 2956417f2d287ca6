/*
 * Subpacket class whose constructor only fixes its type settings.
 */
namespace rys250J
{
	internal sealed class XrW : XQF
	{
		public XrW()
		{
			this.T(6, 1, false);
			base.H = 3;
		}
	}
}
