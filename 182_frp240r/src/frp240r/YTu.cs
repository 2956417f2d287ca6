/*
 * Packet for prepared queries, updates and procedure calls, holding a parameter buffer and a
 * parent packet that Av returns. The row count passed up is 0 when cJ.vm matches the result
 * column, and the connection's pl value otherwise.
 */
namespace frp240r
{
    sealed class YTu : YTO
    {
        private YJS parentPacket;
        private TOV parameterBuffer;

        public YTu(YTX type, bool isheader, bool includeResponse, string sql, OGV connection, OlF context, TOV buffer, int options, YJS p, string result, string resultcol) : base(type, isheader, includeResponse, sql, connection, context, options, result, resultcol, cJ.vm(resultcol) ? 0 : connection.pl())
        {
            parameterBuffer = buffer;
            parentPacket = p;
        }

        public TOV h()
        {
            var ret = parameterBuffer;
            return ret;
        }

        public override OSi Av()
        {
            var ret = parentPacket;
            return ret;
        }
    }
}
