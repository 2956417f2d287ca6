/*
 * Holds one node read by sqJ.i: m is the hostname and the other fields are strings from the node's
 * ports or services object.
 */
namespace sybeLio {
    using System.Net.Sockets;
    using System.Data.SqlTypes;
    using System.Net.Security;

    sealed class sqP {
        
        internal string m;
        internal string w;
        internal string D;
        internal string R;
        internal string T;
        internal string j;
        internal string k;
    }
}
