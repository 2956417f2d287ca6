/*
 * Abstract base for packets that carry SQL. Depending on the option flags, the constructor may
 * append " RETURNING *" to the SQL. It also stores the result name and column (null becomes
 * empty), the flags and a row count. eb reports 1 when either of two flags is set and that row
 * count otherwise. eC fetches metadata from the connection on its first call and caches it, and em
 * reads from that cache only afterwards.
 */
using System;

namespace frp240r
{
    abstract class YTO : YJS
    {
        private readonly int optionFlags;
        private readonly int rowsAffected;
        private readonly string sqlText;
        private readonly string resultColumn;
        private readonly string resultName;
        private OGX metadata;

        public YTO(YTX type, bool isheader, bool includeResponse, string sql, OGV connection, OlF context, int options, string result, string resultcol, int rowsaffected) : base(type, isheader, includeResponse, connection, context)
        {
            sqlText = AppendReturning(sql, options);
            resultName = result == null ? "" : result;
            resultColumn = resultcol == null ? "" : resultcol;
            optionFlags = options;
            rowsAffected = rowsaffected;
        }
        private static string AppendReturning(string sql, int options)
        {
            string ret;
            // Without the bJ.h flag the SQL is unchanged. With it, newlines and tabs become spaces
            // before cJ.HH looks for " RETURNING ", so "INSERT ...\nRETURNING id" counts as
            // already present; otherwise " RETURNING *" is appended. A null sql yields " RETURNING
            // *" alone, since concatenation treats null as empty.
            if (!bJ.h(options))
                ret = sql;
            else if (sql == null || !cJ.HH(sql.Replace("\n", " ").Replace("\t", " "), " RETURNING ", true))
                ret = sql + " RETURNING *";
            else
                ret = sql;
            return ret;
        }

        public string I()
        {
            var ret = resultColumn;
            return ret;
        }

        public string O()
        {
            var ret = resultName;
            return ret;
        }

        public string k()
        {
            var ret = sqlText;
            return ret;
        }

        public bool a()
        {
            var ret = bJ.W(optionFlags);
            return ret;
        }

        public bool s()
        {
            var ret = bJ.a(optionFlags);
            return ret;
        }

        public bool x()
        {
            bool ret;
            // True only when bJ.h is set and the connection's GeneratedKeys setting is neither
            // matched by cJ.vm nor equal to "All" per cJ.DE.
            if (bJ.h(optionFlags))
            {
                var value = n().ep().Fy("GeneratedKeys");
                ret = !cJ.vm(value) && !cJ.DE(value, "All");
            }
            else
                ret = false;
            return ret;
        }

        public override int eb()
        {
            // For example, when a() is true, eb returns 1 whatever rowsAffected holds.
            var ret = a() || s() ? 1 : rowsAffected;
            return ret;
        }

        public override OGX eC()
        {
            OGX ret;
            if (metadata == null)
                metadata = n().vZ();
            ret = metadata;
            return ret;
        }

        public override OPu em()
        {
            // Returns null until eC has filled the cache; it never fetches on its own.
            var ret = metadata == null ? null : metadata.a();
            return ret;
        }
    }
}
