/*
 * Returns the base class's Hy result wrapped in an XLy.
 */
using System.Security;

namespace dcp220h
{
    sealed class XLf : XLc
    {
        public XLf(XLD source, XoL options) : base(source, options) { }
        public override XPg Hy(XDt definition, tIf context)
        {
            // The cast throws if the base result is not an XLo.
            XLo baseResult = (XLo)base.Hy(definition, context);
            XPg wrapper = new XLy(baseResult);
            return wrapper;
        }
    }
}
