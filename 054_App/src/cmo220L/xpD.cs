/*
 * Groups incoming pairs by key. The first element of each pair is turned into a key, and the
 * second element is appended to the list stored under that key. The lists live in a group
 * collection kept in the accumulator's state.
 */
using System.Web;

namespace cmo220L
{
    internal sealed class xpD: xwv
    {
        public xpD(NDf definition, xwD source)
          : base(definition, source)
        {
        }

        protected override ig Dx(xwj arguments, xQp context)
        {
            ig accumulator = new Accumulator(arguments.mo(-1, 1), context);
            return accumulator;
        }


        private sealed class Accumulator: ig
        {
            public Accumulator(Nmi range, xQp context)
              : base(range, context)
            {
            }

            public override xBz jW(xwC values, int index, bool initial)
            {
                xBz state = base.jW(values, index, initial);
                // When there is no value at index, the state gets a new group collection.
                // Otherwise the state from the base call is kept as it is.
                bool hasValue = values.Count > index;
                if (!hasValue)
                {
                    xQG groups = new xQG(A());
                    state.tS(groups);
                }
                xBz result = state;
                return result;
            }

            public override xwY DH(xBz state, xwY value)
            {
                // The cast requires every value to be an xOO. Element 0 is the grouping key and
                // element 1 is the item stored.
                xOO pair = (xOO)value;
                xwY key = pair.WW(0);
                xwY item = pair.WW(1);
                xOw groupKey = xpB.f(key);
                xQG groups = (xQG)state.qD();
                bool exists = groups.ContainsKey(groupKey);
                xQw list;
                // The first item for a key creates its list, tagged with that key. Later items
                // with an equal key are added to the same list.
                if (!exists)
                {
                    list = new xQO(0, true, groupKey);
                    groups.DB(groupKey, list);
                }
                else
                {
                    list = groups.qN(groupKey);
                }
                list.Fv(item);
                // The state itself is returned, so the same group collection carries through each
                // call.
                xwY result = state;
                return result;
            }
        }
    }
}
