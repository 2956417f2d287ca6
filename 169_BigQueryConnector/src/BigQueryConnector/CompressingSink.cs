using BigQueryConnector;

namespace BigQueryConnector
{
    /// <summary>
    /// Collects gzip-compressed output into a buffer.
    /// </summary>
    internal sealed class CompressingSink : IBytesWriter
    {
        /// <summary>
        /// The data buffer.
        /// </summary>
        private ByteBuffer buffer;

        // Error messages
        private ILogger logger;
        public CompressingSink(ILogger logger)
        {
            buffer = new ByteBuffer();
            this.logger = logger;
        }

        /// <summary>
        /// Gets the current data buffer.
        /// </summary>
        public ByteBuffer GetBuffer()
        {
            ByteBuffer current = buffer;
            return current;
        }

        /// <summary>
        /// Data was compressed.
        /// </summary>
        /// <param name="data">The gzip data.</param>
        public void WriteCompressed(byte[] data)
        {
            try
            {
                buffer.Append(data);
            }
            catch (BigQueryException e)
            {
                bool noLogger = logger == null;
                if (!noLogger)
                {
                    logger.Log(2, LogCategory.General, StringUtils.Format("Compress failed. Error: {0}", StringUtils.GetMessage(e)), new object[0]);
                }
            }
        }

        /// <summary>
        /// Data has been compressed.
        /// </summary>
        /// <param name="data">The gzip data.</param>
        public void WriteFinal(byte[] data)
        {
        }

        /// <summary>
        /// Report a Compress Error.
        /// </summary>
        /// <param name="code">The error code.</param>
        /// <param name="message">The error message.</param>
        public void HandleLog(int code, string message)
        {
        }
    }
}
