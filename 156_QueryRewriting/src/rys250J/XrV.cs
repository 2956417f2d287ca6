/*
 * Subpacket class that lists each byte value through Xih.rs.
 */
namespace rys250J
{
	internal sealed class XrV : XQF
	{
		public XrV()
		{
			this.T(22, 4, false);
			base.H = 3;
		}
		public override string ToString()
		{
			base.ToString();
			XBk packet = this;
			byte[] values = this.O();
			// U() sets the entry count, and each entry is preceded by ", ".
			for (int i = 0; i < this.U(); i++)
			{
				packet.U.G(", ");
				packet.U.G(Xih.rs(values[i]));
			}
			string result = packet.U.V();
			return result;
		}
	}
}
