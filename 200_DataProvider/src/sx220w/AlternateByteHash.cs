namespace sx220w
{
	/// <summary>
	/// Same contract as DefaultByteHash, but delegates to the PCL ms and gb routines.
	/// </summary>
	internal sealed class AlternateByteHash : ByteHashAlgorithm
	{
		//
		//	   * Add the given bytes to the hash code of the byte sequence.
		//	   
		public override void AddBytes(long hash, byte[] data, int offset, int count)
		{
			// The updated hash is not returned here.
			PCL.ms(hash, data, offset, count);
		}
		//
		//	   * Return the hash code of a byte sequence.
		//	   
		public override long ComputeHash(byte[] data, int offset, int count)
		{
			long result = PCL.gb(data, offset, count);
			return result;
		}
	}
}
