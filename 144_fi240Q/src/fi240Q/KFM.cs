/*
 * Holds the subpacket with type code 12: a one-byte class, a one-byte public-key algorithm and a
 * fingerprint. MfP writes the two single bytes and then the fingerprint buffer as it is held. MUU
 * reads the two bytes back in the same order and then reads the fingerprint with a fixed length of
 * 20. KFQ.IK returns the bytes from n() of this subpacket.
 */
namespace fi240Q
{
	internal sealed class KFM : KOV
	{
		private int revocationClass;

		private int publicKeyAlgorithm;

		private IGF fingerprint = new IGF();

		public KFM()
		{
			this.L(12, false);
			this.revocationClass = 0;
			this.publicKeyAlgorithm = 0;
		}

		public int I()
		{
			this.j();
			int result = this.revocationClass;
			return result;
		}

		public int o()
		{
			this.j();
			int result = this.publicKeyAlgorithm;
			return result;
		}

		public byte[] n()
		{
			this.j();
			byte[] result = this.fingerprint.p();
			return result;
		}

		public int y()
		{
			this.j();
			int result = this.fingerprint.y();
			return result;
		}

		protected internal override void MfP(IGF output)
		{
			KOV.w(output, this.revocationClass, 1);
			KOV.w(output, this.publicKeyAlgorithm, 1);
			output.s(this.fingerprint.p(), this.fingerprint.y());
		}

		protected internal override void MUU()
		{
			this.revocationClass = this.v(1);
			this.publicKeyAlgorithm = this.v(1);
			this.fingerprint.v();
			this.p(this.fingerprint, 20);
		}

		public override string ToString()
		{
			base.ToString();
			this.W.B("\r\n\t\t\tClass: ");
			this.W.h(this.I());
			this.W.B("\r\n\t\t\tPublic-key Algorithm: ");
			this.W.B(KhA.kB(this.o()));
			this.W.B("\r\n\t\t\tFingerprint: ");
			KhA.L(this.n(), this.y(), this.W);
			return this.W.r();
		}
	}
}
