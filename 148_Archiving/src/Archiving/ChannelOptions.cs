/*
 * Holds one channel's settings and counters as plain public fields with defaults: enabled, no
 * stream, empty strings, zero bytes received and not secure.
 */
namespace Archiving {
    using System.Data.Common;
    using System.Data.Odbc;
    internal sealed class ChannelOptions {
        
        public bool isEnabled = true;
        
        public long bytesReceived = 0;
        
        public DataStream stream = null;
        
        public string requestType = "";
        
        public string channelName = "";
        
        public string channelType = "";
        
        public string description = "";
        
        public bool isSecure = false;
    }
}
