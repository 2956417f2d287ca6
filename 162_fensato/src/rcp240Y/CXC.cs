/*
 * Request whose yU writes a header with code 15 and then the raw token bytes.
 */
namespace rcp240Y
{
	internal class CXC : CXG
	{
		public CXC (byte version, byte[] token, short streamId) : base (version, streamId, 1)
		{
			this.token = token;
		}

		public override void yU (Cib writer)
		{
			COq.X (writer, Y, (byte)0, k, (byte)15);
			COq.P (writer, token);
		}

		private byte[] token;
	}
}
