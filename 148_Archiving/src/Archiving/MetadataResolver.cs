/*
 * Resolves column metadata for a table reference, caching definitions under lowercase string keys.
 * On a miss it logs and fetches every column definition for the reference's object name from the
 * connection. It caches each definition under its own column key and returns the one whose key
 * matches the requested key under NameUtil.O.
 */
using System;

namespace Archiving {
    internal class MetadataResolver {
		private ILogger logger;
		private ConnectionBase2 connection = null;
		private KeyedStore<String, ColumnDefinition> cache = new KeyedStore<String, ColumnDefinition>();
	
        public MetadataResolver(ConnectionBase2 a, ILogger c) {
		    connection = a;
		    logger = c;
	    }
	
	    /// <summary>
	    /// Key is H() + "." + Cm(), then "@" + n() and "@" + V(), each added only when NameUtil.e
	    /// rejects it not; it stops at the first rejected part, so V() is dropped whenever n() is.
	    /// Lowercasing makes cache hits case-insensitive.
	    /// </summary>
	    private String BuildTableKey(TableRef a) {
		    ObjectName t = a.uz();
            HtmlWriter b = new HtmlWriter(t.H()).pF(".").pF(a.Cm());
            String db = t.n();
            if (NameUtil.e(db)) return b.ToString().ToLower();
            b.pF("@").pF(db);
            String sch = t.V();
            if (NameUtil.e(sch)) return b.ToString().ToLower();
            b.pF("@").pF(sch);
            return b.ToString().ToLower();
	    }

        /// <summary>
        /// Built in the same shape as the table key and with the same part order. The caller passes
        /// c as V() and d as n(), so d is checked before c, and a column's key can match a table
        /// key.
        /// </summary>
        private String BuildColumnKey(ColumnDefinition a, String c, String d) {
            HtmlWriter f = new HtmlWriter(a.TableName()).pF(".").pF(a.AliasName());
            if (NameUtil.e(d)) return f.ToString().ToLower();
            f.pF("@").pF(a.TypeName());
            if (NameUtil.e(c)) return f.ToString().ToLower();
            f.pF("@").pF(a.Name());
            return f.ToString().ToLower();
        }
		
    	public ColumnDefinition LookupMetadata(TableRef a) {
    		ObjectName t = a.uz();
    		// A reference without an object name yields null and leaves the cache untouched.
    		if (t == null) return null;
            String tid = BuildTableKey(a);
            ColumnDefinition w = null;
            // A null stored for an ambiguous key is also a hit, so the connection is not queried
            // again.
            if (cache.ContainsKey(tid)) {
                w = cache.e(tid);
            } else {
                logger.TE("Querying meta-data of table '" + t.H() + "'", LogLevel.Trace);
                ColumnDefinition[] mds = connection.WQ(t.V(), t.n(), t.H());
                bool mc = false;
                bool ambiguous = false;
                foreach (ColumnDefinition md in mds) {
                    String cid = BuildColumnKey(md, t.V(), t.n());
                    // Every fetched column is cached, so later lookups for other columns of the
                    // same table hit the cache.
                    cache.e(cid, md);
                    if (!NameUtil.O(cid, tid)) continue;
                    // Null is returned, and cached under the key, when two columns match the key.
                    if (mc) ambiguous = true;
                    w = md;
                    mc = true;
                }
                if (ambiguous) {
                    w = null;
                    cache.e(tid, w);
                }
            }
            return w;
	    }
    }

}
