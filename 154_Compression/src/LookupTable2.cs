/*
 * A keyed set of entry keys whose values are all one placeholder object, so only key membership
 * matters. The set is itself an entry key. When it is built with a lock value of 16, non-empty
 * keys are remapped through the plan before both lookup and insertion, so queries match stored
 * keys. Its comparer sorts empty keys ahead of all others and otherwise defers to CompareWith.
 * SimpleLookupTable never remaps.
 */
using System;
using System.Collections.Generic;

namespace Compression
{
	internal class LookupTable2 : KeyedSetBase<IEntryKey, Object>, IEntryKey
	{
		/// <summary>
		/// Only the value 16 switches on key remapping.
		/// </summary>
		private int iLOCK;
		private CompositionState plan;

		public LookupTable2(int iLOCK_, CompositionState plan)
			: base(new KeyComparer(plan))
		{
			this.iLOCK = iLOCK_;
			this.plan = plan;
		}
		
		public virtual bool HasEntry(IEntryKey posAlias)
		{
			if (this.iLOCK == 16 && !posAlias.IsEmpty())
			{
				posAlias = new ColumnMapping(plan.gO(false).RI(posAlias.GetPayload()));
			}
			return ContainsKey(posAlias);
		}
		
		/// <summary>
		/// Shared value for every entry.
		/// </summary>
		private static readonly object DUMMY_OBJ_VAL = new object();

		public void AddIfMissing(IEntryKey posAlias)
		{
			if (!HasEntry(posAlias))
			{
				// HasEntry remapped only its own copy of the argument, so the remap is repeated
				// here to store the same form that later lookups will search for.
				if (this.iLOCK == 16 && !posAlias.IsEmpty())
				{
					posAlias = new ColumnMapping(plan.gO(false).RI(posAlias.GetPayload()));
				}
				Rq(posAlias, DUMMY_OBJ_VAL);
			}
		}
		
		public Object GetPayload()
		{
			return null;
		}
		
		public void ReceivePayload(Object _)
		{}
		
		public void ReceiveHandle(Object _)
		{}
		
		public bool IsEmpty()
		{
			// Empty when G() returns zero.
			return G() == 0;
		}
		
		public int CompareWith(IEntryKey posAlias, CompositionState plan)
		{
			// The answer is always 0, so as a key this table compares equal to any other non-empty
			// key.
			return 0;
		}
		
		public sealed class KeyComparer : IComparer<IEntryKey>
		{
			private CompositionState plan;
            
			public KeyComparer(CompositionState plan)
			{
				this.plan = plan;
			}
            
			public int Compare(IEntryKey posAliasOne, IEntryKey posAliasTwo)
			{
				// Two empty keys compare as 0, and an empty key ranks below any non-empty one
				// (±Int32.MaxValue); only two non-empty keys reach CompareWith, which uses this
				// comparer's plan.
				return
					posAliasOne.IsEmpty()?
						posAliasTwo.IsEmpty()? 0 : -Int32.MaxValue :
						posAliasTwo.IsEmpty()? Int32.MaxValue :
						posAliasOne.CompareWith(posAliasTwo, plan);
			}
		}

		public int GetSharedId()
		{
			return SharedState.qA.d.D();
		}
		
		public int GetSentinelRank()
		{
			return -99;
		}
	}
	
	internal sealed class SimpleLookupTable : LookupTable2
    {
        /// <summary>
        /// Passing -99 as the lock keeps AddIfMissing from remapping as well.
        /// </summary>
        public SimpleLookupTable(CompositionState plan) : base(-99, plan)
        {}
        
        public override bool HasEntry(IEntryKey posAlias)
        {
            return ContainsKey(posAlias);
        }
    }
}
