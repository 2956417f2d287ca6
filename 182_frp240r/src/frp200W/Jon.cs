/*
 * Reads two values with JJG.s at offsets 0 and 4 of the packet, stores them as processId and
 * secretKey, and returns them through g and r.
 */
namespace frp200W
{
	internal sealed class Jon : JbI
	{
		private int processId;

		private int secretKey;

		public override JbP UX()
		{
			JbP result = Jbx.f;
			return result;
		}

		protected internal override byte[] Oy(byte[] packet, Jcx connection)
		{
			this.processId = JJG.s(packet, 0);
			this.secretKey = JJG.s(packet, 4);
			return packet;
		}

		public int g()
		{
			int result = this.processId;
			return result;
		}

		public int r()
		{
			int result = this.secretKey;
			return result;
		}
	}
}
