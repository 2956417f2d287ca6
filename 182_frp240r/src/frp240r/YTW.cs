/*
 * Wraps a data sink: each incoming block goes first to the logger's FN, then to the wrapped FS,
 * whose result is returned.
 */
namespace frp240r
{
    sealed class YTW : Ydc
    {
        private readonly Ydc inner;
        private readonly YTG logger;

        public YTW(Ydc packet, YTG reader)
        {
            inner = packet;
            logger = reader;
        }

        public bool FS(byte[] data, int pos, int len)
        {
            logger.FN(data, pos, len);
            var ret = inner.FS(data, pos, len);
            return ret;
        }
    }
}
