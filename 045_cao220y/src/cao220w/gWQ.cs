/*
 * Groups incoming pairs by their first element, appending each pair's second element to a per-key
 * group kept in the accumulator state.
 */
namespace cao220w
{
	internal sealed class gWQ : gsY
	{
		public gWQ(PVP definition, gTQ options) : base(definition, options)
		{
		}

		protected override gsY.ci fX(gTZ source, ghC context)
		{
			gsY.ci accumulator = new gWQ.GroupAccumulator(source.vT(-1, 1), context);
			return accumulator;
		}

		private sealed class GroupAccumulator : gsY.ci
		{
			public GroupAccumulator(PQU input, ghC context) : base(input, context)
			{
			}

			public override gAD Hb(gsg arguments, int index, bool flag)
			{
				gAD state = base.Hb(arguments, index, flag);
				bool hasArgument = arguments.Count > index;
				// A new ghV is stored in the state only when arguments has no entry at index;
				// otherwise the state from base.Hb is returned unchanged.
				if (!hasArgument)
				{
					ghV groups = new ghV(this.E());
					state.pH(groups);
				}
				return state;
			}

			public override gTn fQ(gAD state, gTn value)
			{
				belmeVan pair = (belmeVan)value;
				gTn key = pair.DM(0);
				gTn item = pair.DM(1);
				gsA keyName = gWB.O(key);
				ghV groups = (ghV)state.If();
				bool isNewKey = !groups.ContainsKey(keyName);
				ghA group;
				// The first value with a given key creates and registers its group, so later
				// values with that key are appended to the same group.
				if (isNewKey)
				{
					group = new ghO(0, true, keyName);
					groups.fa(keyName, group);
				}
				else
				{
					group = groups.IT(keyName);
				}
				group.pa(item);
				return state;
			}
		}
	}
}
