/*
 * Query packet whose SQL is passed as the result name, so O returns it while k returns an empty
 * string.
 */
namespace frp240r
{
    sealed class YTV : YTY
    {
        public YTV(string sql, OGV connection, OlF context) : base(YTX.QUERY, false, true, "", connection, context, 0, sql)
        {
        }
    }
}
