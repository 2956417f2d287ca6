/*
 * Type 12 subpacket holding a class byte, an algorithm byte and a fingerprint. KCY reads them in
 * the order KMw writes them and passes 20 as the fingerprint count. INH.ao returns this
 * fingerprint from a version 4 signature, and the text dump names the algorithm through IRc.Gm.
 */
namespace dgp230B
{
	internal sealed class INL : Ice
	{
		private int keyClass;
		private int algorithm;
		private IPv fingerprint = new IPv();
		public INL()
		{
			this.q(12, false);
			this.keyClass = 0;
			this.algorithm = 0;
		}
		public int L()
		{
			this.p();
			int result = this.keyClass;
			return result;
		}
		public int v()
		{
			this.p();
			int result = this.algorithm;
			return result;
		}
		public byte[] S()
		{
			this.p();
			byte[] result = this.fingerprint.L();
			return result;
		}
		public int J()
		{
			this.p();
			int result = this.fingerprint.S();
			return result;
		}
		protected internal override void KMw(IPv buffer)
		{
			Ice.c(buffer, this.keyClass, 1);
			Ice.c(buffer, this.algorithm, 1);
			buffer.o(this.fingerprint.L(), this.fingerprint.S());
		}
		protected internal override void KCY()
		{
			this.keyClass = this.S(1);
			this.algorithm = this.S(1);
			this.fingerprint.m();
			this.h(this.fingerprint, 20);
		}
		public override string ToString()
		{
			base.ToString();
			this.jmo.U("\r\n\t\t\tClass: ");
			this.jmo.o(this.L());
			this.jmo.U("\r\n\t\t\tPublic-key Algorithm: ");
			this.jmo.U(IRc.Gm(this.v()));
			this.jmo.U("\r\n\t\t\tFingerprint: ");
			IRc.EL(this.S(), this.J(), this.jmo);
			string result = this.jmo.b();
			return result;
		}
	}
}
