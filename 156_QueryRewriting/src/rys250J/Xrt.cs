/*
 * Subpacket class that prints its data as preferred AEAD algorithms through Xih.sW.
 */
namespace rys250J
{
	internal sealed class Xrt : XQF
	{
		public Xrt()
		{
			this.T(34, 4, false);
			base.H = 3;
		}
		public override string ToString()
		{
			base.ToString();
			XBk packet = this;
			// No length check is made here, unlike the cipher-suite list, and every byte is passed
			// to Xih.sW.
			byte[] data = this.O();
			packet.U.G("\r\n\t\t\tPreferred AEAD algorithms: ");
			packet.U.G(Xih.sW(34, data));
			string result = packet.U.V();
			return result;
		}
	}
}
