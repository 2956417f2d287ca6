/*
 * Holds the subpacket with type code 33: a key version, which defaults to 4, followed by a
 * fingerprint. MUU reads one version byte and passes -1 as the length for the fingerprint, where
 * KFM uses a fixed 20.
 */
namespace fi240Q
{
	internal sealed class KFN : KFF
	{
		private int keyVersion;

		private IGF fingerprint = new IGF();

		public KFN()
		{
			this.v(33, 4, false);
			this.keyVersion = 4;
			this.jlj = 3;
		}

		public byte[] MUV()
		{
			byte[] result = this.fingerprint.p();
			return result;
		}

		public int MUS()
		{
			int result = this.fingerprint.y();
			return result;
		}

		protected internal override void MfP(IGF output)
		{
			// Masking with 255 keeps only the low byte; for example, a version of 260 would be
			// written as 4.
			output.L((char)(this.keyVersion & 255));
			output.s(this.fingerprint.p(), this.fingerprint.y());
		}

		protected internal override void MUU()
		{
			this.keyVersion = this.v(1);
			this.fingerprint.v();
			this.p(this.fingerprint, -1);
		}

		public override string ToString()
		{
			base.ToString();
			this.W.B("\r\n\t\t\tVersion: ");
			this.W.h(this.keyVersion);
			this.W.B("\r\n\t\t\tIssuer Fingerprint: ");
			KhA.L(this.MUV(), this.MUS(), this.W);
			return this.W.r();
		}
	}
}
