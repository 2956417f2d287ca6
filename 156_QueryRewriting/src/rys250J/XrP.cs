/*
 * Subpacket class that lists each byte value through Xih.rG.
 */
namespace rys250J
{
	internal sealed class XrP : XQF
	{
		public XrP()
		{
			this.T(11, 4, false);
			base.H = 3;
		}
		public override string ToString()
		{
			base.ToString();
			XBk packet = this;
			byte[] values = this.O();
			// Loops over U() entries and writes ", " before each one, so the list follows the base
			// text.
			for (int i = 0; i < this.U(); i++)
			{
				packet.U.G(", ");
				packet.U.G(Xih.rG(values[i]));
			}
			string result = packet.U.V();
			return result;
		}
	}
}
