/*
 * Holds the string keys of a hashtable and compares two keys by the integer each maps to in that
 * table.
 */
namespace QueryRewriting
{
	using System;
	using System.Collections;

	/// <summary>
	/// Orders the keys of a hashtable by their integer values.
	/// </summary>
	internal class HashtableKeyComparer : NamedItemList<string>
	{
		private Hashtable order = null;
		
		public HashtableKeyComparer(Hashtable ranks) : base(new String[] {})
		{
			foreach (string key in ranks.Keys)
			{
				this.Items.Add(key);
			}
			
			order = ranks;
		}
		
		public override int CompareItems(String left, String right)
		{
			// Each value must be a boxed int; a key absent from the table yields null, and
			// unboxing it throws.
			int leftRank = ((int) order[left]);
			int rightRank = ((int) order[right]);
			
			if (leftRank > rightRank)
			{
				return 1;
			}
			else if (leftRank < rightRank)
			{
				return -1;
			}
			
			return 0;
		}
		
		protected internal override String GetItemName(String item)
		{
			return null;
		}
	}
}
