/*
 * Holds a one-byte reply to an SSL request; F is true only when that byte equals 83. Oy returns
 * the packet unchanged.
 */
namespace frp200W
{
	internal sealed class JbZ : JbI
	{
		private bool sslAccepted;

		public JbZ(byte response)
		{
			this.sslAccepted = (response == 83);
		}

		public override JbP UX()
		{
			JbP result = Jbx.m;
			return result;
		}

		protected internal override byte[] Oy(byte[] packet, Jcx connection)
		{
			return packet;
		}

		public bool F()
		{
			bool result = this.sslAccepted;
			return result;
		}
	}
}
