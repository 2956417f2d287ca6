using System;
using System.Collections.Generic;
namespace DataProvider
{
	internal class MedianCalculator
	{
		/// <summary>
		/// Orders elements with the element's own comparison under the compilation context.
		/// </summary>
		public sealed class ValueComparer : IComparer<IElement>
		{
			private ICompilationContext context;
			public ValueComparer(ICompilationContext context)
			{
				this.context = context;
			}
			public int Compare(IElement left,
				IElement right)
			{
				int result = left.CompareTo(right,
					context);
				return result;
			}
		}
		/// <summary>
		/// Below this many values a group is sorted directly; above it, values are split into
		/// groups of this size.
		/// </summary>
		private static int groupThreshold = 9;
		private IComparer<IElement> comparer;
		private ICompilationContext context;
		public MedianCalculator(ICompilationContext context)
		{
			comparer = new MedianCalculator.ValueComparer(context);
			this.context = context;
		}
		/// <summary>
		/// For an even count the two middle values are averaged. Example: sorted 2, 4, 6, 8 gives
		/// (4 + 6) / 2 = 5.
		/// </summary>
		private IElement GroupMedian(RecordList2<IElement> values)
		{
			// Select the median or its pair
			int count = values.Length();
			IElement[] sorted = values.ToTypedArray(typeof(IElement));
			Array.Sort(sorted,
				comparer);
			IElement middle = sorted[count / 2];
			IElement lower,
			 result;
			bool even = !(count % 2 == 1);
			if (!even)
			{
				result = middle;
			}
			else
			{
				lower = sorted[count / 2 - 1];
				result = BoundFactory.o(BoundFactory.H(lower,
					middle,
					context),
					2L);
			}
			return result;
		}
		private IElement MedianOfMedians(RecordList2<IElement> values)
		{
			// Select the median of medians
			int count = values.Length();
			RecordList2<RecordList2<IElement>> groups;
			RecordList2<IElement> medians;
			IElement result;
			// Groups of nine, where the last group may be shorter, each give a median; the median
			// of those medians becomes the pivot.
			bool large = count >= groupThreshold;
			if (!large)
			{
				result = GroupMedian(values);
			}
			else
			{
				// Divide the original sequence into groups
				groups = Split(values,
					groupThreshold);
				// Select the median of the group medians
				medians = new RecordList2<IElement>();
				using (ItemEnumerator<RecordList2<IElement>> enumerator = groups.CreateEnumerator())
				{
					while (enumerator.MoveNext())
					{
						medians.Add(GroupMedian(enumerator.Current));
					}
				}
				result = Median(medians);
			}
			return result;
		}
		private RecordList2<RecordList2<IElement>> Split(RecordList2<IElement> values,
			int size)
		{
			RecordList2<RecordList2<IElement>> groups = new RecordList2<RecordList2<IElement>>();
			for (int index,
			 start = 0; start < values.Length(); start += size)
			{
				RecordList2<IElement> group = new RecordList2<IElement>();
				for (int offset = 0; offset < size; offset++)
				{
					index = start + offset;
					if (index < values.Length())
					{
						group.Add(values.GetAt(index));
					}
				}
				groups.Add(group);
			}
			return groups;
		}
		/// <summary>
		/// Returns the element of zero-based rank among values, splitting them around a
		/// median-of-medians pivot. The list must not be empty.
		/// </summary>
		private IElement Select(RecordList2<IElement> values,
			int rank)
		{
			// http: //en.wikipedia.org/wiki/Selection_algorithm#Analysis_of_the_Median_of_Medians_algorithm
			IElement pivot;
			RecordList2<IElement> lower,
			 higher,
			 equal;
			int comparison,
			 lowerCount,
			 equalCount;
			IElement result;
			bool multiple = !(values.Length() == 1);
			if (!multiple)
			{
				result = values.GetAt(0);
			}
			else
			{
				pivot = MedianOfMedians(values);
				lower = new RecordList2<IElement>();
				higher = new RecordList2<IElement>();
				equal = new RecordList2<IElement>();
				using (ItemEnumerator<IElement> enumerator = values.CreateEnumerator())
				{
					while (enumerator.MoveNext())
					{
						IElement item = enumerator.Current;
						comparison = item.CompareTo(pivot,
							context);
						// Negative comparison goes below the pivot, positive above, zero with the
						// equal ones.
						bool test = comparison >= 0;
						if (!test)
						{
							lower.Add(item);
						}
						else
						{
							test = comparison <= 0;
							if (!test)
							{
								higher.Add(item);
							}
							else
							{
								equal.Add(item);
							}
						}
					}
				}
				lowerCount = lower.Length();
				multiple = rank >= lowerCount;
				if (!multiple)
				{
					result = Select(lower,
						rank);
				}
				else
				{
					equalCount = equal.Length();
					multiple = rank >= lowerCount + equalCount;
					if (!multiple)
					{
						// Any element equal to the pivot fits every rank inside the equal band, so
						// the first one is enough.
						result = equal.GetAt(0);
					}
					else
					{
						// The rank is shifted past the lower and equal elements. Example: rank 7
						// with 3 lower and 2 equal looks for rank 2 among the higher values.
						result = Select(higher,
							rank - lowerCount - equalCount);
					}
				}
			}
			return result;
		}
		private IElement ApplyScale(IElement value,
			int type)
		{
			// Combining with a zero decimal for type 7, or a zero double otherwise, turns the
			// value into that numeric kind.
			IElement result = BoundFactory.H(new ValueHolder2(type == 7 ? (object)0m : 0d),
				value,
				context);
			return result;
		}
		private IElement Median(RecordList2<IElement> values)
		{
			// Evaluate the median using the selection algorithm
			int count = values.Length();
			IElement middle = Select(values,
				count / 2);
			IElement lower,
			 average,
			 result;
			bool even = !(count % 2 == 1);
			if (!even)
			{
				result = middle;
			}
			else
			{
				lower = Select(values,
					count / 2 - 1);
				average = BoundFactory.o(BoundFactory.H(lower,
					middle,
					context),
					2L);
				result = average;
			}
			return result;
		}
		/// <summary>
		/// Like Median, but each middle value and the average are converted first, so the result
		/// has the numeric kind chosen by type.
		/// </summary>
		public IElement ComputeScaled(RecordList2<IElement> values,
			int type)
		{
			// Evaluate the median using the selection algorithm
			int count = values.Length();
			IElement middle = Select(values,
				count / 2);
			middle = ApplyScale(middle,
				type);
			IElement lower,
			 average,
			 result;
			bool even = !(count % 2 == 1);
			if (!even)
			{
				result = middle;
			}
			else
			{
				lower = Select(values,
					count / 2 - 1);
				lower = ApplyScale(lower,
					type);
				average = BoundFactory.o(BoundFactory.H(lower,
					middle,
					context),
					2L);
				average = ApplyScale(average,
					type);
				result = average;
			}
			return result;
		}
	}
}
