/*
 * Subpacket class whose constructor only fixes its type settings.
 */
namespace rys250J
{
	internal sealed class Xrn : XQF
	{
		public Xrn()
		{
			this.T(32, 4, false);
			base.H = 3;
		}
	}
}
