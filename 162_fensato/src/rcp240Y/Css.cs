/*
 * Decodes a duration value from variable-length bytes and formats it as text. Css.ND runs a
 * VIntReader over the bytes, which reads months, days and nanoseconds in that order as
 * zigzag-encoded variable-length integers. j() then writes one sign and each nonzero unit, from
 * years down to nanoseconds. Csq uses it for type code 0.
 */
using System.Xml.XPath;
using System.Runtime.CompilerServices;
using System.Data.Common;
using EvdeFen.ODBCm;

namespace rcp240Y {
internal sealed class Css
{
	
	private sealed class VIntReader
	{
		
		private readonly byte[] data;
		private int position = 0;

		public VIntReader(byte[] data)
		{
			this.data = data;
		}
		
		public Css Read()
		{
			int months = (int) this.ReadSigned();
			int days = (int) this.ReadSigned();
			long nanoseconds = this.ReadSigned();
			return new Css(months, days, nanoseconds);
		}
		
		private long ReadSigned()
		{
			long result = VIntReader.DecodeZigZag(this.ReadUnsigned());
			return result;
		}
		
		private long ReadUnsigned()
		{
			int first = (sbyte) this.data[this.position++];
			if (first >= 0)
			{
				return (long) first;
			}
			
			// The number of leading one bits in the first byte gives the number of extra bytes.
			// For 0xC5, ~first has 26 leading zeros, and minus 24 gives 2. first & (255 >> 2)
			// keeps 5, and following bytes 01 02 make 0x050102.
			int extraBytes = VIntReader.NumberOfLeadingZeros(~first) - 24;
			long result = (long) (first & 255 >> extraBytes);
			for (int i = 0; i < extraBytes; i++)
			{
				byte value = this.data[this.position++];
				result <<= 8;
				result |= (long) (value & 255);
			}
			
			return result;
		}
		
		private static int NumberOfLeadingZeros(int a)
		{
			int num;
			if (a == 0)
			{
				num = 32;
			}
			else
			{
				num = 1;
				if (a >> 16 == 0)
				{
					num += 16;
					a <<= 16;
				}
				
				if (a >> 24 == 0)
				{
					num += 8;
					a <<= 8;
				}
				
				if (a >> 28 == 0)
				{
					num += 4;
					a <<= 4;
				}
				
				if (a >> 30 == 0)
				{
					num += 2;
					a <<= 2;
				}
				
				num -= (int) ((uint) a >> 31);
			}

			return num;
		}
		
		private static long DecodeZigZag(long a)
		{
			// Zigzag decoding: even inputs map to non-negative values and odd inputs to negative
			// ones, so 4 gives 2 and 3 gives -2.
			return a >> 1 ^ -(a & 1L);
		}
		
	}
	
	private int months;
	private int days;
	private long nanoseconds;

	private Css(int months, int days, long nanoseconds)
	{
		this.months = months;
		this.days = days;
		this.nanoseconds = nanoseconds;
	}
	
	public static Css ND(byte[] data)
	{
		return new Css.VIntReader(data).Read();
	}
	
	public string j()
	{
		CbO cbO = new CbO();
		// A single minus sign goes first when any part is negative; the parts are then written as
		// absolute values.
		if (months < 0 || days < 0 || nanoseconds < 0L)
		{
			cbO.iN('-');
		}
		
		// Example: 14 months plus 90 seconds' worth of nanoseconds gives 1y2mo1m30s; units whose
		// value is zero or below one unit are skipped.
		long value = Css.Append(cbO, (long) ((months < 0) ? (-(long) months) : months), 12L, "y");
		value = Css.Append(cbO, value, 1L, "mo");
		value = Css.Append(cbO, (long) ((days < 0) ? (-(long) days) : days), 1L, "d");
		if (nanoseconds != 0L)
		{
			value = Css.Append(cbO, (nanoseconds < 0L) ? (-nanoseconds) : nanoseconds, Css.NanosPerHour, "h");
			value = Css.Append(cbO, value, Css.NanosPerMinute, "m");
			value = Css.Append(cbO, value, Css.NanosPerSecond, "s");
			value = Css.Append(cbO, value, Css.NanosPerMillisecond, "ms");
			value = Css.Append(cbO, value, Css.NanosPerMicrosecond, "us");
			Css.Append(cbO, value, 1L, "ns");
		}
		
		string result = cbO.ToString();
		return result;
	}
	
	/// <summary>
	/// Writes value / unit with the suffix when value is at least unit and returns the remainder.
	/// Otherwise it writes nothing and returns value unchanged for the next, smaller unit.
	/// </summary>
	private static long Append(CbO builder, long value, long unit, string suffix)
	{
		long result;
		if (value == 0L || value < unit)
		{
			result = value;
		}
		else
		{
			builder.iN((object) (value / unit)).iN(suffix);
			long remainder = value % unit;
			result = remainder;
		}

		return result;
	}
	
	/// <summary>
	/// Each constant is built from the one above it, and C# runs static initializers in textual
	/// order. This order must therefore be kept, or later values would be built from zero.
	/// </summary>
	private static long NanosPerMicrosecond = 1000L;
	private static long NanosPerMillisecond = 1000L * Css.NanosPerMicrosecond;
	private static long NanosPerSecond = 1000L * Css.NanosPerMillisecond;
	private static long NanosPerMinute = 60L * Css.NanosPerSecond;
	private static long NanosPerHour = 60L * Css.NanosPerMinute;

}
}
