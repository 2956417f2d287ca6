/*
 * Groups input pairs into a map held in the aggregation state. Each pair's first element is turned
 * into a key, and its second element is added to a collector stored under that key.
 */
namespace rxo220B {
    internal sealed class oYf : oik {
        public oYf(laj context, oif definition) : base(context, definition) {
        }
        protected override oik.AX Qs(oiD arguments, omR options) {
            oik.AX aggregator = new oYf.MapAggregator(arguments.QU(-1, 1), options);
            return aggregator;
        }
        private sealed class MapAggregator : oik.AX {
            public MapAggregator(opi arguments, omR options) : base(arguments, options) {
            }
            public override onV Vi(oiq values, int index, bool flag) {
                onV state = base.Vi(values, index, flag);
                oGS map;
                onV result;
                // A new map is attached to the state only when there is no entry at index in
                // values. Otherwise the state from the base call is returned unchanged.
                bool hasValue = values.Count > index;
                if (!hasValue) {
                    map = new oGS(e());
                    state.ym(map);
                }
                result = state;
                return result;
            }
            public override oip QT(onV state, oip input) {
                // The cast through object throws InvalidCastException for any input that is not an
                // oVt.
                oVt pair = (oVt)(object)input;
                oip keyValue = pair.wa(0);
                oip itemValue = pair.wa(1);
                oiZ key = oYw.D(keyValue);
                oGS map = (oGS)state.EU();
                oGZ collector;
                oip result;
                // The first time a key appears, a collector is created and stored. Later inputs
                // with the same key reuse it, so their items accumulate instead of overwriting.
                bool exists = map.ContainsKey(key);
                if (!exists) {
                    collector = new omt(0, true, key);
                    map.mg(key, collector);
                } else {
                    collector = map.HJ(key);
                }
                collector.yZ(itemValue);
                // The map is changed in place, so the same state object is returned.
                result = state;
                return result;
            }
        }
    }
}
