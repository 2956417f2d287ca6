/*
 * Sealed XMw built from only a name and a parent.
 */
namespace ks230A {
    internal sealed class XMg : XMw {
        public XMg(string name, XMi parent)
            : base(name, parent) {
        }
    }
}
