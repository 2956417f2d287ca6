/*
 * Value node that adds an integer type code, returned by wS, to the XMX base; the one-argument
 * constructor uses -99 and a false flag.
 */
using ks1A1.XRM;
using ks80B;
using ks9F2;
using ks8BA;

namespace ks230A
{
    internal class XMl : XMX, XMP
    {
        private int dataType;

        public XMl(object value) : this(value, -99, false)
        {
        }

        public XMl(object value, int dataType, bool flag) : base(value, flag)
        {
            this.dataType = dataType;
        }

        public override int wS()
        {
            int result = dataType;
            return result;
        }
    }
}
