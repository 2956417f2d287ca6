/*
 * Groups two-element pairs by key: db gives the state an empty keyed collection, and rt adds each
 * pair's second element to the group for its first element's key.
 */
namespace fx220U
{
	sealed class CTj : CEl
	{
		public CTj(sUf source, CEj definition)
			: base(source, definition)
		{
		}
		protected override CEl.yX ru(CEU context, CjG options)
		{
			var accumulator = new CTj.GroupAccumulator(context.Ql(-1, 1), options);
			return accumulator;
		}
		sealed class GroupAccumulator : CEl.yX
		{
			public GroupAccumulator(sQQ scope, CjG options)
				: base(scope, options)
			{
			}
			public override CPM db(CEN rows, int index, bool flag)
			{
				var state = base.db(rows, index, flag);
				// The collection is attached only when index is at or beyond rows.Count.
				if (!(rows.Count > index))
				{
					var groups = new CjH(this.M());
					state.eo(groups);
				}
				return state;
			}
			public override CEE rt(CPM state, CEE input)
			{
				var pair = (Cyx)input;
				var keyValue = pair.bv(0);
				var value = pair.bv(1);
				var key = CTT.M(keyValue);
				var groups = (CjH)state.Wi();
				Cjv group;
				// A new key gets a fresh group, and later pairs with that key reuse it.
				if (!groups.ContainsKey(key))
				{
					group = new Cjx(0, true, key);
					groups.rG(key, group);
				}
				else
				{
					group = groups.WG(key);
				}
				group.ec(value);
				return state;
			}
		}
	}
}
