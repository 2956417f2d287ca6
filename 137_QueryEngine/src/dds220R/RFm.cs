/*
 * Builds a per-call accumulator that groups two-element inputs by key: Le attaches an empty map to
 * the state, and Ac files each input's second element under a key derived from its first.
 */
namespace dds220R {
    using System;
    internal sealed class RFm : RGI {
        public RFm(qNK source, RBm definition)
            : base(source, definition) {
        }
        protected override RGI.AK Au(RBP arguments, RyW context) {
            RGI.AK accumulator = new RFm.MapAccumulator(arguments.bg(-1, 1), context);
            return accumulator;
        }
        private sealed class MapAccumulator : RGI.AK {
            public MapAccumulator(qhx arguments, RyW context)
                : base(arguments, context) {
            }
            public override RDJ Le(RGq rows, int index, bool flag) {
                RDJ state = base.Le(rows, index, flag);
                // A new map is attached only when index is at or past rows.Count; otherwise the
                // base state is returned unchanged.
                if (rows.Count <= index) {
                    Ryl map = new Ryl(U());
                    state.PL(map);
                }

                return state;
            }
            public override RBV Ac(RDJ state, RBV input) {
                RGD pair = (RGD)input;
                RBV keyValue = pair.ex(0);
                RBV itemValue = pair.ex(1);
                RGN key = RFh.B(keyValue);
                Ryl map = (Ryl)state.ni();
                RyN entry;
                // A repeated key reuses its existing entry, so all items for that key go through
                // Ps on one entry.
                if (!map.ContainsKey(key)) {
                    entry = new RyD(0, true, key);
                    map.Ax(key, entry);
                } else {
                    entry = map.nx(key);
                }

                entry.Ps(itemValue);
                return state;
            }
        }
    }
}
