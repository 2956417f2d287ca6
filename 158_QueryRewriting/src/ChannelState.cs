/*
 * Holds per-channel state in public mutable fields, which start enabled, at position zero, with
 * empty strings and no stream.
 */
namespace QueryRewriting
{
    internal sealed class ChannelState
    {
        public bool enabled = true;
        public long position = 0L;
        public CipherStream stream = default;
        public string title = "";
        public string path = "";
        public string host = "";
        public string source = "";
        public bool closing = false;
    }
}
