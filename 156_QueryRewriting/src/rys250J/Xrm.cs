/*
 * Subpacket class whose constructor only fixes its type settings.
 */
namespace rys250J
{
	internal sealed class Xrm : XQF
	{
		public Xrm()
		{
			this.T(9, 6, false);
			base.H = 3;
		}
	}
}
