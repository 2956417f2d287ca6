namespace Ado.Email
{
    /// <summary>
    /// Options of a session channel.
    /// </summary>
    internal sealed class ChannelOptions
    {
        /// <summary>
        /// Indicates wether the stream includes a terminal emulation.
        /// </summary>
        public bool usePty = true;
        /// <summary>
        /// A counter of the bytes sent.
        /// </summary>
        public long offset = 0L;
        /// <summary>
        /// A stream with the data to send.
        /// </summary>
        public ReadableStream stream = null;
        public string label = "";
        public string path = "";
        public string directory = "";
        public string arguments = "";
        public bool enabled = false;
    }
}
