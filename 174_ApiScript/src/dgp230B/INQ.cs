/*
 * Type 33 subpacket holding a version and a fingerprint. The version defaults to 4, and KMw writes
 * only its low byte before the raw fingerprint bytes. KCY reads one byte into version and passes
 * the fingerprint to h with a count of -1.
 */
namespace dgp230B
{
	internal sealed class INQ : INv
	{
		private int version;
		private IPv fingerprint = new IPv();
		public INQ()
		{
			this.L(33, 4, false);
			this.version = 4;
			this.e = 3;
		}
		public byte[] m()
		{
			byte[] result = this.fingerprint.L();
			return result;
		}
		public int f()
		{
			int result = this.fingerprint.S();
			return result;
		}
		protected internal override void KMw(IPv buffer)
		{
			buffer.c((char)(this.version & 255));
			buffer.o(this.fingerprint.L(), this.fingerprint.S());
		}
		protected internal override void KCY()
		{
			this.version = this.S(1);
			this.fingerprint.m();
			this.h(this.fingerprint, -1);
		}
		public override string ToString()
		{
			base.ToString();
			this.jmo.U("\r\n\t\t\tVersion: ");
			this.jmo.o(this.version);
			this.jmo.U("\r\n\t\t\tIssuer Fingerprint: ");
			IRc.EL(this.m(), this.f(), this.jmo);
			string result = this.jmo.b();
			return result;
		}
	}
}
