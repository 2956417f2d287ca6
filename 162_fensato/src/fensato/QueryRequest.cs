/*
 * Serialises a query request. yy writes the header and query text, then a body whose layout
 * follows the protocol version h. GetFlags derives the option bits from which fields are set, and
 * the version-2 and later layouts write only the parts whose bits are on. SetParameters must run
 * before yy for bound values to be sent.
 */
using fensato;

namespace fensato {
    internal class QueryRequest : EJf {
        private string query;
        private int pageSize;
        private bool skipMetadata;
        private string[] names;
        private object[] values;
        private int[] types;
        private byte[] pagingState;
        private long timestamp;
        private short serialConsistency;
        /// <summary>
        /// Only the query, page size and paging state come from the caller; names and values stay
        /// null until SetParameters, and the other options start at false or 0.
        /// </summary>
        public QueryRequest(byte version, short stream, short consistency, string query, int pageSize, byte[] pagingState) : base(version, stream, consistency) {
            this.query = query;
            this.pageSize = pageSize;
            skipMetadata = false;
            names = null;
            values = null;
            this.pagingState = pagingState;
            timestamp = 0L;
            serialConsistency = 0;
        }
        /// <summary>
        /// The arrays are read by the same index, so types must be at least as long as values, and
        /// names too when given.
        /// </summary>
        public void SetParameters(string[] names, object[] values, int[] types) {
            this.names = names;
            this.values = values;
            this.types = types;
        }
        public override void yy(EJO output) {
            EIJ.V(output, h, 0, l, 7);
            EIJ.S(output, query);
            // Any version other than 1 and 2 uses the newest layout.
            if (h == 1) {
                WriteV1(output);
            } else if (h == 2) {
                WriteV2(output);
            } else {
                WriteV3(output);
            }
        }
        /// <summary>
        /// Version 1 has no flags byte: bound values, if any, precede the consistency b, and page
        /// size and paging state are not sent.
        /// </summary>
        private void WriteV1(EJO output) {
            if (values != null && values.Length > 0) {
                WriteValues(output, null, values, types);
            }
            output.yE(b);
        }
        private void WriteV2(EJO output) {
            // Bit 64 is cleared because this layout passes no names, so with names a and b, values
            // and page size 100, flags 69 become 5.
            byte flags = (byte)(GetFlags() & ~64);
            output.yE(b);
            output.yt(flags);
            if ((flags & 1) > 0) {
                WriteValues(output, null, values, types);
            }
            if ((flags & 4) > 0) {
                output.yB(pageSize);
            }
            if ((flags & 8) > 0) {
                EIJ.a(output, pagingState);
            }
            if ((flags & 16) > 0) {
                output.yE(serialConsistency);
            }
        }
        private void WriteV3(EJO output) {
            byte flags = GetFlags();
            output.yE(b);
            output.yt(flags);
            // Values are written when bit 1 or 64 is set; names go out only under 64, which
            // GetFlags sets only when every name is non-null.
            if ((flags & 1) > 0 || (flags & 64) > 0) {
                WriteValues(output, (flags & 64) > 0 ? names : null, values, types);
            }
            if ((flags & 4) > 0) {
                output.yB(pageSize);
            }
            if ((flags & 8) > 0) {
                EIJ.a(output, pagingState);
            }
            if ((flags & 16) > 0) {
                output.yE(serialConsistency);
            }
            if ((flags & 32) > 0) {
                output.yd(timestamp);
            }
        }
        /// <summary>
        /// A null array writes nothing, not even a count; otherwise the count comes first, then per
        /// value its name when present and the value encoded with its type.
        /// </summary>
        private static void WriteValues(EJO output, string[] names, object[] values, int[] types) {
            if (values == null) {
                return;
            }
            output.yE(values.Length);
            for (int index = 0; index < values.Length; index++) {
                if (names != null && names[index] != null) {
                    EIJ.r(output, names[index]);
                }
                EIJ.r(output, types[index], values[index]);
            }
        }
        /// <summary>
        /// Each set field adds its bit: values (1), page size 100 (4) and a paging state (8) give
        /// 13. A single null name withholds 64 for every name.
        /// </summary>
        private byte GetFlags() {
            byte flags = 0;
            if (pageSize > 0) {
                flags |= 4;
            }
            if (names != null && names.Length > 0) {
                bool allNamed = true;
                foreach (string name in names) {
                    if (name == null) {
                        allNamed = false;
                        break;
                    }
                }
                if (allNamed) {
                    flags |= 64;
                }
            }
            if (values != null && values.Length > 0) {
                flags |= 1;
            }
            if (skipMetadata) {
                flags |= 2;
            }
            if (pagingState != null) {
                flags |= 8;
            }
            if (serialConsistency != 0) {
                flags |= 16;
            }
            if (timestamp > 0L) {
                flags |= 32;
            }
            return flags;
        }
    }
}
