/*
 * FjQ is a visitor in which only pw(WmN) acts: it adds a column's IE() value to the shared values
 * list when the Fjz filter accepts that value. FNO is one such filter; it accepts only WcN
 * literals for which IY() holds and whose kind is Null.
 */
using rcp220p;

namespace rcp220p {
    internal sealed class FjQ : WgP {
        private readonly WmV<Wmj> values;
        private readonly Fjz filter;
        public FjQ(WmV<Wmj> values, Fjz filter) {
            this.values = values;
            this.filter = filter;
        }
        public void pw(WKX a) {
        }
        public void pw(WgX a) {
        }
        public void pw(WmN a) {
            Wmj value = a.IE();
            // A column with no assigned value is skipped before the filter is ever called.
            if (value != null && this.filter.hp(value)) {
                values.Add(value);
            }
        }
        public void pw(Wmc a) {
        }
    }
    internal sealed class FNO : Fjz {
        public bool hp(Wmj value) {
            if (!(value is WcN)) {
                return false;
            }
            WcN literal = (WcN)value;
            if (!literal.IY()) {
                return false;
            }
            Wcj content = literal.IM();
            return content.G() == Wcg.Null;
        }
    }
}
