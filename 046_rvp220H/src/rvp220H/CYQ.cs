/*
 * Collects two-element values into a keyed map of groups. tv attaches an empty map to the
 * container, and pY reads that map back, derives a key from each value's first element, and hands
 * the second element to that key's group.
 */
namespace rvp220H
{
	internal sealed class CYQ : Cho
	{
		public CYQ(eQW definition, ChQ options) : base(definition, options)
		{
		}
		
		protected override Cho.Yk pw(Cht call, CgY context)
		{
			Cho.Yk accumulator;
			
			accumulator = new CYQ.GroupAccumulator(call.pN(-1, 1), context);
			
			return accumulator;
		}
		
		private sealed class GroupAccumulator : Yk
		{
			public GroupAccumulator(CSe source, CgY context) : base(source, context)
			{
			}
			
			public override CtC tv(ChZ rows, int index, bool isFinal)
			{
				CtC result;
				
				CtC container = base.tv(rows, index, isFinal);
				checked
				{
					// The map is attached only when index is not below rows.Count; for example,
					// with 3 rows it is attached at index 3 but not at index 2.
					bool flag = rows.Count > index;
					if (!flag)
					{
						Cgn groups = new Cgn(base.o());
						container.Ba(groups);
					}
				}
				result = container;
				return result;
			}
			
			public override Chd pY(CtC container, Chd value)
			{
				Cvv pair = (Cvv)value;
				Chd query = pair.GL(0);
				Chd key = pair.GL(1);
				Cvh groupKey = CYr.J(query);
				Cgn groups = (Cgn)container.dw();
				checked
				{
					Cgh group;
					// The first value with a given key creates and registers its group; later
					// values with the same key reuse that group.
					if (!groups.ContainsKey(groupKey))
					{
						group = new Cgv(0, true, groupKey);
						groups.aa(groupKey, group);
					}
					else
					{
						group = groups.Qi(groupKey);
					}
					group.BZ(key);
				}
				return container;
			}
		}
	}
}
