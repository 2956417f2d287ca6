/*
 * Subpacket class whose constructor only fixes its type settings.
 */
namespace rys250J
{
	internal sealed class XrU : XQF
	{
		public XrU()
		{
			this.T(25, 5, false);
			base.H = 3;
		}
	}
}
