/*
 * Holds a Wcf made at construction; sheet and area stay null.
 */
namespace rxo220u
{
	internal class WcR
	{
		private Wcf format;
		private WSI sheet = null;
		private WcI area = null;

		public WcR()
		{
			format = new Wcf();
		}
	}
}
