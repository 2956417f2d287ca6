/*
 * Holds one key and value from a configuration section; both are set only in the constructor and
 * matched by key in KconfNode.
 */
using System;

namespace evdefen.security.kerberos
{
    /// Parse kerberos configuration file key values.
    internal sealed class KconfPair
    {
        String kv;
        String vv;

        public KconfPair(String key, String value)
        {
            kv = key;
            vv = value;
        }

        public String getKey()
        {
            return kv;
        }

        public String getValue()
        {
            return vv;
        }
    }
}
