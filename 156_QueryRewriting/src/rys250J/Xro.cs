/*
 * Subpacket class whose constructor only fixes its type settings.
 */
namespace rys250J
{
	internal sealed class Xro : XQF
	{
		public Xro()
		{
			this.T(7, 5, false);
			base.H = 3;
		}
	}
}
