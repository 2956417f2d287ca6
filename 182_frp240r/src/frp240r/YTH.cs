/*
 * Metadata query packet: type META_QUERY, response expected, no options, result name "meta".
 */
namespace frp240r
{
    sealed class YTH : YTY
    {
        public YTH(bool isheader, string sql, OGV connection, OlF context) : base(YTX.META_QUERY, isheader, true, sql, connection, context, 0, "meta")
        {
        }
    }
}
