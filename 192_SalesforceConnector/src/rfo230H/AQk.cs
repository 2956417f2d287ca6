/*
 * Computes medians by median-of-medians selection. SelectNth partitions values around a pivot
 * drawn from medians of groups of nine and recurses into the part that holds the requested rank.
 * For an even count, e combines the two middle values through AsP.k and AsP.j with 2, adding a
 * zero picked by the dataType code.
 */
using System;
using System.Collections.Generic;

namespace rfo230H
{
	internal class AQk
	{
		private static int groupSize = 9;
		private AQk.Qz comparer;
		private AQu context;

		public AQk(AQu context)
		{
			comparer = new AQk.Qz(context);
			this.context = context;
		}

		/// <summary>
		/// Sorts a copy with the shared comparer. For four sorted values a, b, c, d, upper is c at
		/// index 2 and lower is b at index 1.
		/// </summary>
		private Asc MedianOfGroup(IcB<Asc> values)
		{
			int count = values.Kw();
			Asc[] sorted = values.q(typeof(Asc));
			Array.Sort<Asc>(sorted, comparer);
			Asc upper = sorted[count / 2];
			if (count % 2 == 1)
			{
				return upper;
			}
			Asc lower = sorted[count / 2 - 1];
			return AsP.j(AsP.k(lower, upper, context), 2L);
		}

		/// <summary>
		/// Fewer than nine values use the group median directly. Otherwise each group of nine gives
		/// a median, and Median selects among those through SelectNth.
		/// </summary>
		private Asc SelectPivot(IcB<Asc> values)
		{
			int count = values.Kw();
			if (count < groupSize)
			{
				return this.MedianOfGroup(values);
			}
			IcB<IcB<Asc>> groups = this.SplitIntoGroups(values, groupSize);
			IcB<Asc> medians = new IcB<Asc>();
			xxt<IcB<Asc>> iterator = groups.a();
			try
			{
				while (iterator.MoveNext())
				{
					medians.Add(this.MedianOfGroup(iterator.Current));
				}
			}
			finally
			{
				if (iterator != null)
				{
					((IDisposable)iterator).Dispose();
				}
			}
			return Median(medians);
		}

		/// <summary>
		/// The last group may be short: 20 values give groups of 9, 9 and 2.
		/// </summary>
		private IcB<IcB<Asc>> SplitIntoGroups(IcB<Asc> values, int size)
		{
			IcB<IcB<Asc>> groups = new IcB<IcB<Asc>>();
			for (int start = 0; start < values.Kw(); start += size)
			{
				IcB<Asc> group = new IcB<Asc>();
				for (int offset = 0; offset < size; offset++)
				{
					int index = start + offset;
					if (index < values.Kw())
					{
						group.Add(values.lZ(index));
					}
				}
				groups.Add(group);
			}
			return groups;
		}

		/// <summary>
		/// Ranks are zero-based. Values 7, 2, 9 with n = 1 pick pivot 7, giving lower {2} and equal
		/// {7}; since 1 &lt; 1 + 1, the result is 7. The three-way split keeps pivot duplicates
		/// together, so they end the recursion.
		/// </summary>
		private Asc SelectNth(IcB<Asc> values, int n)
		{
			if (values.Kw() == 1)
			{
				return values.lZ(0);
			}
			Asc pivot = SelectPivot(values);
			IcB<Asc> lower = new IcB<Asc>();
			IcB<Asc> higher = new IcB<Asc>();
			IcB<Asc> equal = new IcB<Asc>();
			xxt<Asc> iterator = values.a();
			try
			{
				while (iterator.MoveNext())
				{
					Asc value = iterator.Current;
					int comparison = value.Pd(pivot, context);
					if (comparison < 0)
					{
						lower.Add(value);
					}
					else if (comparison > 0)
					{
						higher.Add(value);
					}
					else
					{
						equal.Add(value);
					}
				}
			}
			finally
			{
				if (iterator != null)
				{
					((IDisposable)iterator).Dispose();
				}
			}
			int lowerCount = lower.Kw();
			if (n < lowerCount)
			{
				return this.SelectNth(lower, n);
			}
			int equalCount = equal.Kw();
			if (n < lowerCount + equalCount)
			{
				return equal.lZ(0);
			}
			// The rank shifts past the lower and equal parts when searching the higher part.
			return this.SelectNth(higher, n - lowerCount - equalCount);
		}

		private Asc AddZero(Asc value, int dataType)
		{
			// Code 7 picks a decimal zero and any other code a double zero, combined with the
			// value through AsP.k.
			return AsP.k(new Asn(dataType == 7 ? (object)0m : (object)0d), value, context);
		}

		private Asc Median(IcB<Asc> values)
		{
			int count = values.Kw();
			Asc upper = this.SelectNth(values, count / 2);
			if (count % 2 == 1)
			{
				return upper;
			}
			Asc lower = this.SelectNth(values, count / 2 - 1);
			return AsP.j(AsP.k(lower, upper, context), 2L);
		}

		/// <summary>
		/// Applies AddZero to each selected middle value and again to their combination.
		/// </summary>
		public Asc e(IcB<Asc> values, int dataType)
		{
			int count = values.Kw();
			Asc upper = this.SelectNth(values, count / 2);
			upper = AddZero(upper, dataType);
			if (count % 2 == 1)
			{
				return upper;
			}
			Asc lower = this.SelectNth(values, count / 2 - 1);
			lower = AddZero(lower, dataType);
			Asc average = AsP.j(AsP.k(lower, upper, context), 2L);
			return AddZero(average, dataType);
		}

		public sealed class Qz : IComparer<Asc>
		{
			private AQu context;

			public Qz(AQu context)
			{
				this.context = context;
			}

			/// <summary>
			/// Orders values with Pd and the stored context, the same comparison SelectNth uses to
			/// partition.
			/// </summary>
			public int Compare(Asc x, Asc y)
			{
				return x.Pd(y, context);
			}
		}
	}
}
