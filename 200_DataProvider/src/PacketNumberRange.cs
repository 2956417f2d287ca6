/*
 * Inclusive span of packet numbers that also serves as a node of PacketNumberRangeSet's doubly
 * linked list.
 */
namespace DataProvider
{
	internal sealed class PacketNumberRange
	{
		public long Start = -1L;
		public long End = -1L;
		public PacketNumberRange Previous = null;
		public PacketNumberRange Next = null;

		public PacketNumberRange(long u)
		{
			this.Start = u;
			this.End = u;
		}
		public PacketNumberRange(long u, long b)
		{
			this.Start = u;
			this.End = b;
		}
		/// <summary>
		/// Inclusive count: [4,6] gives 3.
		/// </summary>
		public long GetLength()
		{
			return this.End - this.Start + 1L;
		}
	}
}
