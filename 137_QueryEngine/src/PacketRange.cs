/*
 * Inclusive range of packet numbers linked into a PacketRangeSet; GetLength counts both ends, so
 * [5, 7] has length 3 and a range made from one number has length 1.
 */
namespace QueryEngine
{
    sealed class PacketRange
    {
        public long Start = -1L;
        public long End = -1L;
        public PacketRange Previous = null;
        public PacketRange Next = null;

        public PacketRange(long start)
        {
            this.Start = start;
            this.End = start;
        }

        public PacketRange(long start, long end)
        {
            this.Start = start;
            this.End = end;
        }

        public long GetLength()
        {
            return End - Start + 1;
        }
    } 
}
