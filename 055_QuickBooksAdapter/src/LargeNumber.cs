/*
 * Holds arbitrary-precision integers in sign-magnitude form: a fixed array of MaxWords 32-bit
 * words, least significant first, with Length counting the words in use and a separate sign flag.
 * Every method except the constructor is static, and most write into a caller-supplied LargeNumber
 * rather than allocating one. Add and Subtract dispatch on the two sign flags and hand mixed-sign
 * cases to each other. Divide builds a product out of MultiplyBy, ShiftWordsLeft and Add, and
 * Remainder runs bitwise long division over ShiftLeftOne, GetBit, IsGreater and Subtract. Each
 * size check throws CryptographicException with TooLargeMessage.
 */
using System;
using System.Security.Cryptography;

namespace QuickBooksAdapter
{
	/// <summary>
	/// Add and Subtract treat an IsNegative value of true as the positive sign, which is the flag
	/// the constructor gives the value 1; false marks the negative sign.
	/// </summary>
	internal sealed class LargeNumber
	{
		/// <summary>
		/// Allocates the full MaxWords-word array up front, so later operations can index past
		/// Length without growing it. The starting value is 1 with IsNegative true.
		/// </summary>
		public LargeNumber()
		{
			this.Words = new uint[(int)LargeNumber.MaxWords];
			this.Words[0] = 1U;
			this.Length = 1;
			this.IsNegative = true;
			this.IsFrozen = false;
		}

		/// <summary>
		/// Sets the low wordCount words from a four-byte buffer that is refilled for each word.
		/// Length is set to wordCount as given, so a random top word of zero is not trimmed away.
		/// </summary>
		public static void FillRandom(LargeNumber number, int wordCount)
		{
			bool flag = wordCount >= (int)LargeNumber.MaxWords;
			if (flag)
			{
				throw new CryptographicException(LargeNumber.TooLargeMessage);
			}
			RandomNumberGenerator randomNumberGenerator = RandomSource.W("RNG");
			byte[] array = new byte[4];
			int i = 0;
			while (i < wordCount)
			{
				RandomSource.O(randomNumberGenerator, array);
				number.Words[i] = (uint)SSG.yu(array);
				i++;
			}
			number.Length = wordCount;
			number.IsNegative = true;
			// Clears every word above the new Length, so methods that read Words[Length] or higher
			// see zeros.
			i = number.Length;
			while (i < (int)LargeNumber.MaxWords)
			{
				number.Words[i] = 0U;
				i++;
			}
		}

		public static void FromBytes(byte[] bytes, LargeNumber result)
		{
			LargeNumber.CopyFromBytes(bytes, 0, bytes.Length, result);
		}

		/// <summary>
		/// Reads count bytes as a big-endian magnitude, taking whole four-byte groups from the end
		/// first. For bytes 01 02 03 04 05, word 0 becomes 0x02030405 and the leading 01 becomes
		/// word 1. The sign flag is left as it was.
		/// </summary>
		public static void CopyFromBytes(byte[] bytes, int offset, int count, LargeNumber result)
		{
			bool flag = count >> 2 > (int)LargeNumber.MaxWords;
			if (flag)
			{
				throw new CryptographicException(LargeNumber.TooLargeMessage);
			}
			result.Length = count >> 2;
			int num = count;
			int i;
			for (i = 0; i < result.Length; i++)
			{
				result.Words[i] = ((uint)bytes[offset + num - 4] & 255U) << 24 | ((uint)bytes[offset + num - 3] & 255U) << 16 | ((uint)bytes[offset + num - 2] & 255U) << 8 | ((uint)bytes[offset + num - 1] & 255U);
				num -= 4;
			}
			// The count % 4 leading bytes that are left over form one more, partial top word, with
			// the last of them in the lowest byte.
			flag = num > 0;
			if (flag)
			{
				result.Length++;
				result.Words[result.Length - 1] = 0U;
				for (i = 0; i < num; i++)
				{
					result.Words[result.Length - 1] = (result.Words[result.Length - 1] | ((uint)bytes[offset + num - 1 - i] & 255U) << i * 8);
				}
			}
			// Drops zero top words, for example from leading zero bytes, but keeps at least one
			// word.
			while (result.Words[result.Length - 1] == 0U && result.Length > 1)
			{
				result.Length--;
			}
		}

		/// <summary>
		/// The bit index here is one-based: 1 is the least significant bit and 33 is bit 0 of word
		/// 1. Remainder walks BitLength down to 1 on this numbering.
		/// </summary>
		public static int GetBit(LargeNumber number, int bitIndex)
		{
			return (int)(number.Words[bitIndex - 1 >> 5] >> (bitIndex - 1 & 31) & 1U);
		}

		/// <summary>
		/// The bit index here is zero-based, so bit 70 is bit 6 of word 2. Clearing a bit never
		/// shrinks Length, and setting a bit above the top word raises Length to cover it.
		/// </summary>
		public static void SetBit(LargeNumber number, int bitIndex, bool value)
		{
			bool flag = number.Length > (int)LargeNumber.MaxWords || bitIndex >> 5 >= (int)LargeNumber.MaxWords;
			if (flag)
			{
				throw new CryptographicException(LargeNumber.TooLargeMessage);
			}
			flag = value;
			if (flag)
			{
				number.Words[bitIndex >> 5] |= 1U << (bitIndex & 31);
			}
			else
			{
				number.Words[bitIndex >> 5] &= ~(1U << (bitIndex & 31));
			}
			flag = bitIndex >> 5 >= number.Length;
			if (flag)
			{
				number.Length = (bitIndex >> 5) + 1;
			}
		}

		/// <summary>
		/// Needs Length below MaxWords because the step writes Words[Length].
		/// </summary>
		public static void ShiftLeftOne(LargeNumber number)
		{
			bool flag = number.Length >= (int)LargeNumber.MaxWords;
			if (flag)
			{
				throw new CryptographicException(LargeNumber.TooLargeMessage);
			}
			// Words[Length] is cleared first so that only the carried-out bit can land in it. The
			// loop runs from the top down so each word still reads its lower neighbour's original
			// bit 31. For example, [0x80000000] becomes [0, 1] with Length 2.
			number.Words[number.Length] = 0U;
			for (int i = number.Length; i >= 1; i--)
			{
				number.Words[i] = (number.Words[i] << 1 | number.Words[i - 1] >> 31);
			}
			number.Words[0] = number.Words[0] << 1;
			flag = (number.Words[number.Length] != 0U);
			if (flag)
			{
				number.Length++;
			}
		}

		/// <summary>
		/// Writes number shifted left by shift bits into result, replacing whatever result held,
		/// and leaves number unchanged. It copies bits one at a time from the lowest up.
		/// </summary>
		public static void AddShifted(LargeNumber number, int shift, LargeNumber result)
		{
			uint num = (uint)(shift >> 5);
			int num2 = shift % 32;
			bool flag = (ulong)num + (ulong)((long)number.Length) + 1UL > (ulong)LargeNumber.MaxWords;
			if (flag)
			{
				throw new CryptographicException(LargeNumber.TooLargeMessage);
			}
			// The bits are consumed from this working copy by ShiftRightOne until it reaches zero,
			// so number itself is never shifted.
			LargeNumber largeNumber = new LargeNumber();
			LargeNumber.CopyFrom(ref largeNumber, number);
			uint num3 = 0U;
			while ((ulong)num3 < (ulong)num + (ulong)((long)number.Length) + 1UL)
			{
				result.Words[(int)num3] = 0U;
				num3 += 1U;
			}
			for (num3 = 0U; !LargeNumber.IsZero(largeNumber); num3 += 1U)
			{
				int num4 = (int)largeNumber.Words[0] & 1;
				// word is a one-based word index in result and bit is the bit position inside it,
				// moved into the next word when it reaches 32. Example with 5 and shift 35 (one
				// word plus 3 bits): source bit 0 goes to bit 3 of word 1 and source bit 2 goes to
				// bit 5 of word 1, giving 40 in word 1.
				uint num5 = (uint)((ulong)(num3 >> 5) + (ulong)num + 1UL);
				int num6 = (int)(num3 % 32U) + num2;
				flag = (num6 >= 32);
				if (flag)
				{
					num6 -= 32;
					num5 += 1U;
				}
				uint[] array = result.Words;
				int num7 = (int)(num5 - 1U);
				array[num7] |= (uint)(num4 << num6);
				LargeNumber.ShiftRightOne(largeNumber);
			}
			// Length is first sized for the worst case, the source words plus the word shift plus
			// one spill word, and then Trim cuts it back.
			result.Length = number.Length + (int)num + 1;
			LargeNumber.Trim(result);
		}

		public static void ShiftRightOne(LargeNumber number)
		{
			bool flag = number.Length > (int)LargeNumber.MaxWords;
			if (flag)
			{
				throw new CryptographicException(LargeNumber.TooLargeMessage);
			}
			// Clearing the word above the top gives the top word a zero as its incoming high bit.
			// Only the top word can become zero after a one-bit shift, so Length drops by at most
			// one. For example, [1, 1] becomes [0x80000000] with Length 1.
			number.Words[number.Length] = 0U;
			for (int i = 0; i < number.Length; i++)
			{
				number.Words[i] = (number.Words[i] >> 1 | number.Words[i + 1] << 31);
			}
			flag = (number.Words[number.Length - 1] == 0U && number.Length > 1);
			if (flag)
			{
				number.Length--;
			}
		}

		/// <summary>
		/// Shift 0 leaves the number untouched. Words above the new Length are not cleared.
		/// </summary>
		public static void ShiftRight(LargeNumber number, int shift)
		{
			bool flag = shift == 0;
			if (!flag)
			{
				flag = (number.Length > (int)LargeNumber.MaxWords);
				if (flag)
				{
					throw new CryptographicException(LargeNumber.TooLargeMessage);
				}
				int num = shift >> 5;
				int num2 = shift & 31;
				// A word shift of the length or more leaves zero.
				flag = (num >= number.Length);
				if (flag)
				{
					number.Length = 1;
					number.Words[0] = 0U;
				}
				else
				{
					flag = (num2 == 0);
					if (flag)
					{
						for (int i = 0; i < number.Length - num; i++)
						{
							number.Words[i] = number.Words[i + num];
						}
						number.Length -= num;
					}
					else
					{
						// Each new word joins the high bits of the next word up with the low bits
						// of the current one. For example, [0x10, 0x3] shifted by 4 gives word 0 =
						// 0x30000000 | 0x1 = 0x30000001.
						for (int i = 0; i < number.Length - num - 1; i++)
						{
							number.Words[i] = (number.Words[i + num + 1] << 32 - num2 | number.Words[i + num] >> num2);
						}
						// The top word has no higher neighbour to borrow bits from. Length shrinks
						// by one more word if it becomes zero, unless it is the last word left.
						number.Words[number.Length - num - 1] = number.Words[number.Length - 1] >> num2;
						flag = (number.Words[number.Length - num - 1] == 0U && number.Length - num > 1);
						if (flag)
						{
							number.Length = number.Length - num - 1;
						}
						else
						{
							number.Length -= num;
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds with signs. Mixed signs become a Subtract with one flag flipped for the call, while
		/// same signs add the magnitudes and keep the common sign.
		/// </summary>
		public static void Add(LargeNumber left, LargeNumber right, LargeNumber result)
		{
			bool flag = left.Length > (int)LargeNumber.MaxWords || right.Length > (int)LargeNumber.MaxWords;
			if (flag)
			{
				throw new CryptographicException(LargeNumber.TooLargeMessage);
			}
			flag = (left.IsNegative && !right.IsNegative);
			if (flag)
			{
				// The flipped flag is restored unless that operand is also result, because
				// result's flag now holds the answer's sign and restoring would overwrite it.
				right.IsNegative = true;
				LargeNumber.Subtract(left, right, result);
				flag = (right != result);
				if (flag)
				{
					right.IsNegative = false;
				}
			}
			else
			{
				flag = (!left.IsNegative && right.IsNegative);
				if (flag)
				{
					left.IsNegative = true;
					LargeNumber.Subtract(right, left, result);
					flag = (left != result);
					if (flag)
					{
						left.IsNegative = false;
					}
				}
				else
				{
					LargeNumber largeNumber = result;
					// Recurses with the operands swapped so that left is never shorter than right,
					// which the two loops below rely on.
					flag = (left.Length < right.Length);
					if (flag)
					{
						LargeNumber.Add(right, left, largeNumber);
					}
					else
					{
						int num2 = 0;
						long num = 0L;
						// The sign decision is read before result's flag is written, because
						// result may be one of the operands. Both flags false keeps false;
						// otherwise result gets true.
						bool bothNegative = !left.IsNegative && !right.IsNegative;
						largeNumber.IsNegative = true;
						for (int i = 0; i < right.Length; i++)
						{
							// Each sum is formed in a long so the carry is visible. For example,
							// 0xFFFFFFFF + 1 gives 0x100000000, which stores 0 and carries 1.
							num = ((long)((ulong)left.Words[i]) + (long)((ulong)right.Words[i]) + (long)num2);
							flag = (num > 4294967295L);
							if (flag)
							{
								num -= 4294967296L;
								num2 = 1;
							}
							else
							{
								num2 = 0;
							}
							largeNumber.Words[i] = (uint)num;
						}
						for (int j = right.Length; j < left.Length; j++)
						{
							num = ((long)((ulong)left.Words[j]) + (long)num2);
							flag = (num > 4294967295L);
							if (flag)
							{
								num -= 4294967296L;
								num2 = 1;
							}
							else
							{
								num2 = 0;
							}
							largeNumber.Words[j] = (uint)num;
						}
						// A carry out of the top word becomes a new top word of 1, which needs
						// room for one more word.
						flag = (num2 > 0);
						if (flag)
						{
							flag = (left.Length >= (int)LargeNumber.MaxWords);
							if (flag)
							{
								throw new CryptographicException(LargeNumber.TooLargeMessage);
							}
							largeNumber.Words[left.Length] = 1U;
							largeNumber.Length = left.Length + 1;
						}
						else
						{
							largeNumber.Length = left.Length;
						}
						flag = !bothNegative;
						if (!flag)
						{
							largeNumber.IsNegative = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// Subtracts with signs. False - true becomes an addition of magnitudes with a false
		/// result, true - false is an addition with a true result, and false - false is rewritten
		/// as right - left on flipped flags. Only when both flags are true does it subtract
		/// magnitudes.
		/// </summary>
		public static void Subtract(LargeNumber left, LargeNumber right, LargeNumber result)
		{
			bool flag = left.Length > (int)LargeNumber.MaxWords || right.Length > (int)LargeNumber.MaxWords;
			if (flag)
			{
				throw new CryptographicException(LargeNumber.TooLargeMessage);
			}
			flag = (!left.IsNegative && right.IsNegative);
			if (flag)
			{
				left.IsNegative = true;
				LargeNumber.Add(left, right, result);
				left.IsNegative = false;
				result.IsNegative = false;
			}
			else
			{
				flag = (left.IsNegative && !right.IsNegative);
				if (flag)
				{
					right.IsNegative = true;
					LargeNumber.Add(left, right, result);
					right.IsNegative = false;
					result.IsNegative = true;
				}
				else
				{
					flag = (!left.IsNegative && !right.IsNegative);
					if (flag)
					{
						// Both operands are flipped to true, so the recursive call reaches the
						// magnitude branch. Each flag is restored afterwards unless that operand
						// is the result object.
						left.IsNegative = true;
						right.IsNegative = true;
						LargeNumber.Subtract(right, left, result);
						flag = (right != result);
						if (flag)
						{
							right.IsNegative = false;
						}
						flag = (left != result);
						if (flag)
						{
							left.IsNegative = false;
						}
					}
					else
					{
						LargeNumber largeNumber;
						// When right's magnitude is larger, the operands are swapped and the
						// result's sign is flipped to false.
						flag = (LargeNumber.IsGreater(right, left) && !LargeNumber.IsEqualTo(right, left));
						if (flag)
						{
							largeNumber = result;
							LargeNumber.Subtract(right, left, largeNumber);
							largeNumber.IsNegative = false;
						}
						else
						{
							int num = 0;
							largeNumber = result;
							for (int i = 0; i < left.Length; i++)
							{
								uint num2;
								if (i + 1 > right.Length)
								{
									num2 = 0U;
								}
								else
								{
									num2 = right.Words[i];
								}
								// Subtracts word by word with a borrow. For example, [0, 1] - [1]:
								// word 0 gives 0 - 1, which becomes 0xFFFFFFFF with a borrow, and
								// word 1 gives 1 - 0 - 1 = 0, which is then trimmed, leaving
								// 0xFFFFFFFF.
								long num3 = (long)((ulong)left.Words[i]) - (long)((ulong)num2) - (long)num;
								flag = ((ulong)left.Words[i] >= (ulong)num2 + (ulong)((long)num));
								if (flag)
								{
									largeNumber.Words[i] = (uint)num3;
									num = 0;
								}
								else
								{
									largeNumber.Words[i] = (uint)(num3 + 4294967296L);
									num = 1;
								}
							}
							largeNumber.Length = left.Length;
							while (largeNumber.Words[largeNumber.Length - 1] == 0U && largeNumber.Length > 1)
							{
								largeNumber.Length--;
							}
							largeNumber.IsNegative = true;
						}
						flag = (left.IsNegative || right.IsNegative);
						if (!flag)
						{
							largeNumber.IsNegative = !largeNumber.IsNegative;
						}
					}
				}
			}
		}

		/// <summary>
		/// Computes the product of left and right into result. A zero operand gives zero without
		/// setting the sign.
		/// </summary>
		public static void Divide(LargeNumber left, LargeNumber right, ref LargeNumber result)
		{
			bool flag = left.Length > (int)LargeNumber.MaxWords || right.Length > (int)LargeNumber.MaxWords;
			if (flag)
			{
				throw new CryptographicException(LargeNumber.TooLargeMessage);
			}
			flag = (LargeNumber.IsZero(left) || LargeNumber.IsZero(right));
			if (flag)
			{
				LargeNumber.SetZero(result);
			}
			else
			{
				// One-element arrays act as swappable references, so the running sum and the
				// scratch sum can trade places without copying words.
				LargeNumber[] array = new LargeNumber[]
				{
					result
				};
				// Multiplication commutes, so the call is repeated with the larger magnitude as
				// left.
				flag = (LargeNumber.IsGreater(right, left) && !LargeNumber.IsEqualTo(left, right));
				if (flag)
				{
					LargeNumber.Divide(right, left, ref array[0]);
					result = array[0];
				}
				else
				{
					LargeNumber largeNumber = new LargeNumber();
					LargeNumber[] array2 = new LargeNumber[]
					{
						new LargeNumber()
					};
					array[0] = result;
					LargeNumber largeNumber2 = array2[0];
					LargeNumber.SetZero(array[0]);
					LargeNumber.SetZero(largeNumber);
					LargeNumber.SetZero(array2[0]);
					// For each word of right, the loop multiplies left by that word, shifts the
					// partial product up i words and adds it to the running sum. For example, 5 ×
					// [2, 1] gives [10] and then [0, 5], which sum to [10, 5].
					for (int i = 0; i < right.Length; i++)
					{
						LargeNumber.MultiplyBy(left, right.Words[i], largeNumber);
						LargeNumber.ShiftWordsLeft(largeNumber, i);
						LargeNumber.Add(array[0], largeNumber, array2[0]);
						LargeNumber.Swap(array, array2);
					}
					result = array[0];
					// After an odd number of swaps the sum sits in the fresh scratch object, so it
					// is copied back and swapped so that result ends as the caller's own object.
					flag = (largeNumber2 != array2[0]);
					if (flag)
					{
						LargeNumber.CopyFrom(ref array2[0], array[0]);
						LargeNumber.Swap(array2, array);
						result = array[0];
					}
				}
				// Differing sign flags give false and matching flags give true, following the sign
				// convention Add and Subtract use.
				flag = (left.IsNegative != right.IsNegative);
				if (flag)
				{
					result.IsNegative = false;
				}
				else
				{
					result.IsNegative = true;
				}
				LargeNumber.Trim(result);
			}
		}

		/// <summary>
		/// Lowers Length past zero top words but never below 1, so zero is stored as a single 0
		/// word.
		/// </summary>
		public static void Trim(LargeNumber number)
		{
			bool flag = number.Length > (int)LargeNumber.MaxWords;
			if (flag)
			{
				throw new CryptographicException(LargeNumber.TooLargeMessage);
			}
			int num = number.Length - 1;
			while (num > 0 && number.Words[num] == 0U)
			{
				num--;
			}
			number.Length = num + 1;
		}

		/// <summary>
		/// Exchanges the single elements of two one-element arrays.
		/// </summary>
		public static void Swap(LargeNumber[] first, LargeNumber[] second)
		{
			LargeNumber largeNumber = first[0];
			first[0] = second[0];
			second[0] = largeNumber;
		}

		/// <summary>
		/// Length below 1, or a single zero word, is zero at once. Longer numbers are scanned in
		/// full, so untrimmed zero words still count as zero. The sign is ignored.
		/// </summary>
		public static bool IsZero(LargeNumber number)
		{
			bool flag = number.Length >= 1 && (number.Length != 1 || number.Words[0] != 0U);
			bool result;
			if (flag)
			{
				flag = (number.Length > (int)LargeNumber.MaxWords);
				if (flag)
				{
					throw new CryptographicException(LargeNumber.TooLargeMessage);
				}
				for (int i = 0; i < number.Length; i++)
				{
					flag = (number.Words[i] != 0U);
					if (flag)
					{
						result = false;
						return result;
					}
				}
				result = true;
			}
			else
			{
				result = true;
			}
			return result;
		}

		public static bool TestBit(LargeNumber number, int bitIndex)
		{
			bool result;
			if (bitIndex < 0)
			{
				result = false;
			}
			else
			{
				result = ((number.Words[bitIndex >> 5] & 1UL << (bitIndex & 31)) > 0UL);
			}
			return result;
		}

		/// <summary>
		/// Compares magnitudes strictly and ignores signs. Differing Lengths decide the result
		/// directly, so this relies on trimmed Lengths. Equal Lengths are compared from the top
		/// word down to the first difference.
		/// </summary>
		public static bool IsGreater(LargeNumber left, LargeNumber right)
		{
			bool flag = left.Length > (int)LargeNumber.MaxWords || right.Length > (int)LargeNumber.MaxWords;
			if (flag)
			{
				throw new CryptographicException(LargeNumber.TooLargeMessage);
			}
			int i = left.Length;
			int length = right.Length;
			bool result;
			if (i == length)
			{
				int num = i - 1;
				while (num > 0 && left.Words[num] == right.Words[num])
				{
					num--;
				}
				result = (left.Words[num] > right.Words[num]);
			}
			else
			{
				result = (i > length);
			}
			return result;
		}

		public static bool IsEqualTo(LargeNumber left, LargeNumber right)
		{
			bool flag = left.Length > (int)LargeNumber.MaxWords || right.Length > (int)LargeNumber.MaxWords;
			if (flag)
			{
				throw new CryptographicException(LargeNumber.TooLargeMessage);
			}
			bool result;
			if (left.Length == right.Length)
			{
				// Differing sign flags make the numbers unequal unless both are zero.
				if (left.IsNegative != right.IsNegative && (!LargeNumber.IsZero(left) || !LargeNumber.IsZero(right)))
				{
					result = false;
				}
				else
				{
					for (int i = 0; i < left.Length; i++)
					{
						if (left.Words[i] != right.Words[i])
						{
							result = false;
							return result;
						}
					}
					result = true;
				}
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Clears all MaxWords words, not just the used ones, so later reads above Length see
		/// zeros. The sign flag is left as it was.
		/// </summary>
		public static void SetZero(LargeNumber number)
		{
			number.Words[0] = 0U;
			number.Length = 1;
			for (int i = 1; i < (int)LargeNumber.MaxWords; i++)
			{
				number.Words[i] = 0U;
			}
		}

		/// <summary>
		/// Once the used words are transferred, Length and sign are taken from source and every
		/// word from Length up is cleared, so target keeps no stale high words.
		/// </summary>
		public static void CopyFrom(ref LargeNumber target, LargeNumber source)
		{
			bool flag = source.Length > (int)LargeNumber.MaxWords;
			if (flag)
			{
				throw new CryptographicException(LargeNumber.TooLargeMessage);
			}
			ECw.d(source.Words, 0, target.Words, 0, source.Length);
			target.Length = source.Length;
			target.IsNegative = source.IsNegative;
			for (int i = target.Length; i < (int)LargeNumber.MaxWords; i++)
			{
				target.Words[i] = 0U;
			}
		}

		/// <summary>
		/// Returns 32 times the index of the top word plus the position of its highest set bit. For
		/// example, [x, 5] gives 32 + 3 = 35, and [0x80000000] gives 32.
		/// </summary>
		public static int BitLength(LargeNumber number)
		{
			bool flag = number.Length > (int)LargeNumber.MaxWords;
			if (flag)
			{
				throw new CryptographicException(LargeNumber.TooLargeMessage);
			}
			int num = number.Length - 1;
			while (num > 1 && number.Words[num] == 0U)
			{
				num--;
			}
			uint num2 = number.Words[num];
			num <<= 5;
			while (num2 != 0U)
			{
				num2 >>= 1;
				num++;
			}
			return num;
		}

		public static void ShiftWordsLeft(LargeNumber number, int wordCount)
		{
			bool flag = number.Length + wordCount > (int)LargeNumber.MaxWords;
			if (flag)
			{
				throw new CryptographicException(LargeNumber.TooLargeMessage);
			}
			flag = (wordCount == 0);
			if (!flag)
			{
				// Words are moved from the top down so that each source word is read before
				// anything is written over it.
				int num = number.Length - 1;
				while (num >= 0)
				{
					number.Words[wordCount + num] = number.Words[num];
					num--;
				}
				for (num = 0; num < wordCount; num++)
				{
					number.Words[num] = 0U;
				}
				number.Length += wordCount;
			}
		}

		/// <summary>
		/// Runs binary long division: the remainder is doubled, takes the next dividend bit from
		/// the top, and has the divisor taken off whenever it reaches it. For 13 mod 5 the bits 1,
		/// 1, 0, 1 give remainders 1, 3, 6 - 5 = 1 and then 3.
		/// </summary>
		public static void Remainder(LargeNumber dividend, LargeNumber divisor, ref LargeNumber result)
		{
			bool flag = dividend.Length > (int)LargeNumber.MaxWords || divisor.Length > (int)LargeNumber.MaxWords;
			if (flag)
			{
				throw new CryptographicException(LargeNumber.TooLargeMessage);
			}
			flag = LargeNumber.IsZero(divisor);
			if (flag)
			{
				throw new CryptographicException(LargeNumber.DivideByZeroMessage);
			}
			LargeNumber largeNumber = new LargeNumber();
			LargeNumber.SetZero(result);
			int i = LargeNumber.BitLength(dividend);
			int num = i;
			while (num >= 1)
			{
				LargeNumber.ShiftLeftOne(result);
				result.Words[0] = (result.Words[0] | (uint)((ulong)((long)LargeNumber.GetBit(dividend, num))));
				flag = LargeNumber.IsGreater(result, divisor);
				if (flag)
				{
					LargeNumber.Subtract(result, divisor, largeNumber);
					LargeNumber.CopyFrom(ref result, largeNumber);
				}
				else
				{
					// An exact match leaves zero, the same as subtracting the divisor.
					flag = LargeNumber.IsEqualTo(result, divisor);
					if (flag)
					{
						LargeNumber.SetZero(result);
					}
				}
				num--;
			}
		}

		/// <summary>
		/// Multiplies the magnitude by one 32-bit word, carrying the high half of each 64-bit
		/// product into the next word.
		/// </summary>
		public static void MultiplyBy(LargeNumber number, uint factor, LargeNumber result)
		{
			bool flag = number.Length > (int)LargeNumber.MaxWords;
			if (flag)
			{
				throw new CryptographicException(LargeNumber.TooLargeMessage);
			}
			uint num = 0U;
			int i;
			for (i = 0; i < number.Length; i++)
			{
				long num2 = (long)((ulong)number.Words[i]) * (long)((ulong)factor) + (long)((ulong)num);
				// A product plus carry can exceed long's range and wrap negative. For example,
				// 0xFFFFFFFF × 0xFFFFFFFF = 0xFFFFFFFE00000001. The bit pattern is still right, so
				// the carry is taken as 0xFFFFFFFE and the stored low word as 1.
				flag = (num2 > 4294967295L || num2 < 0L);
				if (flag)
				{
					num = (uint)(num2 >> 32);
					num2 &= 4294967295L;
				}
				else
				{
					num = 0U;
				}
				result.Words[i] = (uint)num2;
			}
			flag = (num != 0U);
			if (flag)
			{
				flag = (number.Length >= (int)LargeNumber.MaxWords);
				if (flag)
				{
					throw new CryptographicException(LargeNumber.TooLargeMessage);
				}
				result.Words[number.Length] = num;
				result.Length = number.Length + 1;
			}
			else
			{
				result.Length = number.Length;
			}
			i = result.Length - 1;
			while (i > 0 && result.Words[i] == 0U)
			{
				i--;
			}
			result.Length = i + 1;
		}

		/// <summary>
		/// This is the per-number capacity in words: 768 × 32 = 24576 bits. Every instance
		/// allocates this many words.
		/// </summary>
		public static short MaxWords = 768;

		public static string TooLargeMessage = "Number too large";

		public static string DivideByZeroMessage = "Division by zero";

		/// <summary>
		/// Built by the constructor, so it holds the value 1 with IsNegative true.
		/// </summary>
		public static LargeNumber One = new LargeNumber();

		/// <summary>
		/// The count of significant words, starting from Words[0]. Most methods keep it at least 1.
		/// </summary>
		public int Length;

		public uint[] Words;

		public bool IsNegative;

		public bool IsFrozen;
	}
}
