/*
 * Subpacket class whose constructor only fixes its type settings.
 */
namespace rys250J
{
	internal sealed class Xrc : XQF
	{
		public Xrc()
		{
			this.T(26, 1, false);
			base.H = 3;
		}
	}
}
