/*
 * Stores a set of packet numbers as a doubly linked list of disjoint, non-adjacent ranges [Q, x],
 * where F links to the next lower range and K to the next higher one, ends at lowest and highest.
 * R adds one number by extending, merging or creating ranges. x removes a list of ranges and
 * returns the removed bounds. F() reports an empty set.
 */
namespace dds240O {
	internal sealed class dAW {
		private PacketRange lowest = null;
		private PacketRange highest = null;
		public bool F()
		{
			return lowest == null;
		}
		public PacketRange a()
		{
			if (F())
			{
				return null;
			}
			return highest;
		}
		public dRs n()
		{
			dRs ranges = new dRs();
			for (PacketRange range = lowest; range != null; range = range.K)
			{
				ranges.Add(range);
			}
			return ranges;
		}
		/// <summary>
		/// Returns false for a number already present; e.g. [1,3],[6,8] plus 5 gives [1,3],[5,8],
		/// and adding 4 then merges everything into [1,8].
		/// </summary>
		public bool R(long packetNumber)
		{
			if (highest == null)
			{
				highest = new PacketRange(packetNumber);
				lowest = highest;
				return true;
			}
			// The walk starts at the highest range because new numbers usually sit near the top.
			PacketRange range = highest;
			while (range != null)
			{
				if (packetNumber < range.Q - 1L)
				{
					range = range.F;
					continue;
				}
				if (packetNumber == range.Q - 1L)
				{
					range.Q--;
					MergeWithLower(range);
					return true;
				}
				if (packetNumber >= range.Q && packetNumber <= range.x)
				{
					return false;
				}
				if (packetNumber == range.x + 1L)
				{
					range.x++;
					MergeWithHigher(range);
					return true;
				}
				// Here the number lies above range.x + 1 and below the higher range, so it becomes
				// a new single-number range between them.
				PacketRange added = new PacketRange(packetNumber);
				PacketRange higher = range.K;
				added.F = range;
				added.K = higher;
				range.K = added;
				if (higher != null)
				{
					higher.F = added;
				}
				else
				{
					highest = added;
				}
				return true;
			}
			// Falling off the bottom means the number is below every range by at least two.
			PacketRange below = new PacketRange(packetNumber);
			below.K = lowest;
			lowest.F = below;
			lowest = below;
			return true;
		}
		/// <summary>
		/// ranges must be ascending [low, high] pairs, and the result holds the removed bounds as
		/// pairs; e.g. [1,10] minus {4,6} returns {4,6} and leaves [1,3],[7,10].
		/// </summary>
		public dRs x(long[] ranges)
		{
			dRs removed = new dRs();
			PacketRange range = lowest;
			int index = 0;
			while (range != null && index + 1 < ranges.Length)
			{
				long low = ranges[index];
				long high = ranges[index + 1];
				if (low < range.Q)
				{
					if (high < range.Q)
					{
						index += 2;
					}
					else if (high < range.x)
					{
						removed.Add(range.Q);
						removed.Add(high);
						range.Q = high + 1L;
						index += 2;
					}
					else
					{
						// When a pair covers a whole range, index stays put, so the same pair can
						// also consume the following ranges.
						removed.Add(range.Q);
						removed.Add(range.x);
						PacketRange gone = range;
						range = range.K;
						Remove(gone);
					}
				}
				else if (low <= range.x)
				{
					if (high < range.x)
					{
						if (low == range.Q)
						{
							removed.Add(range.Q);
							removed.Add(high);
							range.Q = high + 1L;
							index += 2;
						}
						else
						{
							removed.Add(low);
							removed.Add(high);
							PacketRange lower = new PacketRange(range.Q, low - 1L);
							range.Q = high + 1L;
							InsertBefore(range, lower);
							index += 2;
						}
					}
					else if (low == range.Q)
					{
						removed.Add(range.Q);
						removed.Add(range.x);
						PacketRange gone = range;
						range = range.K;
						Remove(gone);
					}
					else
					{
						removed.Add(low);
						removed.Add(range.x);
						range.x = low - 1L;
						range = range.K;
					}
				}
				else
				{
					range = range.K;
				}
			}
			return removed;
		}
		private void Remove(PacketRange range)
		{
			if ((object)lowest == (object)range)
			{
				lowest = range.K;
			}
			if ((object)highest == (object)range)
			{
				highest = range.F;
			}
			if (range.F != null)
			{
				range.F.K = range.K;
			}
			if (range.K != null)
			{
				range.K.F = range.F;
			}
			range.F = null;
			range.K = null;
		}
		private void InsertBefore(PacketRange range, PacketRange added)
		{
			if ((object)lowest == (object)range)
			{
				lowest = added;
			}
			added.F = range.F;
			added.K = range;
			if (range.F != null)
			{
				range.F.K = added;
			}
			range.F = added;
		}
		private void MergeWithLower(PacketRange range)
		{
			// Adjacent ranges are fused into the lower one, and the range that was grown is
			// unlinked.
			if (range.F != null && range.F.x + 1L == range.Q)
			{
				range.F.x = range.x;
				Remove(range);
			}
		}
		private void MergeWithHigher(PacketRange range)
		{
			if (range.K != null && range.x + 1L == range.K.Q)
			{
				range.K.Q = range.Q;
				Remove(range);
			}
		}
	}
}
