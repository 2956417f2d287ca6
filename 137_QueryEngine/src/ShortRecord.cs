/*
 * One signed and two unsigned 16-bit fields, six bytes of data.
 */
namespace QueryEngine {
	internal struct ShortRecord {
		public short Part1;
        public ushort Part2;
        public ushort Part3;
	}
}
