/*
 * Checks a CRC-32 value against the running checksum in g, taken either from a trailer or from E,
 * and raises error 127 on a mismatch.
 */
namespace App.Connector.Metadata
{
	sealed class CrcTrailerStream : ChecksumStreamBase
	{
		protected internal override void VerifyChecksumTrailer()
		{
			byte[] trailer = this.b(G);
			// The mask keeps only the low 32 bits, so the read value compares as unsigned against
			// Pl().
			long expected = v(trailer, 0, 4) & 4294967295L;
			if (expected != this.g.Pl())
			{
				throw new SmimeException(127, "The CRC-32 checksum is incorrect.");
			}
		}

		public override void CompleteChecksumCheck()
		{
			if (!this.n)
			{
				if (this.E != 0)
				{
					if (this.g != null)
					{
						if ((uint)this.E != this.g.Pl())
						{
							throw new SmimeException(127, "The CRC checksum is incorrect.");
						}
					}
				}
				if (this.O)
				{
					this.fmb.fe();
				}
				this.n = true;
			}
		}

		static CrcTrailerStream()
		{
			G = 8;
		}
	}
}
