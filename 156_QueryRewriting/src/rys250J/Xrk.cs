/*
 * Subpacket class whose constructor only fixes its type settings.
 */
namespace rys250J
{
	internal sealed class Xrk : XQF
	{
		public Xrk()
		{
			this.T(10, 4, false);
			base.H = 3;
		}
	}
}
