/*
 * Groups ten public 64-bit counters in one mutable object; nothing here reads them.
 */
namespace ue200O
{
	internal sealed class CounterSet
	{
		public long Value1;

		public long Value2;

		public long Value3;

		public long Value4;

		public long Value5;

		public long Value6;

		public long Value7;

		public long Value8;

		public long Value9;

		public long Value10;
	}
}
