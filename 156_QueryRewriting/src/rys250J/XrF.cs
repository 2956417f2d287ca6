/*
 * Subpacket class that prints preferred AEAD cipher suites, read as pairs of bytes.
 */
namespace rys250J
{
	internal sealed class XrF : XQF
	{
		public XrF()
		{
			this.T(39, 4, false);
			base.H = 3;
		}
		public override string ToString()
		{
			base.ToString();
			XBk packet = this;
			byte[] data = this.O();
			int num = data.Length;
			// The entries are byte pairs, so an odd length such as 3 is printed in hex as invalid.
			bool flag = num % 2 != 0;
			string result;
			if (flag)
			{
				packet.U.G("\r\n\t\t\tInvalid data: ");
				Xih.HH(data, num, packet.U);
			}
			else
			{
				packet.U.G("\r\n\t\t\tPreferred AEAD cipher suites: ");
				packet.U.G(Xih.sW(39, data));
			}
			result = packet.U.V();
			return result;
		}
	}
}
