using System;
using System.Collections.Generic;
using System.Data.Common;

namespace fi240Q {
    /// <summary>
    /// Reads a connection string pair by pair, in the order written; e returns null at the end.
    /// </summary>
    internal sealed class Ls {
        private readonly List<LU> pairs = new List<LU>();
        private int next;

        public Ls(string connectionString) {
            // The plain builder knows no keywords, so it parses any key and keeps its quoting rules.
            DbConnectionStringBuilder parsed = new DbConnectionStringBuilder();
            parsed.ConnectionString = connectionString;
            foreach (string key in parsed.Keys) {
                pairs.Add(new LU(key, Convert.ToString(parsed[key])));
            }
        }

        public LU e() {
            return next < pairs.Count ? pairs[next++] : null;
        }
    }
}
