/*
 * Subpacket class that shows the feature flags in its first data byte as text.
 */
namespace rys250J
{
	internal sealed class XiQ : XQF
	{
		public XiQ()
		{
			this.T(30, 4, false);
			base.H = 3;
		}
		public override string ToString()
		{
			base.ToString();
			XBk packet = this;
			byte[] data = this.O();
			bool flag = data != null && data.Length > 0;
			if (flag)
			{
				packet.U.G("\r\n\t\t\tFeatures:");
				// Each bit of the first byte is tested on its own, so several labels can appear.
				// For example, 9 (bits 1 and 8) gives " [v1 SEIPD] [v2 SEIPD]". Null or empty data
				// leaves only the base text.
				bool flag2 = (data[0] & 1) != 0;
				if (flag2)
				{
					packet.U.G(" [v1 SEIPD]");
				}
				flag2 = ((data[0] & 2) != 0);
				if (flag2)
				{
					packet.U.G(" [Reserved (AEAD Encrypted Data Packet (packet 20) and v5 SKESK)]");
				}
				flag2 = ((data[0] & 4) != 0);
				if (flag2)
				{
					packet.U.G(" [Reserved (v5 Public Key and 32 octets fingerprint)]");
				}
				flag2 = ((data[0] & 8) != 0);
				if (flag2)
				{
					packet.U.G(" [v2 SEIPD]");
				}
			}
			return packet.U.V();
		}
	}
}
