/*
 * Sealed parentless XMe that also implements XMt.
 */
namespace ks230A {
    internal sealed class XMr : XMe, XMt {
        public XMr(string name, Xoe context)
            : base(name, (XMi)null, context) {
        }
    }
}
