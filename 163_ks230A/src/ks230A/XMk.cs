/*
 * Abstract expression node whose evaluation through Ax and AG is just the subclass's Ae. It has no
 * type name, reports int.MaxValue for wK and wh, and lists only itself in wp.
 */
using ks37D;
using ks8BA;
using ks80B;
using ks1A1.Xat;

namespace ks230A
{
    internal abstract class XMk : XMu, XMy, XMi, XMv, XMP
    {
        protected abstract XMP Ae(XMM p0);
        protected XMk(string name, XMi parent): base(name, parent)
        {
        }
        
        protected override XMP AG(XMM states)
        {
            XMP result = Ae(states);
            return result;
        }

        public override string wY()
        {
            string result = null;
            return result;
        }

        public override int wK()
        {
            // int.MaxValue here, while XMH returns values set through Ac and Au.
            int result = 2147483647;
            return result;
        }

        public override int wh()
        {
            return 2147483647;
        }

        public override XMi[] wp()
        {
            XMi[] result;
            XMi[] items = new XMi[1];
            items[0] = this;
            result = items;
            return result;
        }
    }
}
