/*
 * For nodes where Ip() holds, rebuilds a WeP from IX() and v() and a Wey from v() and IS(). Other
 * nodes, and any node without Ip(), are returned unchanged.
 */
using rcp220p;

namespace rcp220p {
    internal sealed class Fjb : Ry {
        protected override WmN Ml(WmN a) {
            if (!a.Ip()) {
                return a;
            }
            if (a is WeP) {
                return new WeP(a.IX(), a.v());
            }
            if (a is Wey) {
                Wey function = (Wey)a;
                return new Wey(function.v(), function.IS());
            }
            return a;
        }
    }
}
