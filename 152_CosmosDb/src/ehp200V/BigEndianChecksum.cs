namespace ehp200V
{
    /// <summary>
    /// A checksum that uses big endian formatting.
    /// </summary>
    internal sealed class BigEndianChecksum : SWQ
    {
        /// <summary>
        /// Supplies the byte order the base checksum uses, so overriding this is what makes the
        /// checksum big endian.
        /// </summary>
        protected internal override ByteOrderConverter Cn()
        {
            // A new converter is built on every call, so callers should not rely on getting the
            // same instance twice.
            ByteOrderConverter converter = new BigEndianConverter();
            return converter;
        }

        /// <summary>
        /// Constructs a new instance.
        /// </summary>
        internal BigEndianChecksum() : base()
        {
        }

        /// <summary>
        /// Constructs a new instance and updates it with the data from the
        /// supplied byte array.
        /// </summary>
        /// <param name="bytes">
        /// The bytes to compute the checksum from.
        /// </param>
        /// <param name="offset">
        /// The starting index of the data.
        /// </param>
        /// <param name="length">
        /// The length of the data.
        /// </param>
        internal BigEndianChecksum(byte[] bytes, int offset, int length) : this()
        {
            // The data is fed in during construction, so the checksum already covers these bytes
            // when the constructor returns.
            x(bytes, offset, length);
        }

        /// <summary>
        /// Constructs a new instance and updates it with the data from the
        /// supplied byte array.
        /// </summary>
        /// <param name="bytes">
        /// The bytes to compute the checksum from.
        /// </param>
        internal BigEndianChecksum(byte[] bytes) : this(bytes, 0, bytes.Length)
        {
        }
    }
}
