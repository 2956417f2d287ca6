/*
 * Date and time fields: a signed 16-bit year, unsigned 16-bit month through second, and a 32-bit
 * fraction, 16 bytes in all.
 */
namespace QueryEngine {
    using System.Runtime.CompilerServices;


	internal struct TimestampRecord {
		public short Year;
        public ushort Month;
        public ushort Day;
        public ushort Hour;
        public ushort Minute;
        public ushort Second;
        public uint Fraction;
	}

}
