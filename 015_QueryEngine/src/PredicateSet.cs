/*
 * Holds a list of predicates that Commit ORs together into one combined predicate. And forms the
 * cross product of pairwise ANDs. Or pairs every left with every right, keeping both sides
 * unmerged where a pair refuses to merge. CombineAll negates each entry and ANDs them, giving the
 * negation of the set's OR. IsUnknown, IsFalse and IsPositiveTerm read the combined predicate,
 * which only Commit sets.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal class PredicateSet
	{
		private ItemList<Predicate> predicates;

		private Predicate combined;

		public PredicateSet(ItemList<Predicate> items)
		{
			predicates = items;
		}

		public PredicateSet(bool positive, string expression, System.Nullable<bool> knownValue, FilterContext context)
			: this(new Predicate(positive, expression, knownValue, false, context))
		{
		}

		private PredicateSet(Predicate predicate)
		{
			predicates = new ItemList<Predicate>();
			predicates.Add(predicate);
		}

		public PredicateSet And(PredicateSet other, ExpressionContext context)
		{
			// Example: {a,b} And {c} gives {a AND c, b AND c}; the result size is the product of
			// both sizes.
			ItemList<Predicate> result = new ItemList<Predicate>();
			ItemEnumerator<Predicate> outer = predicates.GetItemEnumerator();
			try
			{
				while (outer.MoveNext())
				{
					Predicate left = outer.Current;
					ItemEnumerator<Predicate> inner = other.predicates.GetItemEnumerator();
					try
					{
						while (inner.MoveNext())
						{
							Predicate right = inner.Current;
							Predicate joined = left.And(right, context);
							result.Add(joined);
						}
					}
					finally
					{
						if (inner != null)
						{
							inner.Dispose();
						}
					}
				}
			}
			finally
			{
				if (outer != null)
				{
					outer.Dispose();
				}
			}
			return new PredicateSet(result);
		}

		public PredicateSet Or(PredicateSet other)
		{
			// The hash set keeps one copy of a predicate added more than once, such as a separate
			// left that refuses every right; the result order follows the set's enumeration.
			System.Collections.Generic.HashSet<Predicate> collected = new System.Collections.Generic.HashSet<Predicate>();
			ItemEnumerator<Predicate> outer = predicates.GetItemEnumerator();
			try
			{
				while (outer.MoveNext())
				{
					Predicate left = outer.Current;
					ItemEnumerator<Predicate> inner = other.predicates.GetItemEnumerator();
					try
					{
						while (inner.MoveNext())
						{
							Predicate right = inner.Current;
							Predicate joined = left.Or(right, false);
							if (joined == null)
							{
								collected.Add(left);
								collected.Add(right);
							}
							else
							{
								collected.Add(joined);
							}
						}
					}
					finally
					{
						if (inner != null)
						{
							inner.Dispose();
						}
					}
				}
			}
			finally
			{
				if (outer != null)
				{
					outer.Dispose();
				}
			}
			ItemList<Predicate> result = new ItemList<Predicate>();
			foreach (Predicate predicate in collected)
			{
				result.Add(predicate);
			}
			return new PredicateSet(result);
		}

		public PredicateSet CombineAll(ExpressionContext context)
		{
			// Negate mutates the stored predicates, so this set's own entries change. Example:
			// {p,q} becomes {NOT p AND NOT q}; an empty list fails at Get(0).
			Predicate result = predicates.Get(0).Negate();
			int i = 1;
			for (; i < predicates.Size(); i++)
			{
				result = result.And(predicates.Get(i).Negate(), context);
			}
			return new PredicateSet(result);
		}

		public void Commit()
		{
			Predicate result = predicates.Get(0);
			int i = 1;
			for (; i < predicates.Size(); i++)
			{
				// Forcing makes Or merge even predicates kept separate, so it never returns null
				// here.
				result = result.Or(predicates.Get(i), true);
			}
			combined = result;
		}

		public bool IsUnknown()
		{
			bool result = combined.IsUnknown();
			return result;
		}

		public bool IsFalse()
		{
			bool result = combined.IsFalse();
			return result;
		}

		public bool IsPositiveTerm()
		{
			bool result = combined.IsPositive();
			return result;
		}

		public bool HasMultiple()
		{
			// Counts list entries, not anything in the combined predicate.
			bool result = predicates.Size() > 1;
			return result;
		}

		public ItemList<Predicate> GetPredicates()
		{
			ItemList<Predicate> result = predicates;
			return result;
		}
	}
}
