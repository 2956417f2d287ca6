namespace sx220w
{
	// 
	// The FileBin is a set of bytes stored in memory
	//
	internal sealed class MemoryFileBin : FUI
	{
		/// <summary> Creates an empty FileBin.
		/// 
		/// </summary>
		internal MemoryFileBin() : base()
		{
			return ;
		}
		
		/// <summary>
		/// Chains to the empty constructor before R stores the given range of data.
		/// </summary>
		internal MemoryFileBin(byte[] data, int offset, int count) : this()
		{
			R(data, offset, count);
		}
		
		internal MemoryFileBin(byte[] data) : this(data, 0, data.Length)
		{
			return ;
		}


        /// <summary>
        /// Every in-memory bin hashes with DefaultByteHash; returns a new instance on each call.
        /// </summary>
        protected internal override ByteHashAlgorithm Ir()
        {
            ByteHashAlgorithm hash = new DefaultByteHash();
            return hash;
        }
	}
}
