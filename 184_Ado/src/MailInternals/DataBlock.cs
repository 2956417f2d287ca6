namespace MailInternals {
    internal sealed class DataBlock {
        public byte[] Data = null;
        public long Position = 0L;

        /// <summary>
        /// Keeps the caller's array itself, not a copy; Position starts at zero.
        /// </summary>
        internal DataBlock(byte[] d) {
            Data = d;
        }
    }
}
