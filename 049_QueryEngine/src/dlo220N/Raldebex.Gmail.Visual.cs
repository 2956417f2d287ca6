/*
 * Groups incoming pairs by key. QkM supplies an Accumulator. Its RB stores an empty QhU dictionary
 * in the state once index reaches rows.Count. Its TZ splits each pair into a key and an item, and
 * appends the item to that key's group, creating the group the first time the key appears.
 */
namespace dlo220N {

    internal sealed class QkM : QMh {          
        public QkM(xVk source, QMM options) : base(source, options) { }
        
        protected override QMh.bF TA(QMi definition, QhL context) {
            QMh.bF accumulator;
            accumulator = new QkM.Accumulator(definition.TH(-1, 1), context);
            return accumulator;
        }

        private sealed class Accumulator : QMh.bF {
            public Accumulator(xzR source, QhL context) : base(source, context) { }
            
            public override QNc RB(QMV rows, int index, bool flag) {
                QNc state;
                QhU groups;
                QNc result;
                state = base.RB(rows, index, flag);
                // TZ casts state.EM() to QhU, so RB must have stored this dictionary before any
                // pair arrives.
                if ((rows.Count <= index)) {
                    groups = new QhU(this.N());
                    state.CS(groups);
                }
                result = state;
                return result;
            }
            
            public override QMp TZ(QNc state, QMp value) {
                QAT pair;
                QMp keyValue;
                QMp item;
                QAg key;
                QhU groups;
                Qhg group;
                QMp result;
                // The value must be a QAT whose element 0 is the key and whose element 1 is the
                // item.
                pair = ((QAT)(value));
                keyValue = pair.qd(0);
                item = pair.qd(1);
                key = QkA.G(keyValue);
                groups = ((QhU)(state.EM()));
                // A new key gets a fresh QhT holding that key; later pairs with the same key reuse
                // it. Two pairs keyed "a" therefore end up in one group.
                if ((groups.ContainsKey(key) == false)) {
                    group = new QhT(0, true, key);
                    groups.wV(key, group);
                }
                else {
                    group = groups.VV(key);
                }
                group.CC(item);
                // The same state object is returned, because the grouping changes it in place.
                result = state;
                return result;
            }
        }
    }
}
