/*
 * Holds per-channel settings in public fields, with defaults: enabled, offset zero, no owner and
 * empty strings.
 */
namespace ConnectionProperties {
    internal sealed class ChannelSettings {
        public bool enabled = true;
        public long offset = 0L;
        public ByteStream owner = null;
        public string prompt = "";
        public string command = "";
        public string pattern = "";
        public string label = "";
        public bool verbose = false;
    }
}
