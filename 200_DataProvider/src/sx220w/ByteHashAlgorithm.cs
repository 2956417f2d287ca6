namespace sx220w
{
	// The ByteHashAlgorithm computes a hash code for a block of data.
	internal abstract class ByteHashAlgorithm
	{
		protected ByteHashAlgorithm()
		{
			return ;
		}

        /// <summary>
        /// Takes the running hash as a parameter and returns nothing, so the caller keeps the
        /// value.
        /// </summary>
        public abstract void AddBytes(long hash, byte[] data, int offset, int count);
		
		// Return the hash code for a range of bytes.
        public abstract long ComputeHash(byte[] data, int offset, int count);
		
	}
}
