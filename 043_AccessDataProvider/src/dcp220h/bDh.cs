/*
 * Groups items by key during aggregation. The accumulator made by BA reads each row as a pair. It
 * turns the first element into a key and adds the second element to that key's group. The groups
 * live in a map held in the state.
 */
using System;

namespace dcp220h
{
    internal sealed class bDh : bho
    {
        public bDh(tco source, bhh context) : base(source, context)
        {
        }

        protected override bho.Uw BA(bhv arguments, boJ options)
        {
            bho.Uw accumulator = new GroupingAccumulator(arguments.BG(-1, 1), options);

            return accumulator;
        }

        private sealed class GroupingAccumulator : bho.Uw
        {
            public GroupingAccumulator(tgK arguments, boJ options) : base(arguments, options)
            {
            }

            public override bfa ss(bhc values, int index, bool flag)
            {
                bfa state = base.ss(values, index, flag);

                // The group map is attached to the state only when index is not below
                // values.Count.
                if (values.Count <= index)
                {
                    var groups = new bot(j());
                    state.dm(groups);
                }

                return state;
            }

            public override bhU Bk(bfa state, bhU row)
            {
                bPW pair = (bPW)c(row);
                bhU keyValue = pair.Od(0);
                bhU itemValue = pair.Od(1);
                bPb key = bDP.S(keyValue);
                bot groups = (bot)state.@in();

                bob group;
                // The first row with a key creates a new group under that key. Later rows with an
                // equal key reuse it, so their items collect in one group.
                if (!groups.ContainsKey(key))
                {
                    group = new boW(0, true, key);
                    groups.ny(key, group);
                }
                else
                {
                    group = groups.iO(key);
                }

                group.WR(itemValue);

                return state;
            }

            private static object c(bhU value)
            {
                return value;
            }
        }
    }
}
