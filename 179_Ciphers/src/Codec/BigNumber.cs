/*
 * Implements fixed-capacity big integers for cryptographic arithmetic. Each value stores 32-bit
 * words least significant first in an array of MaxLength words, with Length counting the words in
 * use, and static methods write into a result object the caller supplies. Add and Subtract read
 * the sign flag to reduce every case to magnitude addition or subtraction, flipping operand flags
 * for the call and restoring them afterwards. Remainder does bitwise long division from shifts,
 * comparisons and Subtract, and ExtendedEuclid runs a binary extended GCD on the same helpers.
 * Size checks throw CryptographicException with a message set in the static constructor, which
 * also sets MaxLength before the first instance sizes its array.
 */
using System.Security.Cryptography;

namespace Codec
{
	internal sealed class BigNumber
	{
		/// <summary>
		/// Capacity in 32-bit words of every Words array: 768 words (24,576 bits), set in the
		/// static constructor.
		/// </summary>
		public static short MaxLength;

		public static string ErrorMessage;
		public static string InvalidOperationMessage;

		public static BigNumber Zero;

		/// <summary>
		/// Number of low words of Words that hold the value. Most operations trim it so the top
		/// counted word is nonzero unless the value is a single zero word, and IsGreater relies on
		/// that when it compares by length first.
		/// </summary>
		public int Length;

		/// <summary>
		/// Magnitude words, least significant first: value = Words[0] + Words[1]·2^32 + …. Assign,
		/// Reset and FillRandom clear the words at or above Length.
		/// </summary>
		public uint[] Words;

		/// <summary>
		/// True marks a non-negative value and false a negative one. Subtract sets it false when
		/// the right magnitude exceeds the left, and Divide sets it true when both operand flags
		/// agree.
		/// </summary>
		public bool IsNegative;

		public bool IsFrozen;

		/// <summary>
		/// Allocates the full MaxLength-word array and starts the value at 1 with the flag true, so
		/// callers that need zero call Reset.
		/// </summary>
		public BigNumber()
		{
			Words = new uint[MaxLength];
			Words[0] = 1;
			Length = 1;
			IsNegative = true;
			IsFrozen = false;
		}

		/// <summary>
		/// Fills the low wordCount words with random 32-bit values, each taken from four bytes of a
		/// generator created on each call, then zeroes the rest. Length is set to wordCount without
		/// trimming, so a zero top word still counts. wordCount must be below MaxLength.
		/// </summary>
		public static void FillRandom(BigNumber number, int wordCount)
		{
			if (wordCount >= MaxLength) throw new CryptographicException(ErrorMessage);
			RandomNumberGenerator randomNumberGenerator = (RandomNumberGenerator)CryptoSetup.CreateRandomGenerator(ConstantLookup.GetString(0, 824807514, 17));
			byte[] buffer = new byte[4];

			for (int i = 0; i < wordCount; i++)
			{
				CryptoSetup.GetRandomBytes(randomNumberGenerator, buffer);
				number.Words[i] = (uint)DataConverter.ReadInt32Header(buffer);
			}

			number.Length = wordCount;
			number.IsNegative = true;
			for (int i = number.Length; i < MaxLength; i++) number.Words[i] = 0;
		}

		public static void FromBytes(byte[] data, BigNumber result)
		{
			LoadBytes(data, 0, data.Length, result);
		}

		/// <summary>
		/// Reads count bytes as a big-endian unsigned number: the last four bytes become Words[0],
		/// the four before them Words[1], and so on. Example: bytes 01 02 03 04 05 give
		/// Words[0]=0x02030405 and, from the one leftover byte, Words[1]=0x01, Length 2. The flag
		/// is not changed.
		/// </summary>
		public static void LoadBytes(byte[] data, int offset, int count, BigNumber result)
		{
			int index;
			int position;

			if ((count >> 2) > MaxLength) throw new CryptographicException(ErrorMessage);

			result.Length = count >> 2;
			index = count;
			for (position = 0; position < result.Length; position++)
			{
				result.Words[position] = ((uint)(data[offset + index - 4] & 0x000000FF) << 24) | ((uint)(data[offset + index - 3] & 0x000000FF) << 16) | ((uint)(data[offset + index - 2] & 0x000000FF) << 8) | ((uint)(data[offset + index - 1] & 0x000000FF));
				index -= 4;
			}

			// Leading bytes left over when count is not a multiple of four are packed into one
			// extra top word, with the frontmost byte highest.
			if (index > 0)
			{
				result.Length++;
				result.Words[result.Length - 1] = 0;
				for (position = 0; index > 0; index--)
				{
					result.Words[result.Length - 1] |= (uint)((data[offset + index - 1] & 0x000000FF) << position);
					position += 8;
				}
			}

			// Drops zero top words so that leading zero bytes do not inflate Length, keeping at
			// least one word.
			while (result.Words[result.Length - 1] == 0 && result.Length > 1)
				result.Length--;
		}

		/// <summary>
		/// Bit indexes here start at one: bit 1 is the lowest bit of Words[0] and bit 33 the lowest
		/// of Words[1]. Remainder depends on this when it counts down from GetBitLength to 1.
		/// </summary>
		public static int GetBit(BigNumber number, int bit)
		{
			int result;

			result = (int)((number.Words[(bit - 1) >> 5] >> ((bit - 1) & 31)) & 1);
			return result;
		}

		/// <summary>
		/// Bit indexes here start at zero, unlike GetBit. Setting or clearing a bit at or above
		/// Length extends Length to cover its word, even when the bit is cleared.
		/// </summary>
		public static void SetBit(BigNumber number, int bit, bool value)
		{
			if (number.Length > MaxLength) throw new CryptographicException(ErrorMessage);
			if ((bit >> 5) >= MaxLength) throw new CryptographicException(ErrorMessage);
			if (value)
				number.Words[bit >> 5] = number.Words[bit >> 5] | (1u << (bit & 31));
			else
				number.Words[bit >> 5] = number.Words[bit >> 5] & ~(1u << (bit & 31));
			if ((bit >> 5) >= number.Length)
				number.Length = (bit >> 5) + 1;
		}

		/// <summary>
		/// Doubles the magnitude in place. Words[Length] is zeroed first so the bit carried out of
		/// the old top word lands in a clean word, and Length grows only if that carry is nonzero.
		/// </summary>
		public static void ShiftLeftOne(BigNumber number)
		{
			int index;
			if (number.Length >= MaxLength) throw new CryptographicException(ErrorMessage);
			number.Words[number.Length] = 0;
			for (index = number.Length; index >= 1; index--)
				number.Words[index] = ((number.Words[index] << 1) | (number.Words[index - 1] >> 31));
			number.Words[0] = number.Words[0] << 1;
			if (number.Words[number.Length] != 0)
				number.Length++;
		}

		/// <summary>
		/// Writes number shifted left by bits into result, one bit at a time. A copy named
		/// remaining is shifted right once per step, and its low bit lands at the step index plus
		/// bits. Example with bits=40: source bit 30 goes to position 30+8=38, which wraps to bit 6
		/// of word 2, i.e. bit 70.
		/// </summary>
		public static void ShiftLeft(BigNumber number, int bits, BigNumber result)
		{
			uint index;
			uint target;
			int wordShift;
			int bitShift;
			int bit;
			int position;
			BigNumber remaining;

			wordShift = bits >> 5;
			bitShift = bits % 32;
			if ((wordShift + number.Length + 1) > MaxLength) throw new CryptographicException(ErrorMessage);
			remaining = new BigNumber();
			Assign(ref remaining, number);
			// Clears every word the shifted value can reach (wordShift + Length + 1 words) so
			// stale bits are not ORed into the result.
			for (index = 0; index < wordShift + number.Length + 1; index++)
				result.Words[index] = 0;
			for (index = 0; !IsZero(remaining); index++)
			{
				bit = (int)(remaining.Words[0] & 1);
				target = (index >> 5) + (uint)wordShift + 1;
				position = (int)(index % 32) + bitShift;
				if (position >= 32)
				{
					position -= 32;
					target++;
				}
				result.Words[target - 1] = result.Words[target - 1] | (uint)(bit << position);
				ShiftRightOne(remaining);
			}
			result.Length = number.Length + wordShift + 1;
			TrimLength(result);
		}

		/// <summary>
		/// Halves the magnitude in place: each word takes the low bit of the word above as its new
		/// top bit. Words[Length] is zeroed so the top word receives a zero, and Length then drops
		/// while the top word is zero, keeping at least one word.
		/// </summary>
		public static void ShiftRightOne(BigNumber number)
		{
			int index;
			if (number.Length > MaxLength) throw new CryptographicException(ErrorMessage);
			number.Words[number.Length] = 0;
			for (index = 0; index < number.Length; index++)
				number.Words[index] = ((number.Words[index] >> 1) | (number.Words[index + 1] << 31));
			while (number.Words[number.Length - 1] == 0 && number.Length > 1)
				number.Length--;
		}

		/// <summary>
		/// Shifts right in place: whole words move down by bits/32, then the remaining bits are
		/// joined from pairs of adjacent words. A word shift at or past Length leaves the single
		/// word 0. Example: Length 3 and bits 40 give wordShift 1 and bitShift 8, and Length
		/// becomes 2, or 1 if Words[2]&gt;&gt;8 is zero.
		/// </summary>
		public static void ShiftRight(BigNumber number, int bits)
		{
			int wordShift;
			int bitShift;
			int index;
			if (bits == 0) return;
			if (number.Length > MaxLength)
				throw new CryptographicException(ErrorMessage);
			wordShift = (bits >> 5);
			bitShift = (bits & 31);
			if (wordShift >= number.Length)
			{
				number.Length = 1;
				number.Words[0] = 0;
				return;
			}
			if (bitShift != 0)
			{
				for (index = 0; index < number.Length - wordShift - 1; index++)
					number.Words[index] = ((number.Words[index + wordShift + 1] << (32 - bitShift)) | (number.Words[index + wordShift] >> bitShift));
				number.Words[number.Length - wordShift - 1] = number.Words[number.Length - 1] >> bitShift;
				// The top word after shifting decides the length: it stays counted if it is
				// nonzero or the only word, and is dropped otherwise.
				if (number.Words[number.Length - wordShift - 1] != 0 || number.Length - wordShift == 1)
					number.Length -= wordShift;
				else
					number.Length = number.Length - wordShift - 1;
			}
			else
			{
				for (index = 0; index < number.Length - wordShift; index++)
					number.Words[index] = number.Words[index + wordShift];
				number.Length = number.Length - wordShift;
			}
		}

		/// <summary>
		/// Adds one word to the magnitude, ignoring the sign and leaving result's flag untouched.
		/// If Words[0] does not overflow, the other words are copied; otherwise the carry runs
		/// through all-ones words, turning them to zero. Example: {0xFFFFFFFF, 0xFFFFFFFF} plus 1
		/// gives {0, 0, 1} with Length 3.
		/// </summary>
		public static void AddWord(BigNumber number, uint value, BigNumber result)
		{
			int index;

			if (number.Length > MaxLength)
				throw new CryptographicException(ErrorMessage);
			result.Length = number.Length;
			if (number.Length == 0)
				return;
			if (number.Words[0] <= (0xffffffff - value))
			{
				result.Words[0] = number.Words[0] + value;
				for (index = 1; index < number.Length; index++)
					result.Words[index] = number.Words[index];
				return;
			}
			// Words[0] wraps modulo 2^32 here, which leaves the low word of the carried sum.
			result.Words[0] = number.Words[0] + value;
			for (index = 1; index < number.Length && number.Words[index] == 0xffffffff; index++)
				result.Words[index] = 0;
			if (index < number.Length)
			{
				result.Words[index] = number.Words[index] + 1;
				for (index++; index < number.Length; index++)
					result.Words[index] = number.Words[index];
				return;
			}
			if (result.Length >= MaxLength)
				throw new CryptographicException(ErrorMessage);
			result.Words[index] = 1;
			result.Length++;
		}

		/// <summary>
		/// Signed addition. Mixed flags become a subtraction: the false operand's flag is set true
		/// for the call and restored afterwards, unless that operand is also the result, whose new
		/// flag must survive. With equal flags the magnitudes are added, and the result flag is
		/// false only when both input flags were false.
		/// </summary>
		public static void Add(BigNumber left, BigNumber right, BigNumber result)
		{
			BigNumber target;
			int carry;
			long sum;
			int index;

			if (left.Length > MaxLength || right.Length > MaxLength)
				throw new CryptographicException(ErrorMessage);
			if (left.IsNegative && !right.IsNegative)
			{
				right.IsNegative = true;
				Subtract(left, right, result);
				if (right != result)
					right.IsNegative = false;
				return;
			}
			if (!left.IsNegative && right.IsNegative)
			{
				left.IsNegative = true;
				Subtract(right, left, result);
				if (left != result)
					left.IsNegative = false;
				return;
			}
			target = result;
			// Swaps the operands so left is the longer one, since the loops below assume
			// right.Length <= left.Length.
			if (left.Length < right.Length)
			{
				Add(right, left, target);
				return;
			}
			carry = 0;
			bool bothNegative = !left.IsNegative && !right.IsNegative;
			target.IsNegative = true;
			for (index = 0; index < right.Length; index++)
			{
				// Adds two words and the carry in 64-bit arithmetic; a sum above 0xFFFFFFFF keeps
				// its low 32 bits and carries 1 into the next word.
				sum = (left.Words[index] & 0xffffffffL) + (right.Words[index] & 0xffffffffL) + (carry & 0xffffffffL);
				if (sum > 0xffffffffL)
				{
					sum -= 0x100000000L;
					carry = 1;
				}
				else
				{
					carry = 0;
				}
				target.Words[index] = (uint)sum;
			}
			for (index = right.Length; index < left.Length; index++)
			{
				sum = (left.Words[index] & 0xffffffffL) + (carry & 0xffffffffL);
				if (sum > 0xffffffffL)
				{
					sum -= 0x100000000L;
					carry = 1;
				}
				else
				{
					carry = 0;
				}
				target.Words[index] = (uint)sum;
			}
			// A final carry adds a top word of 1, which needs room below MaxLength.
			if (carry <= 0)
			{
				target.Length = left.Length;
			}
			else
			{
				if (left.Length >= MaxLength)
					throw new CryptographicException(ErrorMessage);
				target.Words[left.Length] = 1;
				target.Length = left.Length + 1;
			}
			if (bothNegative)
				target.IsNegative = false;
		}

		/// <summary>
		/// Signed subtraction reduced to magnitude work. Mixed flags turn into Add with one flag
		/// flipped for the call. Two false flags swap the operands after marking both true, since
		/// −a − (−b) = b − a. With both flags true, a larger right gives right − left with the flag
		/// false; otherwise the words are subtracted with borrow.
		/// </summary>
		public static void Subtract(BigNumber left, BigNumber right, BigNumber result)
		{
			BigNumber target;
			int borrow;
			uint word;
			long difference;
			int index;

			if (left.Length > MaxLength || right.Length > MaxLength)
				throw new CryptographicException(ErrorMessage);

			if (!left.IsNegative && right.IsNegative)
			{
				left.IsNegative = true;
				Add(left, right, result);
				left.IsNegative = false;
				result.IsNegative = false;
				return;
			}
			if (left.IsNegative && !right.IsNegative)
			{
				right.IsNegative = true;
				Add(left, right, result);
				right.IsNegative = false;
				result.IsNegative = true;
				return;
			}
			if (!left.IsNegative && !right.IsNegative)
			{
				left.IsNegative = true;
				right.IsNegative = true;
				Subtract(right, left, result);
				if (right != result)
					right.IsNegative = false;
				if (left != result)
					left.IsNegative = false;
				return;
			}

			// IsGreater compares magnitudes only, so this branch handles |right| > |left| and
			// gives a negative result.
			if (IsGreater(right, left) && !IsEqual(right, left))
			{
				target = result;
				Subtract(right, left, target);
				target.IsNegative = false;
			}
			else
			{
				borrow = 0;
				target = result;
				index = 0;
				do
				{
					// Words of right beyond its Length count as zero, so the loop can run over all
					// of left's words.
					if (index + 1 <= right.Length)
						word = right.Words[index];
					else
						word = 0;
					difference = (left.Words[index] & 0xffffffffL) - (word & 0xffffffffL) - (borrow & 0xffffffffL);
					// Example: 0x1_00000000 − 1. Word 0 gives 0 − 1, stored as 0xFFFFFFFF with
					// borrow 1; word 1 gives 1 − 0 − 1 = 0, and trimming leaves Length 1.
					if ((left.Words[index] & 0xffffffffL) >= (word & 0xffffffffL) + (borrow & 0xffffffffL))
					{
						target.Words[index] = (uint)difference;
						borrow = 0;
					}
					else
					{
						target.Words[index] = (uint)(difference + 0x100000000L);
						borrow = 1;
					}
					index++;
				}
				while (index < left.Length);

				target.Length = left.Length;
				while (target.Words[target.Length - 1] == 0 && target.Length > 1)
					target.Length--;
				target.IsNegative = true;
			}

			if (!left.IsNegative && !right.IsNegative)
				target.IsNegative = !target.IsNegative;
		}

		/// <summary>
		/// Forms the product of left and right schoolbook style: for each word of right, left times
		/// that word is shifted up by the word's index and added to a running total. Either operand
		/// being zero gives zero. When right is larger the operands are swapped, so the loop runs
		/// over the shorter one. The result flag is true when both input flags agree.
		/// </summary>
		public static void Divide(BigNumber left, BigNumber right, ref BigNumber result)
		{
			BigNumber[] product;
			BigNumber partial;
			BigNumber[] sum;
			BigNumber original;
			int index;

			if (left.Length > MaxLength) throw new CryptographicException(ErrorMessage);
			if (right.Length > MaxLength) throw new CryptographicException(ErrorMessage);

			if (IsZero(left) || IsZero(right))
			{
				Reset(result);
				return;
			}
			// One-element arrays let Swap exchange which object holds the running total and which
			// receives the next sum, without copying words.
			product = new BigNumber[] { result };
			if (IsGreater(right, left) && !IsEqual(left, right))
			{
				Divide(right, left, ref product[0]);
				result = product[0];
				return;
			}
			partial = new BigNumber();
			sum = new BigNumber[] { new BigNumber() };
			original = sum[0];
			Reset(product[0]);
			Reset(partial);
			Reset(sum[0]);
			for (index = 0; index < right.Length; index++)
			{
				MultiplyWord(left, right.Words[index], partial);
				ShiftWordsLeft(partial, index);
				Add(product[0], partial, sum[0]);
				Swap(product, sum);
			}
			result = product[0];
			// After an odd number of swaps the total sits in the scratch object; copying it back
			// and swapping again leaves the value in the object the caller passed in.
			if (original != sum[0])
			{
				Assign(ref sum[0], product[0]);
				Swap(sum, product);
				result = product[0];
			}
			result.IsNegative = !(left.IsNegative ^ right.IsNegative);
			TrimLength(result);
		}

		/// <summary>
		/// Lowers Length past zero top words, keeping at least one word.
		/// </summary>
		public static void TrimLength(BigNumber number)
		{
			int index;
			if (number.Length > MaxLength) throw new CryptographicException(ErrorMessage);
			for (index = number.Length - 1; index > 0 && number.Words[index] == 0; index--) { }
			number.Length = index + 1;
		}

		/// <summary>
		/// Exchanges the objects held in slot 0 of two one-element arrays, rotating scratch values
		/// in Divide and ExtendedEuclid.
		/// </summary>
		public static void Swap(BigNumber[] first, BigNumber[] second)
		{
			BigNumber held;
			held = first[0];
			first[0] = second[0];
			second[0] = held;
		}

		/// <summary>
		/// A Length of 0 or a single zero word counts as zero; otherwise every counted word is
		/// checked, so an untrimmed zero also reads as zero.
		/// </summary>
		public static bool IsZero(BigNumber number)
		{
			int index;
			if (number.Length < 1)
				return true;
			if (number.Length == 1 && number.Words[0] == 0)
				return true;
			if (number.Length > MaxLength) throw new CryptographicException(ErrorMessage);
			for (index = 0; index < number.Length; index++)
				if (number.Words[index] != 0)
					return false;
			return true;
		}

		/// <summary>
		/// Tests a bit by zero-based index; negative indexes return false.
		/// </summary>
		public static bool TestBit(BigNumber number, int bit)
		{
			bool result;
			if (bit < 0)
				return false;
			result = ((number.Words[bit >> 5] & (1 << (bit & 31))) != 0);
			return result;
		}

		/// <summary>
		/// Compares magnitudes and ignores the flag: the longer Length wins, otherwise words are
		/// compared from the top down to the first difference. Equal values return false.
		/// </summary>
		public static bool IsGreater(BigNumber left, BigNumber right)
		{
			int leftLength;
			int rightLength;
			int index;
			if (left.Length > MaxLength) throw new CryptographicException(ErrorMessage);
			if (right.Length > MaxLength) throw new CryptographicException(ErrorMessage);
			leftLength = left.Length;
			rightLength = right.Length;
			if (leftLength != rightLength)
				return leftLength > rightLength;
			for (index = leftLength - 1; index > 0 && left.Words[index] == right.Words[index]; index--) { }
			return left.Words[index] > right.Words[index];
		}

		/// <summary>
		/// Returns true only when Length, the flag and every counted word all match.
		/// </summary>
		public static bool IsEqual(BigNumber left, BigNumber right)
		{
			int index;
			if (left.Length > MaxLength) throw new CryptographicException(ErrorMessage);
			if (right.Length > MaxLength) throw new CryptographicException(ErrorMessage);
			if (left.Length != right.Length)
				return false;
			if (left.IsNegative ^ right.IsNegative)
				return false;
			for (index = 0; index < left.Length; index++)
			{
				if (left.Words[index] != right.Words[index])
					return false;
			}
			return true;
		}

		/// <summary>
		/// Returns true when the lowest bit is clear, that is, for an even value; ExtendedEuclid
		/// uses it as its halving test.
		/// </summary>
		public static bool IsOdd(BigNumber number)
		{
			bool result;
			if ((number.Words[0] & 1) == 0)
				result = true;
			else
				result = false;
			return result;
		}

		/// <summary>
		/// Sets the value to zero across the whole array; the flag keeps its old value.
		/// </summary>
		public static void Reset(BigNumber number)
		{
			int index;
			number.Words[0] = 0;
			number.Length = 1;
			for (index = 1; index < MaxLength; index++)
			{
				number.Words[index] = 0;
			}
		}

		/// <summary>
		/// Copies source's counted words, Length and flag into target, then zeroes target's words
		/// above Length.
		/// </summary>
		public static void Assign(ref BigNumber target, BigNumber source)
		{
			int index;
			if (source.Length > MaxLength) throw new CryptographicException(ErrorMessage);
			SystemUtils.CopyArray(source.Words, 0, target.Words, 0, source.Length);
			target.Length = source.Length;
			target.IsNegative = source.IsNegative;
			for (index = target.Length; index < MaxLength; index++)
				target.Words[index] = 0;
		}

		/// <summary>
		/// Returns the position of the highest set bit, counting from 1. Example: Length 2 with
		/// Words[1]=5 gives 32 + 3 = 35; zero gives 0.
		/// </summary>
		public static int GetBitLength(BigNumber number)
		{
			int bits;
			uint word;
			if (number.Length > MaxLength) throw new CryptographicException(ErrorMessage);
			for (bits = number.Length - 1; bits > 1 && number.Words[bits] == 0; bits--) { }
			word = number.Words[bits];
			bits <<= 5;
			while (word != 0)
			{
				word >>= 1;
				bits++;
			}
			return bits;
		}

		/// <summary>
		/// Multiplies by 2^(32·count). Words are copied from the top down so the overlapping move
		/// does not overwrite words not yet copied, then the vacated low words are zeroed.
		/// </summary>
		public static void ShiftWordsLeft(BigNumber number, int count)
		{
			int index;
			if (number.Length + count > MaxLength) throw new CryptographicException(ErrorMessage);
			if (count == 0) return;
			for (index = number.Length - 1; index >= 0; index--)
				number.Words[count + index] = number.Words[index];
			for (index = 0; index < count; index++) number.Words[index] = 0;
			number.Length += count;
		}

		/// <summary>
		/// Computes dividend mod divisor by restoring long division: bits of dividend enter
		/// remainder from the top, and remainder is reduced whenever it reaches divisor. Example:
		/// 13 mod 5 reads bits 1,1,0,1, and remainder runs 1, 3, 6→1, 3. A zero divisor throws.
		/// </summary>
		public static void Remainder(BigNumber dividend, BigNumber divisor, ref BigNumber remainder)
		{
			BigNumber difference;
			int bitLength;
			int bit;
			if (dividend.Length > MaxLength) throw new CryptographicException(ErrorMessage);
			if (divisor.Length > MaxLength) throw new CryptographicException(ErrorMessage);
			if (IsZero(divisor)) throw new CryptographicException(InvalidOperationMessage);
			difference = new BigNumber();
			Reset(remainder);
			bitLength = GetBitLength(dividend);
			for (bit = bitLength; bit >= 1; bit--)
			{
				ShiftLeftOne(remainder);
				remainder.Words[0] = remainder.Words[0] | (uint)GetBit(dividend, bit);
				// Remainder is below divisor before each step, so doubling it and adding one bit
				// keeps it below twice the divisor, and one subtraction is enough.
				if (IsGreater(remainder, divisor))
				{
					Subtract(remainder, divisor, difference);
					Assign(ref remainder, difference);
				}
				else if (IsEqual(remainder, divisor))
				{
					Reset(remainder);
				}
			}
		}

		/// <summary>
		/// Multiplies the magnitude by one word with carry, then trims. The product of two full
		/// words plus a carry can exceed long.MaxValue and wrap negative, which the &gt;= 0 test
		/// catches; the ulong cast then reads the bits as unsigned to get the high-word carry.
		/// </summary>
		public static void MultiplyWord(BigNumber number, uint multiplier, BigNumber result)
		{
			long product;
			uint carry;
			int index;

			if (number.Length > MaxLength) throw new CryptographicException(ErrorMessage);
			carry = 0;
			for (index = 0; index < number.Length; index++)
			{
				product = (number.Words[index] & 0xffffffffL) * (multiplier & 0xffffffffL) + (carry & 0xffffffffL);
				if (product <= 0xffffffffL && product >= 0)
				{
					carry = 0;
				}
				else
				{
					carry = (uint)((ulong)product >> 32);
					product &= 0xffffffffL;
				}
				result.Words[index] = (uint)product;
			}
			if (carry == 0)
			{
				result.Length = number.Length;
			}
			else
			{
				if (number.Length >= MaxLength) throw new CryptographicException(ErrorMessage);
				result.Words[number.Length] = carry;
				result.Length = number.Length + 1;
			}
			for (index = result.Length - 1; index > 0 && result.Words[index] == 0; index--) { }
			result.Length = index + 1;
		}

		/// <summary>
		/// Binary extended Euclid. Common factors of two are removed from copies of both inputs and
		/// counted in factor. With x the reduced second and y the reduced first, the loop keeps u =
		/// A·x + B·y and v = C·x + D·y, halving even values and subtracting the smaller from the
		/// larger until u is zero. gcd then gets factor·v, and inverse gets D made non-negative
		/// modulo second, which is first's inverse modulo second when the gcd is 1.
		/// </summary>
		public static void ExtendedEuclid(BigNumber first, BigNumber second, ref BigNumber gcd, ref BigNumber inverse)
		{
			if (second.Length > MaxLength) throw new CryptographicException(ErrorMessage);
			if (first.Length > MaxLength) throw new CryptographicException(ErrorMessage);
			if (IsZero(second) || IsZero(first)) throw new CryptographicException(InvalidOperationMessage);

			BigNumber secondCopy = new BigNumber();
			BigNumber firstCopy = new BigNumber();
			BigNumber u = new BigNumber();
			BigNumber v = new BigNumber();
			BigNumber factor = new BigNumber();
			BigNumber coefficient = new BigNumber();
			BigNumber[] temp = new BigNumber[] { new BigNumber() };
			// coefficientA starts at 1 from the constructor; B and C are reset to 0 and D is set
			// to 1 below.
			BigNumber[] coefficientA = new BigNumber[] { new BigNumber() };
			BigNumber[] coefficientB = new BigNumber[] { new BigNumber() };
			BigNumber[] coefficientC = new BigNumber[] { new BigNumber() };
			BigNumber[] coefficientD = new BigNumber[] { coefficient };
			BigNumber[] factorHolder = new BigNumber[] { factor };

			Assign(ref secondCopy, second);
			Assign(ref firstCopy, first);
			factorHolder[0].Length = 1;
			factorHolder[0].Words[0] = 1;

			// While both copies have a clear low bit, both are halved and factor is doubled.
			while (IsOdd(secondCopy) && IsOdd(firstCopy))
			{
				ShiftRightOne(secondCopy);
				ShiftRightOne(firstCopy);
				ShiftLeftOne(factorHolder[0]);
			}

			Assign(ref u, secondCopy);
			Assign(ref v, firstCopy);
			Reset(coefficientB[0]);
			Reset(coefficientC[0]);
			coefficientD[0].Length = 1;
			coefficientD[0].Words[0] = 1;

			do
			{
				// Halving u keeps the identity. A and B are halved directly when both are even;
				// otherwise y is added to A and x subtracted from B first, which changes A·x + B·y
				// by zero.
				while (IsOdd(u))
				{
					ShiftRightOne(u);
					if (IsOdd(coefficientA[0]) && IsOdd(coefficientB[0]))
					{
						ShiftRightOne(coefficientA[0]);
						ShiftRightOne(coefficientB[0]);
					}
					else
					{
						Add(coefficientA[0], firstCopy, temp[0]);
						Swap(coefficientA, temp);
						ShiftRightOne(coefficientA[0]);
						Subtract(coefficientB[0], secondCopy, temp[0]);
						Swap(coefficientB, temp);
						ShiftRightOne(coefficientB[0]);
					}
				}

				while (IsOdd(v))
				{
					ShiftRightOne(v);
					if (IsOdd(coefficientC[0]) && IsOdd(coefficientD[0]))
					{
						ShiftRightOne(coefficientC[0]);
						ShiftRightOne(coefficientD[0]);
					}
					else
					{
						Add(coefficientC[0], firstCopy, temp[0]);
						Swap(coefficientC, temp);
						ShiftRightOne(coefficientC[0]);
						Subtract(coefficientD[0], secondCopy, temp[0]);
						Swap(coefficientD, temp);
						ShiftRightOne(coefficientD[0]);
					}
				}

				// The larger of u and v (u on a tie) is reduced by the other, and the matching
				// coefficient pair is subtracted so both identities still hold.
				if (IsGreater(u, v) | IsEqual(u, v))
				{
					Subtract(u, v, u);
					Subtract(coefficientA[0], coefficientC[0], temp[0]);
					Swap(coefficientA, temp);
					Subtract(coefficientB[0], coefficientD[0], temp[0]);
					Swap(coefficientB, temp);
				}
				else
				{
					Subtract(v, u, v);
					Subtract(coefficientC[0], coefficientA[0], temp[0]);
					Swap(coefficientC, temp);
					Subtract(coefficientD[0], coefficientB[0], temp[0]);
					Swap(coefficientD, temp);
				}
			}
			while (!IsZero(u));

			// Divide multiplies here, giving factor times v.
			Divide(factorHolder[0], v, ref temp[0]);
			Swap(factorHolder, temp);
			factor = factorHolder[0];

			// Adding second moves D to a true flag without changing its value modulo second.
			while (!coefficientD[0].IsNegative)
			{
				Add(coefficientD[0], second, temp[0]);
				Swap(temp, coefficientD);
			}
			coefficient = coefficientD[0];

			Assign(ref gcd, factor);
			Assign(ref inverse, coefficient);
		}

		/// <summary>
		/// Sets the word capacity and the error messages before any instance exists, since the
		/// constructor sizes its array from MaxLength; Zero is created last for that reason.
		/// </summary>
		static BigNumber()
		{
			PacketCodec.RegisterResourceResolver();
			MaxLength = 768;
			ErrorMessage = AssemblyLoader.DecodeSecondary('\u0096', 695925490, 8, 9);
			InvalidOperationMessage = AssemblyLoader.DecodeSecondary('\u0004', 695925479, 0, 1);
			Zero = new BigNumber();
		}
	}
}
