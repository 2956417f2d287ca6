/*
 * Subpacket class whose constructor only fixes its type settings.
 */
namespace rys250J
{
	internal sealed class Xrg : XQF
	{
		public Xrg()
		{
			this.T(3, 6, false);
			base.H = 3;
		}
	}
}
