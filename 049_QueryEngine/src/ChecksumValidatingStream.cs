/*
 * Checks a stream's checksum against the running value from Q and throws code 127 on a mismatch.
 * The value checked comes either from the low 32 bits of an eight-byte trailer or from a nonzero
 * W.
 */
namespace QueryEngine {
internal sealed class ChecksumValidatingStream : ChecksumStreamBase
{
	protected internal override void ValidateTrailer()
	{
		byte[] trailer = t(G);
		long checksum = v(trailer, 0, 4) & 4294967295L;
		long length = v(trailer, 4, 4) & 4294967295L;
		if (checksum != Q.yr())
			throw new CodecException(127, "The CRC-32 checksum is incorrect.");
	}

	public override void FinishChecksum()
	{
		if (B)
			return;
		if (W != 0)
			if (Q != null)
				if ((long)(uint)W != Q.yr())
					throw new CodecException(127, "The CRC checksum is incorrect.");
		if (dke)
			F.Tm();
		// Set last, so a second call returns at the B check without comparing again.
		B = true;
	}
	static ChecksumValidatingStream()
	{
		G = 8;
	}
}
}
