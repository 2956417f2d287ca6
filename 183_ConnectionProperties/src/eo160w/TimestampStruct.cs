/*
 * Date and time parts as fields: a signed year, unsigned month through second, and a 32-bit
 * unsigned fraction. GetCTypeSize reads its marshalled size for the timestamp entries.
 */
namespace eo160w
{
	internal struct TimestampStruct
	{
		public short Year;

		public ushort Month;

		public ushort Day;

		public ushort Hour;

		public ushort Minute;

		public ushort Second;

		public uint Fraction;
	}
}
