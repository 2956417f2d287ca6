/*
 * Type 31 subpacket holding a public-key algorithm byte, a hash algorithm byte and hash bytes. KMw
 * writes them in that order and KCY reads them back the same way, passing -1 to h for the hash.
 * The text dump names both algorithms through IRc.Gm and IRc.Go and prints the hash bytes.
 */
namespace dgp230B
{
	internal sealed class INR : Ice
	{
		private int publicKeyAlgorithm;
		private int hashAlgorithm;
		private IPv hash = new IPv();
		public INR()
		{
			this.q(31, false);
			this.publicKeyAlgorithm = 0;
			this.hashAlgorithm = 0;
		}
		public int y()
		{
			this.p();
			int result = this.publicKeyAlgorithm;
			return result;
		}
		public int U()
		{
			this.p();
			int result = this.hashAlgorithm;
			return result;
		}
		public byte[] f()
		{
			this.p();
			byte[] result = this.hash.L();
			return result;
		}
		public int R()
		{
			this.p();
			int result = this.hash.S();
			return result;
		}
		protected internal override void KMw(IPv buffer)
		{
			Ice.c(buffer, this.publicKeyAlgorithm, 1);
			Ice.c(buffer, this.hashAlgorithm, 1);
			buffer.o(this.hash.L(), this.hash.S());
		}
		protected internal override void KCY()
		{
			this.publicKeyAlgorithm = this.S(1);
			this.hashAlgorithm = this.S(1);
			this.hash.m();
			this.h(this.hash, -1);
		}
		public override string ToString()
		{
			base.ToString();
			this.jmo.U("\r\n\t\t\tPublic-key Algorithm: ");
			this.jmo.U(IRc.Gm(this.y()));
			this.jmo.U("\r\n\t\t\tHash Algorithm: ");
			this.jmo.U(IRc.Go(this.U()));
			this.jmo.U("\r\n\t\t\tHash: ");
			IRc.EL(this.f(), this.R(), this.jmo);
			string result = this.jmo.b();
			return result;
		}
	}
}
