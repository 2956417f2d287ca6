/*
 * Represents an EdDSA public key as raw bytes plus its DML algorithm; Sj wraps them in an SLr blob
 * with the identifier string from DMt.x.
 */
namespace rho230R
{
	internal sealed class DMV : DpQ, DpN
	{
		public DMV(byte[] keyData, DML algorithm)
		{
			this.algorithm = algorithm;
			this.keyData = keyData;
		}

		public int B()
		{
			// Gives the size in bits from the byte length: 32 bytes give 256, and a null key gives
			// 0.
			int result = (this.keyData == null) ? 0 : (this.keyData.Length * 8);
			return result;
		}

		public byte[] Sj()
		{
			SLr publicKeyBlob = new SLr();
			publicKeyBlob.N = DMt.x(this.algorithm.x());
			publicKeyBlob.O = this.keyData;
			byte[] result = publicKeyBlob.M();
			return result;
		}

		public DML I()
		{
			DML result = this.algorithm;
			return result;
		}

		public byte[] P()
		{
			byte[] result = this.keyData;
			return result;
		}

		public override bool Equals(object obj)
		{
			bool result;
			if (!(obj is DMV))
			{
				result = false;
			}
			else
			{
				DMV other = (DMV)obj;
				// Only the key bytes are compared, not the algorithm.
				result = VWA.M(this.P(), other.P());
			}
			return result;
		}

		public override int GetHashCode()
		{
			int hashCode = base.GetHashCode();
			return hashCode;
		}

		private byte[] keyData;

		private DML algorithm;
	}
}
