/*
 * Subpacket class whose constructor only fixes its type settings.
 */
namespace rys250J
{
	internal sealed class Xrj : XQF
	{
		public Xrj()
		{
			this.T(2, 2, false);
			base.H = 3;
		}
	}
}
