/*
 * Login packet that also stores a major and minor protocol number given at construction. Its V
 * hides the base V instead of overriding it, so the value returned depends on the static type the
 * call goes through.
 */
namespace frp240r
{
    sealed class YTJ : YJz
    {
        private int protocolMajor;
        private int protocolMinor;

        public YTJ(OGV connection, int major, int minor, bool batch) : base(connection, batch)
        {
            protocolMajor = major;
            protocolMinor = minor;
        }

        public int V()
        {
            var ret = protocolMajor;
            return ret;
        }

        public int R()
        {
            var ret = protocolMinor;
            return ret;
        }
    }
}
