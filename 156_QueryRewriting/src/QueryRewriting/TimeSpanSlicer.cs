using System;

namespace QueryRewriting
{
	internal partial class TimeSpanSlicer
		: BindingInfo
	{
		/// <summary>
		/// Rejects any restriction other than TimeSpan, so this slicer only ever holds time-span
		/// mode.
		/// </summary>
		protected override void wy(BindingInfo.Ex restriction)
		{
			if (restriction != BindingInfo.Ex.TimeSpan)
			{
				throw new Exception("Slicing type should be Restriction.TimeSpan.");
			}
		}

		/// <summary>
		/// A node is added to cux when it matches the start time, or to cuy when it matches the end
		/// time. Then every start node is linked to every end node.
		/// </summary>
		internal void AddToSlices(BranchNode node, bool isStart)
		{
			if (isStart && StringUtil.NamesEqual(GetStartTime(), node.Y().vd()))
			{
				cux.Add(node);
			}
			if (!isStart && StringUtil.NamesEqual(GetEndTime(), node.Y().vd()))
			{
				cuy.Add(node);
			}
			using (RowEnumerator<BranchNode> enumerator = cux.c())
			{
				while (enumerator.MoveNext())
				{
					BranchNode current = enumerator.Current;
					using (RowEnumerator<BranchNode> enumerator2 = cuy.c())
					{
						while (enumerator2.MoveNext())
						{
							BranchNode current2 = enumerator2.Current;
							// Each start node points low at itself and each end node points high
							// at itself, so a pair spans start to end.
							current.SetLowChild(current);
							current.SetHighChild(current2);
							current2.SetLowChild(current);
							current2.SetHighChild(current2);
						}
					}
				}
			}
		}

		internal void SetSliceMode(SelectQuery query)
		{
			d = query;
		}

		internal SelectQuery GetSliceMode()
		{
			return d;
		}

		internal bool HasRowSlices()
		{
			// The row and column checks test whether start or end nodes exist, not the DateValue
			// fields returned below.
			return !cux.F();
		}

		internal bool HasColumnSlices()
		{
			return !cuy.F();
		}

		internal DateValue GetRowSlices()
		{
			return i;
		}

		internal DateValue GetColumnSlices()
		{
			return cuz;
		}

		internal void AddFilter(Expression filter)
		{
			U.Add(filter);
		}

		internal bool ContainsFilter(Expression filter)
		{
			return U.Contains(filter);
		}

		public long GetSpanSeconds()
		{
			return e;
		}

		public string GetStartTime()
		{
			return cuw;
		}

		public string GetEndTime()
		{
			return C;
		}

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"<SlicingMode:",
				BindingInfo.Ex.TimeSpan,
				"(",
				e,
				" s, ",
				cuw,
				"/",
				C,
				")>"
			});
		}
	}
}
