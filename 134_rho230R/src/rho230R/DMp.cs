/*
 * Represents an EdDSA private key with its public key, a comment and a DML algorithm. K reports
 * bits from the private key length, and Sj packs the algorithm's identifier string, the private
 * bytes and the public bytes into an SWW blob.
 */
namespace rho230R
{
	internal sealed class DMp : Dpj, DpN
	{
		public DMp(byte[] privateKey, byte[] publicKey, string comment, DML algorithm)
		{
			this.algorithm = algorithm;
			this.privateKey = privateKey;
			this.publicKey = publicKey;
			this.comment = comment;
		}

		public int K()
		{
			int result = (this.privateKey == null) ? 0 : (this.privateKey.Length * 8);
			return result;
		}

		public byte[] Sj()
		{
			SWW privateKeyBlob = new SWW();
			privateKeyBlob.L = DMt.x(this.algorithm.x());
			privateKeyBlob.o = this.privateKey;
			privateKeyBlob.n = this.publicKey;
			byte[] result = privateKeyBlob.M();
			return result;
		}

		public byte[] c()
		{
			byte[] result = this.privateKey;
			return result;
		}

		public DML V()
		{
			DML result = this.algorithm;
			return result;
		}

		private byte[] privateKey;

		private byte[] publicKey;

		private string comment;

		private DML algorithm;
	}
}
