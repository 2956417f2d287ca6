/*
 * Issuer fingerprint subpacket: one version byte followed by fingerprint bytes. The version starts
 * at 4 and is replaced by nEC when parsing. Getters call l() first. The setters T and k write the
 * fields directly and, unlike Xri's setters, make no change call. naK writes the version byte and
 * then the fingerprint, matching the order that nEC reads them.
 */
namespace rys250J
{
	internal sealed class Xrh : XQF
	{
		private int version;
		private hXc fingerprint = new hXc();
		public Xrh()
		{
			this.T(33, 4, false);
			this.version = 4;
			base.H = 3;
		}
		public int P()
		{
			XBk packet = this;
			packet.l();
			int result = this.version;
			return result;
		}
		public void T(int value)
		{
			this.version = value;
		}
		public byte[] q()
		{
			XBk packet = this;
			packet.l();
			byte[] result = this.fingerprint.s();
			return result;
		}
		public int d()
		{
			XBk packet = this;
			packet.l();
			int result = this.fingerprint.q();
			return result;
		}
		public void k(byte[] data, int length)
		{
			// Replaces the fingerprint with the first length bytes of data.
			this.fingerprint.d(data, length);
		}
		protected internal override void naK(hXc output)
		{
			// The version is cut to one byte before writing.
			output.r((char)(this.version & 255));
			output.k(this.fingerprint.s(), this.fingerprint.q());
		}
		protected internal override void nEC()
		{
			XBk packet = this;
			this.version = packet.s(1);
			this.fingerprint.c();
			// The fingerprint is cleared, then refilled with every byte left after the version
			// byte.
			this.y(this.fingerprint, -1);
		}
		public override string ToString()
		{
			base.ToString();
			XBk packet = this;
			packet.U.G("\r\n\t\t\tVersion: ");
			packet.U.i(this.P());
			packet.U.G("\r\n\t\t\tIssuer Fingerprint: ");
			Xih.HH(this.q(), this.d(), packet.U);
			string result = packet.U.V();
			return result;
		}
	}
}
