/*
 * Holds a list of predicate terms that CombineTerms ORs together, and combines whole sets. And
 * builds every pairwise conjunction, Union builds pairwise disjunctions, and CombineAll builds the
 * negation of all the terms. CombineTerms must run before IsAlwaysTrue or IsAlwaysFalse, which
 * read the predicate it stores.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal class FilterSet
	{
		public FilterSet(TypedList<Predicate> terms)
		{
			this.terms = terms;
		}

		public FilterSet(bool simple, string sql, bool? state, Disjunction domain) : this(new Predicate(simple, sql, state, false, domain))
		{
		}

		private FilterSet(Predicate term)
		{
			this.terms = new TypedList<Predicate>();
			this.terms.Add(term);
		}

		public FilterSet And(FilterSet other, ComparerSource comparer)
		{
			// This is a cross product of terms: 2 terms here and 3 in other give 6 conjunctions.
			TypedList<Predicate> list = new TypedList<Predicate>();
			using (Cursor2<Predicate> cursor = this.terms.CreateEnumerator())
			{
				while (cursor.MoveNext())
				{
					Predicate term = cursor.Current;
					using (Cursor2<Predicate> cursor2 = other.terms.CreateEnumerator())
					{
						while (cursor2.MoveNext())
						{
							Predicate otherTerm = cursor2.Current;
							Predicate value = term.And(otherTerm, comparer);
							list.Add(value);
						}
					}
				}
			}
			return new FilterSet(list);
		}

		public FilterSet Union(FilterSet other)
		{
			HashSet<Predicate> hashSet = new HashSet<Predicate>();
			using (Cursor2<Predicate> cursor = this.terms.CreateEnumerator())
			{
				while (cursor.MoveNext())
				{
					Predicate term = cursor.Current;
					using (Cursor2<Predicate> cursor2 = other.terms.CreateEnumerator())
					{
						while (cursor2.MoveNext())
						{
							Predicate otherTerm = cursor2.Current;
							// Or without force returns null when either term is locked, and both
							// terms are then kept unmerged. Predicate does not override equality,
							// so the set drops only repeats of the same object, and the output
							// order follows the HashSet.
							Predicate combined = term.Or(otherTerm, false);
							if (combined == null)
							{
								hashSet.Add(term);
								hashSet.Add(otherTerm);
							}
							else
							{
								hashSet.Add(combined);
							}
						}
					}
				}
			}
			TypedList<Predicate> list = new TypedList<Predicate>();
			foreach (Predicate item in hashSet)
			{
				list.Add(item);
			}
			return new FilterSet(list);
		}

		public FilterSet CombineAll(ComparerSource comparer)
		{
			// Expects at least one term. Not changes each term in place, so this set's own terms
			// are negated too. The result, NOT t1 AND NOT t2 and so on, is a single-term set.
			Predicate predicate = this.terms.GetAt(0).Not();
			for (int i = 1; i < this.terms.CountItems(); i++)
			{
				predicate = predicate.And(this.terms.GetAt(i).Not(), comparer);
			}
			return new FilterSet(predicate);
		}

		public void CombineTerms()
		{
			Predicate predicate = this.terms.GetAt(0);
			for (int i = 1; i < this.terms.CountItems(); i++)
			{
				// Force makes locked terms combine as well, so Or never returns null here.
				predicate = predicate.Or(this.terms.GetAt(i), true);
			}
			this.combined = predicate;
		}

		public bool IsAlwaysTrue()
		{
			return this.combined.IsUnknown();
		}

		public bool IsAlwaysFalse()
		{
			return this.combined.IsFalse();
		}

		public bool HasMultipleTerms()
		{
			return this.terms.CountItems() > 1;
		}

		public TypedList<Predicate> GetTerms()
		{
			return this.terms;
		}

		private TypedList<Predicate> terms;

		private Predicate combined;
	}
}
