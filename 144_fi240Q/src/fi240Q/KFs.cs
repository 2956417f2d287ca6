/*
 * Holds the subpacket with type code 31: a public-key algorithm byte, a hash algorithm byte and
 * hash bytes. MfP writes the two bytes and then the hash as it is held. MUU reads the two bytes
 * and passes -1 as the length for the hash. ToString names both algorithms through KhA.kB and
 * KhA.kh and prints the hash bytes.
 */
namespace fi240Q
{
	internal sealed class KFs : KOV
	{
		private int publicKeyAlgorithm;

		private int hashAlgorithm;

		private IGF hash = new IGF();

		public KFs()
		{
			this.L(31, false);
			this.publicKeyAlgorithm = 0;
			this.hashAlgorithm = 0;
		}

		public int F()
		{
			this.j();
			int result = this.publicKeyAlgorithm;
			return result;
		}

		public int k()
		{
			this.j();
			int result = this.hashAlgorithm;
			return result;
		}

		public byte[] v()
		{
			this.j();
			byte[] result = this.hash.p();
			return result;
		}

		public int h()
		{
			this.j();
			int result = this.hash.y();
			return result;
		}

		protected internal override void MfP(IGF output)
		{
			KOV.w(output, this.publicKeyAlgorithm, 1);
			KOV.w(output, this.hashAlgorithm, 1);
			output.s(this.hash.p(), this.hash.y());
		}

		protected internal override void MUU()
		{
			this.publicKeyAlgorithm = this.v(1);
			this.hashAlgorithm = this.v(1);
			this.hash.v();
			base.p(this.hash, -1);
		}

		public override string ToString()
		{
			base.ToString();
			this.W.B("\r\n\t\t\tPublic-key Algorithm: ");
			this.W.B(KhA.kB(this.F()));
			this.W.B("\r\n\t\t\tHash Algorithm: ");
			this.W.B(KhA.kh(this.k()));
			this.W.B("\r\n\t\t\tHash: ");
			KhA.L(this.v(), this.h(), this.W);
			return this.W.r();
		}
	}
}
