namespace frp240r
{
    internal sealed class YTd : YJS
    {
        public YTd(OGV connection) : base(YTX.LOGOUT, false, true, connection, null)
        {
        }
    }
}
