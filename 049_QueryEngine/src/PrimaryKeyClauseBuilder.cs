/*
 * Renders a SQL primary-key clause on top of SqlDialect2. RenderList walks the column list and
 * passes each column whose G is true through QuoteIdentifier. It wraps those names with "PRIMARY
 * KEY(" and ") ENABLED"; otherwise it defers to the base RenderList. QuoteIdentifier relies on
 * RenderConcat to double the delimiter character inside a name before identifierTemplate is
 * applied.
 */
using System;

namespace QueryEngine {
    internal class PrimaryKeyClauseBuilder : QueryEngine.SqlDialect2 {
        public override System.String RenderConcat(System.String b, System.String c, System.String e) {
            // When StringUtil.yv(b) is true, b is returned untouched and no escaping happens.
            if (QueryEngine.StringUtil.yv(b)) {
                return b;
            }
            // An empty opening or closing delimiter skips escaping and returns b as is.
            if (((c == null) || (! (0 == c.Length))) && ((e == null) || (! (0 == e.Length)))) {
                // If either delimiter is null, both become a double quote, so e[0] cannot hit
                // null.
                if (((c == null) || (e == null))) {
                    c = "\"";
                    e = "\"";
                }
                // Only the closing delimiter's first char is escaped, by doubling it: with e =
                // "\"", a"b becomes a""b. No delimiters are added around the result.
                System.Char h = e[0];
                QueryEngine.TextBuilder j = new QueryEngine.TextBuilder();
                {
                    System.Int32 k = 0;
                    while ((k < b.Length)) {
                        System.Char l = b[k];
                        if ((l == h)) {
                            j.NV(l);
                        }
                        j.NV(l);
                        k += 1;
                    }
                }
                return j.ToString();
            }
            return b;
        }
        
        public override System.String RenderList(QueryEngine.ColumnList<QueryEngine.ColumnDefinition2> b) {
            QueryEngine.TextBuilder c = new QueryEngine.TextBuilder();
            {
                QueryEngine.ItemSequence<QueryEngine.ColumnDefinition2> h = b.n();
                // The finally block disposes the sequence even if quoting a column throws.
                try {
                    while (h.MoveNext()) {
                        QueryEngine.ColumnDefinition2 e = h.Current;
                        if (e.G) {
                            if ((c.k() > 0)) {
                                c.NV(", ");
                            }
                            c.NV(QuoteIdentifier(e.u));
                        }
                    }
                }
                finally {
                    if ((h != null)) {
                        ((System.IDisposable)h).Dispose();
                    }
                }
            }
            if ((c.k() > 0)) {
                // "PRIMARY KEY(" goes in at index 0, ahead of the joined names gathered above.
                c.KV(0, "PRIMARY KEY(");
                c.NV(")");
                c.NV(" ENABLED");
                return c.ToString();
            }
            return base.RenderList(b);
        }
        
        private System.String QuoteIdentifier(System.String b) {
            // Each embedded double quote is doubled first, then the escaped name is handed to
            // identifierTemplate.n.
            System.String c = identifierTemplate.n(RenderConcat(b, "\"", "\""));
            return c;
        }
        /// <summary>
        /// Static, so one template instance is shared by every builder.
        /// </summary>
        private static QueryEngine.ReplacementTemplate identifierTemplate = new QueryEngine.ReplacementTemplate("\"{0}\"", "?", true, false, true, false, false);
    }
}
