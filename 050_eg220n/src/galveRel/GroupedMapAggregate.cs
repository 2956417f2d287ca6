/*
 * Groups items by key: each incoming pair adds its item to the map entry for its key. iz builds an
 * Accumulator over signature.iC(-1, 1). vN attaches a fresh Rww map to the state when no argument
 * sits at index, and SH reads that map back through xS for every pair. So vN must run on a state
 * before SH uses it.
 */
using galveRel;
using galveRel.GZV;
using galveRel.GEm;
using galveRel.GXk;
using galveRel.GqN;
using galveRel.Gcs;
using galveRel.GAh;
using galveRel.GRb;
using galveRel.GRI;
using galveRel.GtA;
using galveRel.GuJ;
using galveRel.GCY;
using galveRel.GFM;
using galveRel.GQg;

namespace galveRel
{
    sealed class GroupedMapAggregate : RhA
    {
        public GroupedMapAggregate(guZ context, Rhy options) : base(context, options)
        {
        }

        protected override RhA.pr iz(RhB signature, Rwk options)
        {
            RhA.pr accumulator = new GroupedMapAggregate.Accumulator(signature.iC(-1, 1), options);
            return accumulator;
        }

        sealed class Accumulator : RhA.pr
        {
            public Accumulator(gCR range, Rwk options) : base(range, options)
            {
            }

            public override RvM vN(RQs arguments, int index, bool flag)
            {
                RvM state = base.vN(arguments, index, flag);
                Rww map;
                RvM result;
                // When arguments has an element at index, the base state is returned without a new
                // map.
                bool hasArgument = arguments.Count > index;

                if (!hasArgument)
                {
                    map = new Rww(this.w());
                    state.Oz(map);
                }

                result = state;
                return result;
            }

            public override RhP SH(RvM state, RhP value)
            {
                // The value must be a pair: element 0 gives the key and element 1 the item; any
                // other type fails this cast.
                RQu pair = (RQu)value;
                RhP keyValue = pair.NP(0);
                RhP item = pair.NP(1);
                RQO key = ROD.d(keyValue);
                Rww map = (Rww)state.xS();
                RwO entry;
                RhP result;
                // The first item for a key creates an Rwu entry; later items with the same key
                // reuse it, so duplicate keys gather in one entry.
                bool exists = map.ContainsKey(key);

                if (!exists)
                {
                    entry = new Rwu(0, true, key);
                    map.Sj(key, entry);
                }
                else
                {
                    entry = map.xx(key);
                }

                entry.MM(item);
                result = state;
                return result;
            }
        }
    }
}
