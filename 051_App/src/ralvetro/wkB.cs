/*
 * Groups items by key: uw may attach an empty wpe map to the state, and each dd call adds a pair's
 * second element to the wpo aggregate for its converted first element.
 */
using ralvetro;

namespace ralvetro
{
    internal sealed class wkB : wna
    {
        public wkB(fSj function, wnB arguments)
          : base(function, arguments) { }

        protected override wna.il dI(wnR input, wpl context)
        {
            wna.il impl = new wkB.Impl(input.dT(-1, 1), context);
            return impl;
        }

        #region Nested class: Impl

        private sealed class Impl : wna.il
        {
            public Impl(fYU input, wpl context)
              : base(input, context) { }

            public override wBf uw(wnY arguments, int index, bool flag)
            {
                wBf state = base.uw(arguments, index, flag);
                // The map is attached only when index is past the end of arguments, and dd casts
                // ko() to wpe.
                if (!(arguments.Count > index))
                {
                    wpe groups = new wpe(X());
                    state.Hj(groups);
                }

                wBf result = state;
                return result;
            }

            public override wnp dd(wBf state, wnp value)
            {
                // Element 0 is the key and element 1 the item.
                weQ pair = (weQ)value;
                wnp keyValue = pair.Ql(0);
                wnp item = pair.Ql(1);
                weo key = wkT.S(keyValue);
                wpe groups = (wpe) state.ko();
                wpo aggregate;
                // The first pair with key A creates a wpQ for A, and later pairs with key A reuse
                // it.
                if (!groups.ContainsKey(key))
                {
                    aggregate = new wpQ(0, true, key);
                    groups.jy(key, aggregate);
                }
                else
                {
                    aggregate = groups.wy(key);
                }

                aggregate.Hz(item);
                // Returning the same state lets items build up across calls.
                wnp result = state;
                return result;
            }
        }

        #endregion
    }
}
