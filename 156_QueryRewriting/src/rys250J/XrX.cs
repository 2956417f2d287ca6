/*
 * Intended recipient fingerprint subpacket: one version byte followed by the fingerprint bytes.
 * nEC parses them in that order and naK writes them back the same way. The accessors call l()
 * first, and ToString prints both fields with the fingerprint in hex. The version stays 4 until a
 * parse replaces it.
 */
namespace rys250J
{
	internal sealed class XrX : XQF
	{
		private int version;
		private hXc fingerprint = new hXc();
		/// <summary>
		/// critical is passed straight to T, unlike the other subpackets, which always pass false.
		/// </summary>
		public XrX(bool critical)
		{
			this.T(35, 4, critical);
			this.version = 4;
			this.H = 3;
		}
		public byte[] T()
		{
			XBk packet = this;
			packet.l();
			byte[] result = this.fingerprint.s();
			return result;
		}
		public int s()
		{
			XBk packet = this;
			packet.l();
			int result = this.fingerprint.q();
			return result;
		}
		protected internal override void naK(hXc output)
		{
			// Only the low 8 bits of the version are written, so 260 would come out as 4.
			output.r((char)(this.version & 255));
			output.k(this.fingerprint.s(), this.fingerprint.q());
		}
		protected internal override void nEC()
		{
			XBk packet = this;
			this.version = packet.s(1);
			this.fingerprint.c();
			// After the version byte, all remaining bytes (-1) become the fingerprint.
			this.y(this.fingerprint, -1);
		}
		public override string ToString()
		{
			base.ToString();
			XBk packet = this;
			packet.U.G("\r\n\t\t\tVersion: ");
			packet.U.i(this.version);
			packet.U.G("\r\n\t\t\tIntended Recipient Fingerprint: ");
			Xih.HH(this.T(), this.s(), packet.U);
			string result = packet.U.V();
			return result;
		}
	}
}
