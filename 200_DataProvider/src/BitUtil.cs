/*
 * Provides bit and array helpers: sign, leading-zero counts, zero-filling right shifts, unsigned
 * comparison, array copy and fill with range checks, and substring matching. The sign and
 * leading-zero methods build on the stepwise shift helpers, and the other methods stand alone.
 */
using System;

namespace DataProvider
{
	internal sealed class BitUtil
	{
		internal static int Signum(long value)
		{
			// value >> 63 gives -1 for negatives, and the zero-filling shift of -value gives 1 for
			// positives. So 5 yields 0|1 = 1, -5 yields -1, and 0 yields 0.
			return (int)((value >> 63) | UnsignedShiftRightLong(-value, 63));
		}

		internal static int NumberOfLeadingZeros(int value)
		{
			int result;
			if (value == 0)
			{
				result = 32;
			}
			else
			{
				// Binary search: each test checks whether the upper half of the remaining bits is
				// empty, adds that width and shifts it away. For value 1 the count reaches 31, and
				// the final step subtracts the top bit, which is 0, giving 31.
				int count = 1;
				if (UnsignedShiftRight(value, 16) == 0)
				{
					count += 16;
					value <<= 16;
				}
				if (UnsignedShiftRight(value, 24) == 0)
				{
					count += 8;
					value <<= 8;
				}
				if (UnsignedShiftRight(value, 28) == 0)
				{
					count += 4;
					value <<= 4;
				}
				if (UnsignedShiftRight(value, 30) == 0)
				{
					count += 2;
					value <<= 2;
				}
				count -= UnsignedShiftRight(value, 31);
				result = count;
			}
			return result;
		}

		internal static int NumberOfLeadingZeros(long value)
		{
			int result;
			if (value == 0L)
			{
				result = 64;
			}
			else
			{
				int count = 1;
				// Count in the high word first; if it is empty, add 32 and carry on with the low
				// word.
				int part = (int)((uint)(value >> 32));
				if (part == 0)
				{
					count += 32;
					part = (int)value;
				}
				if (UnsignedShiftRight(part, 16) == 0)
				{
					count += 16;
					part <<= 16;
				}
				if (UnsignedShiftRight(part, 24) == 0)
				{
					count += 8;
					part <<= 8;
				}
				if (UnsignedShiftRight(part, 28) == 0)
				{
					count += 4;
					part <<= 4;
				}
				if (UnsignedShiftRight(part, 30) == 0)
				{
					count += 2;
					part <<= 2;
				}
				count -= UnsignedShiftRight(part, 31);
				result = count;
			}
			return result;
		}

		internal static T[] CopyOf<T>(T[] source, int newLength)
		{
			T[] copy = new T[newLength];
			// A longer newLength leaves the tail at default(T), and a shorter one truncates.
			Array.Copy(source, copy, Math.Min(source.Length, newLength));
			return copy;
		}

		internal static T[] CopyOfRange<T>(T[] source, int from, int to)
		{
			int length = to - from;
			if (length < 0)
			{
				throw new Exception(from + " > " + to);
			}
			else
			{
				T[] copy = new T[length];
				// to may pass the end of source; the extra slots stay at default(T).
				Array.Copy(source, from, copy, 0, Math.Min(source.Length - from, length));
				return copy;
			}
		}

		internal static void FillRange(int[] array, int fromIndex, int toIndex, int value)
		{
			CheckRange(array.Length, fromIndex, toIndex);

			int index;
			for (index = fromIndex; index < toIndex; ++index)
			{
				array[index] = value;
			}
		}

		internal static void Fill(int[] array, int value)
		{
			int index = 0;

			while (index < array.Length)
			{
				array[index] = value;
				++index;
			}
		}

		internal static int UnsignedShiftRight(int value, int bits)
		{
			int step = 0;

			while (step < bits)
			{
				// Shifting one bit at a time and clearing the sign bit each step fills with zeros.
				// A bits value of 32 or more yields 0, and a negative bits value leaves value
				// unchanged.
				value >>= 1;
				value &= int.MaxValue;
				++step;
			}

			return value;
		}

		internal static long UnsignedShiftRightLong(long value, int bits)
		{
			int step = 0;

			while (step < bits)
			{
				value >>= 1;
				value &= long.MaxValue;
				++step;
			}

			return value;
		}

		internal static long UnsignedShiftRightLongAlt(long value, int bits)
		{
			int step = 0;

			while (step < bits)
			{
				value >>= 1;
				value &= long.MaxValue;
				++step;
			}

			return value;
		}

		internal static long MakeLong(long high, long low)
		{
			// high survives intact only when low lies in 0..2^32-1, since a negative low
			// sign-extends across the upper half.
			return (high << 32) | low;
		}

		internal static bool CompareUnsigned(long left, long right)
		{
			// Adding long.MinValue flips the sign bit, which maps unsigned order onto signed
			// order. For left=-1 (all ones) and right=1, left becomes long.MaxValue, so the result
			// is true.
			return ((left + long.MinValue) > (right + long.MinValue));
		}

		private static void CheckRange(int arrayLength, int fromIndex, int toIndex)
		{
			// Checks run in this order, so a reversed range is reported before any bounds error.
			if (fromIndex > toIndex)
			{
				throw new Exception("fromIndex(" + fromIndex + ") > toIndex(" + toIndex + ")");
			}
			else if (fromIndex < 0)
			{
				throw new System.IndexOutOfRangeException(string.Empty + fromIndex);
			}
			else if (toIndex > arrayLength)
			{
				throw new System.IndexOutOfRangeException(string.Empty + toIndex);
			}
		}

		internal static bool RegionMatches(string text, int offset, string other, int otherOffset, int length)
		{
			char[] textChars = text.ToCharArray();
			int textIndex = offset;
			char[] otherChars = other.ToCharArray();
			int otherIndex = otherOffset;

			// The bounds are computed in long so that subtracting length cannot overflow. A zero
			// or negative length with valid offsets matches trivially.
			if (!(otherOffset >= 0 && offset >= 0 && offset <= textChars.Length - (long)length && !(otherOffset > otherChars.Length - (long)length)))
			{
				return false;
			}

			while (length-- > 0)
			{
				if (textChars[textIndex++] != otherChars[otherIndex++])
				{
					return false;
				}
			}

			return true;
		}
	}
}
