namespace sx220w
{
	/// <summary>
	/// The hashing scheme MemoryFileBin selects, delegating to the PCL mm and gF routines.
	/// </summary>
	internal sealed class DefaultByteHash : ByteHashAlgorithm
	{
		//
		//	   * Add the given bytes to the hash code of the byte sequence.
		//	   
		public override void AddBytes(long hash, byte[] data, int offset, int count)
		{
			// The updated hash is not returned here.
			PCL.mm(hash, data, offset, count);
		}
		//
		//	   * Return the hash code of a byte sequence.
		//	   
		public override long ComputeHash(byte[] data, int offset, int count)
		{
			long result = PCL.gF(data, offset, count);
			return result;
		}
	}
}
