/*
 * Subpacket class that lists each byte value through Xih.rn.
 */
namespace rys250J
{
	internal sealed class Xrd : XQF
	{
		public Xrd()
		{
			this.T(21, 4, false);
			base.H = 3;
		}
		public override string ToString()
		{
			base.ToString();
			XBk packet = this;
			byte[] values = this.O();
			// Each of the U() entries is written after ", ".
			for (int i = 0; i < this.U(); i++)
			{
				packet.U.G(", ");
				packet.U.G(Xih.rn(values[i]));
			}
			string result = packet.U.V();
			return result;
		}
	}
}
