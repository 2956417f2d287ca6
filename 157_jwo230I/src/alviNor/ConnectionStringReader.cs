using System;
using System.Collections.Generic;
using System.Data.Common;

namespace alviNor {
    /// <summary>
    /// Reads a connection string pair by pair, in the order written; e returns null at the end.
    /// </summary>
    internal sealed class ConnectionStringReader {
        private readonly List<ConnectionStringPair> pairs = new List<ConnectionStringPair>();
        private int next;

        public ConnectionStringReader(string connectionString) {
            // The plain builder knows no keywords, so it parses any key and keeps its quoting rules.
            DbConnectionStringBuilder parsed = new DbConnectionStringBuilder();
            parsed.ConnectionString = connectionString;
            foreach (string key in parsed.Keys) {
                pairs.Add(new ConnectionStringPair(key, Convert.ToString(parsed[key])));
            }
        }

        public ConnectionStringPair e() {
            return next < pairs.Count ? pairs[next++] : null;
        }
    }
}
