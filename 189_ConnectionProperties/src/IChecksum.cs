namespace ConnectionProperties
{
	/// <summary>
	/// Every checksum is also an IByteStream.
	/// </summary>
	interface IChecksum : IByteStream
	{
		/// <summary>
		/// Update takes four uint values, and Reset takes a uint seed.
		/// </summary>
		void Update(uint a, uint b, uint c, uint d);

		uint Compute(uint[] block);

		void Reset(uint seed);
    }
}
