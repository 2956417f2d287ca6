/*
 * Packet with a public-key algorithm byte, a hash algorithm byte, and the remaining bytes as a
 * hash. It extends XBk directly rather than XQF. nEC reads the fields in the same order that naK
 * writes them. The getters call l() before returning a field, and ToString names both algorithms
 * through Xih and prints the hash in hex.
 */
namespace rys250J
{
	internal sealed class Xre : XBk
	{
		private int publicKeyAlgorithm;
		private int hashAlgorithm;
		private hXc hash = new hXc();
		public Xre()
		{
			this.c(31, false);
			// Both algorithm ids start at 0 until nEC reads real values.
			this.publicKeyAlgorithm = 0;
			this.hashAlgorithm = 0;
		}
		public int V()
		{
			this.l();
			int result = this.publicKeyAlgorithm;
			return result;
		}
		public int r()
		{
			this.l();
			int result = this.hashAlgorithm;
			return result;
		}
		public byte[] F()
		{
			this.l();
			byte[] result = this.hash.s();
			return result;
		}
		public int s()
		{
			this.l();
			int result = this.hash.q();
			return result;
		}
		protected internal override void naK(hXc output)
		{
			// Each algorithm id takes exactly one byte, and the hash fills the rest.
			XBk.k(output, this.publicKeyAlgorithm, 1);
			XBk.k(output, this.hashAlgorithm, 1);
			output.k(this.hash.s(), this.hash.q());
		}
		protected internal override void nEC()
		{
			this.publicKeyAlgorithm = this.s(1);
			this.hashAlgorithm = this.s(1);
			this.hash.c();
			// The hash is cleared first so it holds only the bytes after the two id bytes.
			this.y(this.hash, -1);
		}
		public override string ToString()
		{
			base.ToString();
			this.U.G("\r\n\t\t\tPublic-key Algorithm: ");
			this.U.G(Xih.rQ(this.V()));
			this.U.G("\r\n\t\t\tHash Algorithm: ");
			this.U.G(Xih.rn(this.r()));
			this.U.G("\r\n\t\t\tHash: ");
			Xih.HH(this.F(), this.s(), this.U);
			string result = this.U.V();
			return result;
		}
	}
}
