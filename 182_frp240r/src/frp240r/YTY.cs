/*
 * Concrete SQL packet with no result column and a zero row count; Ae reports the execution
 * context's vw value.
 */
namespace frp240r
{
    class YTY : YTO
    {
        public YTY(YTX type, bool isheader, bool includeResponse, string sql, OGV connection, OlF context, int options, string result) : base(type, isheader, includeResponse, sql, connection, context, options, result, null, 0)
        {
        }

        public override bool Ae()
        {
            var ret = P().vw();
            return ret;
        }
    }
}
