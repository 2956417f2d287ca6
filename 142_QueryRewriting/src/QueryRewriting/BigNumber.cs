/*
 * Arbitrary-precision integer arithmetic on fixed-capacity arrays of 32-bit words, least
 * significant word first, with Length counting the words in use and a sign flag. Static methods
 * either change their arguments in place or write into a caller-supplied result object. ModPow
 * ties the rest together: ExtendedGcd yields the Montgomery constant, Modulo and Multiply convert
 * the base, and MontgomeryMultiply drives square-and-multiply. Add and Subtract dispatch on the
 * sign flags, temporarily flipping an operand's flag and recursing, so operands are changed while
 * a call is running. Values that would exceed MaxLength words raise CryptographicException.
 */
using System;
using System.Security.Cryptography;

namespace QueryRewriting
{
	internal sealed class BigNumber
	{
		/// <summary>
		/// Capacity in 32-bit words of each Digits array allocated by the constructor, 24576 bits
		/// in total.
		/// </summary>
		public static short MaxLength = 768;
		/// <summary>
		/// Zero's digit array is used as a source of zero words by Randomize and SetZero.
		/// </summary>
		public static BigNumber Zero = new BigNumber(0u);
		public static BigNumber One = new BigNumber(1u);

		/// <summary>
		/// Words in use; the trimming routines lower it until the top word is nonzero, keeping at
		/// least one word for zero.
		/// </summary>
		public int Length;
		public uint[] Digits;
		/// <summary>
		/// True marks a non-negative value: constructors, Randomize and the magnitude routines set
		/// it true, and Multiply sets it true when both operands' flags agree. Subtract sets it
		/// false when b's magnitude exceeds a's.
		/// </summary>
		public bool IsNegative;

		/// <summary>
		/// The parameterless constructor starts at the value 1, which ModPow and ExtendedGcd rely
		/// on when they overwrite only word 0.
		/// </summary>
		public BigNumber() : this(1u) { }

		public BigNumber(uint value)
		{
			Digits = new uint[MaxLength];
			Digits[0] = value;
			Length = 1;
			IsNegative = true;
		}

		/// <summary>
		/// Fills the lowest words entries with one 4-byte draw each and sets Length to words
		/// without trimming, so a zero top word is kept.
		/// </summary>
		public static void Randomize(BigNumber a, int words)
		{
			if (words >= MaxLength)
			{
				throw new CryptographicException("Number too large");
			}

			RandomNumberGenerator rng = CipherRegistry.w();
			byte[] array = new byte[4];
			for (int i = 0; i < words; i++)
			{
				CipherRegistry.e(rng, array);
				a.Digits[i] = (uint)StringHelper2.iZ(array);
			}

			a.Length = words;
			a.IsNegative = true;
			// Clears every word above Length so stale digits cannot reach routines that read
			// Digits[Length], such as the shifts.
			Array.Copy(Zero.Digits, 0, a.Digits, a.Length, MaxLength - a.Length);
		}

		public static void FromBytes(byte[] data, BigNumber result)
		{
			ReadBytes(data, 0, data.Length, result);
		}

		/// <summary>
		/// Reads count bytes from offset as a big-endian number: full words come from the end of
		/// the slice backwards, then 1 to 3 leading bytes form the top word. Example: 01 02 03 04
		/// 05 gives word 0 = 0x02030405 and word 1 = 0x01, Length 2.
		/// </summary>
		public static void ReadBytes(byte[] data, int offset, int count, BigNumber result)
		{
			if (count >> 2 > MaxLength)
			{
				throw new CryptographicException("Number too large");
			}

			result.Length = count >> 2;

			int remaining = count;
			int wordIndex = 0;

			while (wordIndex < result.Length)
			{
				result.Digits[wordIndex] = (data[offset + remaining - 4] & 255u) << 24 | (data[offset + remaining - 3] & 255u) << 16 | (data[offset + remaining - 2] & 255u) << 8 | (data[offset + remaining - 1] & 255u);
				remaining -= 4;
				wordIndex++;
			}

			if (remaining > 0)
			{
				result.Length++;
				result.Digits[result.Length - 1] = 0u;
				int shift = 0;
				while (remaining > 0)
				{
					// Because remaining walks toward offset, each earlier byte lands 8 bits higher
					// in the top word.
					result.Digits[result.Length - 1] |= result.Digits[result.Length - 1] | (data[offset + remaining - 1] & 255u) << shift;
					remaining--;
					shift += 8;
				}
			}

			while (result.Digits[result.Length - 1] == 0u && result.Length > 1)
			{
				result.Length--;
			}
		}

		/// <summary>
		/// Bit numbers here are 1-based: bit 1 is the lowest bit and bit 33 is bit 0 of word 1.
		/// Modulo and ModPow count down to 1 with this.
		/// </summary>
		public static int GetBit(BigNumber a, int bit)
		{
			return (int)(a.Digits[(bit - 1) >> 5] >> ((bit - 1) & 31)) & 1;
		}

		/// <summary>
		/// Bit numbers here are 0-based. Setting a bit above the top word raises Length; clearing a
		/// bit never lowers it.
		/// </summary>
		public static void SetBit(BigNumber a, int bit, bool value)
		{
			if (a.Length > MaxLength || bit >> 5 >= MaxLength)
			{
				throw new CryptographicException("Number too large");
			}

			if (value)
			{
				a.Digits[bit >> 5] |= 1u << (bit & 31);
			}
			else
			{
				a.Digits[bit >> 5] &= ~(1u << (bit & 31));
			}

			if (bit >> 5 >= a.Length)
			{
				a.Length = (bit >> 5) + 1;
			}
		}

		public static void Increment(BigNumber a)
		{
			// Passes a as both operand and result, so the sum replaces a in place.
			Add(a, One, a);
		}

		/// <summary>
		/// Doubles a in place. Words are walked from the top down so each one reads its lower
		/// neighbour before that neighbour shifts. Digits[Length] is cleared first to take the
		/// carry out, and Length grows only if that word becomes nonzero.
		/// </summary>
		public static void ShiftLeftOne(BigNumber a)
		{
			if (a.Length >= MaxLength)
			{
				throw new CryptographicException("Number too large");
			}

			a.Digits[a.Length] = 0u;
			for (int i = a.Length; i >= 1; i--)
			{
				a.Digits[i] = a.Digits[i] << 1 | a.Digits[i - 1] >> 31;
			}
			a.Digits[0] <<= 1;
			if (a.Digits[a.Length] != 0u)
			{
				a.Length++;
			}
		}

		/// <summary>
		/// Shifts in place by count bits, split into whole words and leftover bits; for example,
		/// count 40 gives words 1 and bits 8.
		/// </summary>
		public static void ShiftLeft(BigNumber a, int count)
		{
			if (count == 0) { return; }

			int words = count >> 5;
			int bits = count & 31;

			if (a.Length + words >= MaxLength)
			{
				throw new CryptographicException("Number too large");
			}

			if (bits == 0)
			{
				for (int i = a.Length - 1; i >= 0; i--)
				{
					a.Digits[i + words] = a.Digits[i];
				}

				for (int i = words - 1; i >= 0; i--)
				{
					a.Digits[i] = 0u;
				}
				a.Length += words;
			}
			else
			{
				// Bits pushed out of the top word go into a new word above it, which is counted
				// only if nonzero.
				a.Digits[a.Length + words] = a.Digits[a.Length - 1] >> 32 - bits;

				// The loop runs downward because each destination index i + words is at or above
				// its source, so sources are read before they are overwritten.
				for (int i = a.Length - 1; i >= 1; i--)
				{
					a.Digits[i + words] = a.Digits[i] << bits | a.Digits[i - 1] >> 32 - bits;
				}
				a.Digits[words] = a.Digits[0] << bits;

				for (int i = words - 1; i >= 0; i--)
				{
					a.Digits[i] = 0u;
				}

				if (a.Digits[a.Length + words] != 0u)
				{
					a.Length = a.Length + words + 1;
				}
				else
				{
					a.Length += words;
				}
			}
		}

		/// <summary>
		/// Builds a shifted copy one bit at a time from a scratch copy, so a keeps its value: bit i
		/// of a goes to bit i + count of result. Example with count 40 and i = 30: bitNumber 38
		/// wraps to 6 in word 2, which is bit 70.
		/// </summary>
		public static void ShiftLeftInto(BigNumber a, int count, BigNumber result)
		{
			int words = count >> 5;
			int bits = count % 32;

			if (words + a.Length + 1 > MaxLength)
			{
				throw new CryptographicException("Number too large");
			}

			BigNumber tmp = new BigNumber();
			CopyFrom(ref tmp, a);

			// Result bits are ORed in, so every word up to the new length is cleared first.
			for (uint i = 0; i < words + a.Length + 1; i++)
			{ result.Digits[i] = 0; }

			for (uint i = 0; !IsZero(tmp); i++)
			{
				int lsb = (int)tmp.Digits[0] & 1;
				uint dataIndex = (uint)((i >> 5) + words + 1);

				int bitNumber = (int)(i % 32) + bits;

				if (bitNumber >= 32)
				{
					bitNumber -= 32;
					dataIndex += 1;
				}
				result.Digits[dataIndex - 1] |= (uint)(lsb << bitNumber);
				ShiftRightOne(tmp);
			}

			// This is the largest possible length; Normalize then trims it.
			result.Length = a.Length + words + 1;

			Normalize(result);
		}

		/// <summary>
		/// Halves a in place. Digits[Length] is zeroed so the top word takes in a zero bit. One bit
		/// of shift can empty only the top word, so Length drops by at most one.
		/// </summary>
		public static void ShiftRightOne(BigNumber a)
		{
			if (a.Length > MaxLength)
			{
				throw new CryptographicException("Number too large");
			}

			a.Digits[a.Length] = 0;
			for (int i = 0; i < a.Length; i++)
			{
				a.Digits[i] = a.Digits[i] >> 1 | a.Digits[i + 1] << 31;
			}

			if (a.Digits[a.Length - 1] == 0u && a.Length > 1)
			{
				a.Length--;
			}
		}

		public static void ShiftRight(BigNumber a, int count)
		{
			if (count == 0) { return; }

			if (a.Length > MaxLength)
			{
				throw new CryptographicException("Number too large");
			}

			int words = count >> 5;
			int bits = count & 31;

			// Shifting by at least as many words as the value holds leaves zero.
			if (words >= a.Length)
			{
				a.Length = 1;
				a.Digits[0] = 0u;
			}
			else if (bits == 0)
			{
				for (int i = 0; i < a.Length - words; i++)
				{
					a.Digits[i] = a.Digits[i + words];
				}
				a.Length -= words;
			}
			else
			{
				// Each word joins the low bits of the next source word, shifted up, with its own
				// source word shifted down. Example with Length 3 and count 40: d0 = d2 << 24 | d1
				// >> 8, then d1 = d2 >> 8.
				for (int i = 0; i < a.Length - words - 1; i++)
				{
					a.Digits[i] = (a.Digits[i + words + 1] << (32 - bits)) | a.Digits[i + words] >> bits;
				}
				a.Digits[a.Length - words - 1] = a.Digits[a.Length - 1] >> bits;

				if (a.Digits[a.Length - words - 1] == 0u && a.Length - words > 1)
				{
					a.Length -= words + 1;
				}
				else
				{
					a.Length -= words;
				}
			}
		}

		/// <summary>
		/// Adds a 32-bit value into result. If word 0 wraps, the carry turns each all-ones word to
		/// zero, raises the first other word by one and copies the rest. If it passes the top, a
		/// new word 1 is appended: [0xFFFFFFFF, 0xFFFFFFFF] + 1 gives [0, 0, 1].
		/// </summary>
		public static void AddSmall(BigNumber a, uint value, BigNumber result)
		{
			int index;

			if (a.Length > MaxLength)
			{
				throw new CryptographicException("Number too large");
			}

			result.Length = a.Length;
			if (a.Length == 0)
			{
				return;
			}

			if (a.Digits[0] > uint.MaxValue - value)
			{
				result.Digits[0] = a.Digits[0] + value;
				for (index = 1; index < a.Length && a.Digits[index] == uint.MaxValue; index++)
				{
					result.Digits[index] = 0u;
				}
				if (index < a.Length)
				{
					result.Digits[index] = a.Digits[index] + 1u;
					index++;
					for (; index < a.Length; index++)
					{
						result.Digits[index] = a.Digits[index];
					}
				}
				else
				{
					if (result.Length >= MaxLength)
					{
						throw new CryptographicException("Number too large");
					}

					result.Digits[index] = 1u;
					result.Length++;
				}
				return;
			}
			result.Digits[0] = a.Digits[0] + value;
			for (index = 1; index < a.Length; index++)
			{
				result.Digits[index] = a.Digits[index];
			}
		}

		/// <summary>
		/// With mixed flags, the one operand's flag is set true so Subtract works on magnitudes,
		/// then restored unless that operand is c, whose flag now holds the result. With matching
		/// flags, the longer operand goes first because AddMagnitudes walks only the second one's
		/// length before copying the first.
		/// </summary>
		public static void Add(BigNumber a, BigNumber b, BigNumber c)
		{
			if (a.Length > MaxLength || b.Length > MaxLength)
			{
				throw new CryptographicException("Number too large");
			}

			if (a.IsNegative && !b.IsNegative)
			{
				b.IsNegative = true;
				Subtract(a, b, c);
				if (b != c)
				{
					b.IsNegative = false;
				}
				return;
			}
			if (!a.IsNegative && b.IsNegative)
			{
				a.IsNegative = true;
				Subtract(b, a, c);
				if (a != c)
				{
					a.IsNegative = false;
				}
				return;
			}

			if (a.Length < b.Length)
			{
				AddMagnitudes(b, a, c);
			}
			else
			{
				AddMagnitudes(a, b, c);
			}
		}

		/// <summary>
		/// Schoolbook addition: the 64-bit sum carries through sum &gt;&gt; 32 across b's words,
		/// then the carry ripples through a's remaining words. A carry out of the top appends word
		/// 1. Example: [0xFFFFFFFF, 5] + [1] gives [0, 6].
		/// </summary>
		private static void AddMagnitudes(BigNumber a, BigNumber b, BigNumber c)
		{
			bool bothNegative = !a.IsNegative && !b.IsNegative;
			c.IsNegative = true;
			uint[] digitsA = a.Digits;
			uint[] digitsB = b.Digits;
			uint[] digitsC = c.Digits;
			int lengthA = a.Length;
			int lengthB = b.Length;
			long sum = 0L;
			int i;
			for (i = 0; i < lengthB; i++)
			{
				sum = (digitsA[i] & 4294967295L) + (digitsB[i] & 4294967295L) + (sum >> 32);
				digitsC[i] = (uint)sum;
			}
			bool carry = sum >> 32 != 0L;
			while (carry && i < lengthA)
			{
				carry = (digitsC[i] = digitsA[i] + 1u) == 0u;
				i++;
			}
			while (i < lengthA)
			{
				digitsC[i] = digitsA[i];
				i++;
			}
			if (carry)
			{
				c.Digits[lengthA] = 1u;
				c.Length = lengthA + 1;
			}
			else
			{
				c.Length = lengthA;
			}
			// The result's flag is false only when both inputs' flags were false.
			if (bothNegative)
			{
				c.IsNegative = false;
			}
		}

		/// <summary>
		/// Computes a - b into c. Mixed flags become an Add of magnitudes, with c's flag set
		/// afterwards. Two false flags become b - a on magnitudes, since (-a) - (-b) = b - a. Two
		/// true flags subtract the smaller magnitude from the larger, with the flag false when b is
		/// larger.
		/// </summary>
		public static void Subtract(BigNumber a, BigNumber b, BigNumber c)
		{
			if (!a.IsNegative && b.IsNegative)
			{
				a.IsNegative = true;
				Add(a, b, c);
				a.IsNegative = false;
				c.IsNegative = false;
				return;
			}
			if (a.IsNegative && !b.IsNegative)
			{
				b.IsNegative = true;
				Add(a, b, c);
				b.IsNegative = false;
				c.IsNegative = true;
				return;
			}

			if (!a.IsNegative && !b.IsNegative)
			{
				a.IsNegative = true;
				b.IsNegative = true;
				Subtract(b, a, c);
				if (b != c)
				{
					b.IsNegative = false;
				}
				if (a != c)
				{
					a.IsNegative = false;
				}
				return;
			}
			if (IsGreater(b, a))
			{
				SubtractMagnitudes(b, a, c);
				c.IsNegative = false;
			}
			else
			{
				SubtractMagnitudes(a, b, c);
			}
			if (!a.IsNegative && !b.IsNegative)
			{
				c.IsNegative = !c.IsNegative;
			}
		}

		/// <summary>
		/// Requires a's magnitude to be at least b's. When a word underflows, difference &gt;&gt;
		/// 32 is -1 and borrows from the next word. Example: [0, 1] - [1] gives word 0 =
		/// 0xFFFFFFFF, word 1 = 0, then Length trims to 1.
		/// </summary>
		private static void SubtractMagnitudes(BigNumber a, BigNumber b, BigNumber c)
		{
			// Equal magnitudes go straight to zero; SetZero leaves c's flag as it was.
			if (AreEqual(a, b))
			{
				SetZero(c);
				return;
			}
			int lengthA = a.Length;
			int lengthB = b.Length;
			uint[] digitsC = c.Digits;
			uint[] digitsA = a.Digits;
			uint[] digitsB = b.Digits;
			long difference = 0L;
			int i;
			for (i = 0; i < lengthB; i++)
			{
				difference = (digitsA[i] & 4294967295L) - (digitsB[i] & 4294967295L) + (difference >> 32);
				digitsC[i] = (uint)difference;
			}
			bool borrow = difference >> 32 != 0L;
			while (borrow && i < lengthA)
			{
				borrow = (digitsC[i] = digitsA[i] - 1u) == uint.MaxValue;
				i++;
			}
			while (i < lengthA)
			{
				digitsC[i] = digitsA[i];
				i++;
			}
			c.Length = lengthA;
			while (c.Digits[c.Length - 1] == 0u && c.Length > 1)
			{
				c.Length--;
			}
			c.IsNegative = true;
		}

		/// <summary>
		/// Schoolbook multiplication: the first row writes b times a[0], then each later word a[i]
		/// adds its row at offset i and stores the row's carry in word lengthB + i. c must be a
		/// different object from a and b, because its words are written while theirs are still
		/// being read.
		/// </summary>
		public static void Multiply(BigNumber a, BigNumber b, ref BigNumber c)
		{
			if (a.Length > MaxLength || b.Length > MaxLength)
			{
				throw new CryptographicException("Number too large");
			}

			if (IsZero(a) || IsZero(b))
			{
				SetZero(c);
				return;
			}
			long carry = 0L;

			int lengthA = a.Length;
			int lengthB = b.Length;

			uint[] digitsA = a.Digits;
			uint[] digitsB = b.Digits;
			uint[] digitsC = c.Digits;

			int j = 0;
			int k = 0;
			while (j < lengthB)
			{
				long product = (digitsB[j] & 4294967295L) * (digitsA[0] & 4294967295L) + carry;
				digitsC[k++] = (uint)product;
				carry = product >> 32 & 4294967295L;
				j++;
			}

			digitsC[k++] = (uint)carry;
			for (int i = 1; i < lengthA; i++)
			{
				carry = 0L;
				k = i;
				for (j = 0; j < lengthB; j++)
				{
					long product = (digitsB[j] & 4294967295L) * (digitsA[i] & 4294967295L) + (digitsC[k] & 4294967295L) + carry;
					digitsC[k++] = (uint)product;
					carry = product >> 32 & 4294967295L;
				}
				digitsC[lengthB + i] = (uint)carry;
			}
			c.Length = lengthA + lengthB;
			if (a.IsNegative ^ b.IsNegative)
			{
				c.IsNegative = false;
			}
			else
			{
				c.IsNegative = true;
			}

			Normalize(c);
		}

		/// <summary>
		/// Trims leading zero words but keeps at least one, so zero ends with Length 1.
		/// </summary>
		public static void Normalize(BigNumber a)
		{
			if (a.Length > MaxLength)
			{
				throw new CryptographicException("Number too large");
			}

			int last = a.Length - 1;

			while (last > 0 && a.Digits[last] == 0u)
			{
				last--;
			}

			a.Length = last + 1;
		}

		/// <summary>
		/// Exchanges the objects held in two one-element arrays, so ModPow and ExtendedGcd can swap
		/// roles without copying 768 words.
		/// </summary>
		public static void Swap(BigNumber[] a, BigNumber[] b)
		{
			BigNumber tmp = a[0];
			a[0] = b[0];
			b[0] = tmp;
		}

		/// <summary>
		/// Ignores the flag: both Length 0 and all-zero words count as zero.
		/// </summary>
		public static bool IsZero(BigNumber a)
		{
			if (a.Length < 1 || (a.Length == 1 && a.Digits[0] == 0u))
			{
				return true;
			}
			for (int i = 0; i < a.Length; i++)
			{
				if (a.Digits[i] != 0u)
				{
					return false;
				}
			}
			return true;
		}

		public static bool TestBit(BigNumber a, int bit)
		{
			if (bit < 0)
			{
				return false;
			}
			// Unlike GetBit, this bit index is 0-based.
			return (a.Digits[bit >> 5] & (1u << (bit & 31))) != 0u;
		}

		/// <summary>
		/// Compares magnitudes only and relies on trimmed lengths, because a longer Length is taken
		/// as larger without looking at its words.
		/// </summary>
		public static bool IsGreater(BigNumber a, BigNumber b)
		{
			int lengthA = a.Length;
			int lengthB = b.Length;

			if (lengthA == lengthB)
			{
				int i;
				// The scan stops at word 0 so the final comparison has a valid index.
				for (i = lengthA - 1; i > 0 && a.Digits[i] == b.Digits[i]; i--)
				{
				}
				return a.Digits[i] > b.Digits[i];
			}
			return lengthA > lengthB;
		}

		public static bool AreEqual(BigNumber a, BigNumber b)
		{
			if (a.Length != b.Length)
			{
				return false;
			}
			// Differing flags make values unequal unless both are zero, so zeros with either flag
			// compare equal.
			if (a.IsNegative ^ b.IsNegative && (!IsZero(a) || !IsZero(b)))
			{
				return false;
			}
			for (int i = 0; i < a.Length; i++)
			{
				if (a.Digits[i] != b.Digits[i])
				{
					return false;
				}
			}
			return true;
		}

		public static bool IsEven(BigNumber a)
		{
			if ((a.Digits[0] & 1u) == 0u)
			{
				return true;
			}
			return false;
		}

		public static void SetZero(BigNumber a)
		{
			// Only the digits and Length are reset; the sign flag is kept.
			Array.Copy(Zero.Digits, 0, a.Digits, 0, MaxLength);
			a.Length = 1;
		}

		public static void CopyFrom(ref BigNumber a, BigNumber b)
		{
			// Copies the full MaxLength words, not just Length, so words above Length match the
			// source too.
			Array.Copy(b.Digits, 0, a.Digits, 0, MaxLength);
			a.Length = b.Length;
			a.IsNegative = b.IsNegative;
		}

		/// <summary>
		/// Finds the highest word in use, then adds the bit length of that word to 32 times its
		/// index. Example: Length 2 with Digits[1] = 5 gives 32 + 3 = 35; zero gives 0.
		/// </summary>
		public static int BitLength(BigNumber a)
		{
			int index;
			for (index = a.Length - 1; index > 1 && a.Digits[index] == 0u; index--)
			{
			}
			uint top = a.Digits[index];
			index <<= 5;

			while (top != 0u)
			{
				top >>= 1;
				index++;
			}

			return index;
		}

		/// <summary>
		/// Binary long division that keeps only the remainder: a's bits from the top are shifted
		/// into c, and c drops by b whenever it reaches b. Example 13 mod 5: c runs 1, 3, 6 to 1,
		/// then 3. c must not be a or b, because it is cleared first.
		/// </summary>
		public static void Modulo(BigNumber a, BigNumber b, ref BigNumber c)
		{
			if (a.Length > MaxLength || b.Length > MaxLength)
			{
				throw new CryptographicException("Number too large");
			}

			if (IsZero(b))
			{
				throw new CryptographicException("Division by zero");
			}
			BigNumber tmp = new BigNumber();
			SetZero(c);
			for (int bit = BitLength(a); bit >= 1; bit--)
			{
				ShiftLeftOne(c);
				c.Digits[0] |= (uint)GetBit(a, bit);
				if (IsGreater(c, b))
				{
					Subtract(c, b, tmp);
					CopyFrom(ref c, tmp);
				}
				else if (AreEqual(c, b))
				{
					SetZero(c);
				}
			}
		}

		/// <summary>
		/// Computes a^exponent mod an odd modulus in Montgomery form with R = 2^(32·words). An even
		/// modulus returns with result untouched. It zero-fills a's words from Length up to words,
		/// which changes a.
		/// </summary>
		public static void ModPow(BigNumber a, BigNumber exponent, BigNumber modulus, ref BigNumber result)
		{
			if (a.Length > MaxLength || exponent.Length > MaxLength || modulus.Length > MaxLength)
			{
				throw new CryptographicException("Number too large");
			}

			if (IsZero(modulus))
			{
				throw new CryptographicException("Division by zero");
			}

			if (IsEven(modulus))
			{
				return;
			}

			BigNumber[] current = new BigNumber[1];
			BigNumber[] scratch = new BigNumber[1];
			BigNumber radix = new BigNumber();
			current[0] = new BigNumber();
			scratch[0] = new BigNumber();
			BigNumber montgomeryBase = new BigNumber();

			// radix starts as 2^32, stored as words [0, 1].
			radix.Length = 2;
			radix.Digits[0] = 0u;
			radix.Digits[1] = 1u;

			// current becomes the modulus's low word alone, because its constructor already set
			// Length to 1.
			current[0].Digits[0] = modulus.Digits[0];

			ExtendedGcd(current[0], radix, ref montgomeryBase, ref scratch[0]);

			// Negates the coefficient's low word modulo 2^32 by unsigned wraparound;
			// MontgomeryMultiply multiplies by this to pick each reduction factor.
			uint modInv = uint.MaxValue - scratch[0].Digits[0] + 1u;

			int words = modulus.Length;

			// Rebuilds radix as R: words zero words followed by a 1.
			radix.Length = words + 1;
			radix.Digits[radix.Length - 1] = 1u;

			for (int i = 0; i < words; i++)
			{
				radix.Digits[i] = 0u;
			}
			for (int i = a.Length; i < words; i++)
			{
				a.Digits[i] = 0u;
			}
			// These three steps convert a to Montgomery form as (R mod modulus)·a mod modulus.
			Modulo(radix, modulus, ref current[0]);
			Multiply(current[0], a, ref scratch[0]);
			Modulo(scratch[0], modulus, ref montgomeryBase);

			for (int i = montgomeryBase.Length; i < words; i++)
			{
				montgomeryBase.Digits[i] = 0u;
			}
			// Padded to exactly words words, because MontgomeryMultiply reads that many from each
			// operand.
			montgomeryBase.Length = words;

			CopyFrom(ref current[0], montgomeryBase);

			// Square-and-multiply from the second-highest bit, since the top bit is already in
			// current. Exponent 5 (101): square to a^2, then square to a^4 and multiply to a^5.
			for (int bit = BitLength(exponent) - 1; bit >= 1; bit--)
			{
				MontgomeryMultiply(current[0], current[0], modulus, modInv, words, ref scratch[0]);

				if (GetBit(exponent, bit) == 1)
				{
					MontgomeryMultiply(scratch[0], montgomeryBase, modulus, modInv, words, ref current[0]);
				}
				else
				{
					// Swap moves the squared value back into current without copying.
					Swap(current, scratch);
				}
			}

			// Multiplying by plain 1 divides by R, which takes the value out of Montgomery form.
			scratch[0].Length = 1;
			scratch[0].Digits[0] = 1u;
			for (int i = 1; i < words; i++)
			{
				scratch[0].Digits[i] = 0u;
			}

			MontgomeryMultiply(current[0], scratch[0], modulus, modInv, words, ref result);

			Normalize(result);
		}

		/// <summary>
		/// Binary extended Euclid with x = b and y = a. The loop keeps coefA·x + coefB·y = u and
		/// coefC·x + coefD·y = v, so when u reaches zero, v holds the odd part of the gcd and coefD
		/// is the coefficient of a. The gcd is shared·v, and coefD is lifted by b until its flag is
		/// true.
		/// </summary>
		public static void ExtendedGcd(BigNumber a, BigNumber b, ref BigNumber gcd, ref BigNumber coefficient)
		{
			if (b.Length > MaxLength || a.Length > MaxLength)
			{
				throw new CryptographicException("Number too large");
			}

			if (IsZero(b) || IsZero(a))
			{
				throw new CryptographicException("Division by zero");
			}

			BigNumber x = new BigNumber();
			BigNumber y = new BigNumber();
			BigNumber u = new BigNumber();
			BigNumber v = new BigNumber();
			BigNumber factor = new BigNumber();
			BigNumber result = new BigNumber();

			BigNumber[] temp = new BigNumber[1];
			BigNumber[] coefA = new BigNumber[1];
			BigNumber[] coefB = new BigNumber[1];
			BigNumber[] coefC = new BigNumber[1];
			BigNumber[] coefD = new BigNumber[1];
			BigNumber[] shared = new BigNumber[1];

			temp[0] = new BigNumber();
			coefA[0] = new BigNumber();
			coefB[0] = new BigNumber();
			coefC[0] = new BigNumber();
			// After swaps the coefD slot may hold another object, so its final value is read back
			// from the slot.
			coefD[0] = result;

			CopyFrom(ref x, b);
			CopyFrom(ref y, a);

			shared[0] = factor;
			shared[0].Length = 1;
			shared[0].Digits[0] = 1u;
			// Common factors of two are stripped from both and collected in shared as a power of
			// two.
			while (IsEven(x) && IsEven(y))
			{
				ShiftRightOne(x);
				ShiftRightOne(y);
				ShiftLeftOne(shared[0]);
			}
			CopyFrom(ref u, x);
			CopyFrom(ref v, y);
			SetZero(coefB[0]);
			SetZero(coefC[0]);
			coefD[0].Length = 1;
			coefD[0].Digits[0] = 1u;
			do
			{
				while (IsEven(u))
				{
					ShiftRightOne(u);

					if (IsEven(coefA[0]) && IsEven(coefB[0]))
					{
						ShiftRightOne(coefA[0]);
						ShiftRightOne(coefB[0]);
					}
					else
					{
						// Adding y to coefA and subtracting x from coefB leaves coefA·x + coefB·y
						// unchanged before the halving.
						Add(coefA[0], y, temp[0]);
						Swap(coefA, temp);
						ShiftRightOne(coefA[0]);
						Subtract(coefB[0], x, temp[0]);
						Swap(coefB, temp);
						ShiftRightOne(coefB[0]);
					}
				}
				while (IsEven(v))
				{
					ShiftRightOne(v);
					if (IsEven(coefC[0]) && IsEven(coefD[0]))
					{
						ShiftRightOne(coefC[0]);
						ShiftRightOne(coefD[0]);
					}
					else
					{
						Add(coefC[0], y, temp[0]);
						Swap(coefC, temp);
						ShiftRightOne(coefC[0]);
						Subtract(coefD[0], x, temp[0]);
						Swap(coefD, temp);
						ShiftRightOne(coefD[0]);
					}
				}

				// The smaller of u and v is subtracted from the larger, and the matching
				// coefficient pair follows the same step.
				if (IsGreater(u, v) || AreEqual(u, v))
				{
					Subtract(u, v, u);
					Subtract(coefA[0], coefC[0], temp[0]);
					Swap(coefA, temp);
					Subtract(coefB[0], coefD[0], temp[0]);
					Swap(coefB, temp);
				}
				else
				{
					Subtract(v, u, v);
					Subtract(coefC[0], coefA[0], temp[0]);
					Swap(coefC, temp);
					Subtract(coefD[0], coefB[0], temp[0]);
					Swap(coefD, temp);
				}
			}
			while (!IsZero(u));

			Multiply(shared[0], v, ref temp[0]);
			Swap(shared, temp);
			factor = shared[0];

			// Adds b until the flag marks a non-negative coefficient.
			while (!coefD[0].IsNegative)
			{
				Add(coefD[0], b, temp[0]);
				Swap(temp, coefD);
			}
			result = coefD[0];

			CopyFrom(ref gcd, factor);
			CopyFrom(ref coefficient, result);
		}

		/// <summary>
		/// Word-by-word Montgomery product a·b·R^-1 with R = 2^(32·words). For each word of a,
		/// factor is chosen so the low word of result + a_i·b + factor·modulus is zero, and the sum
		/// moves down one word. Operands need words zero-padded words, and result must be a
		/// separate object because it is cleared first.
		/// </summary>
		public static void MontgomeryMultiply(BigNumber a, BigNumber b, BigNumber modulus, uint modInv, int words, ref BigNumber result)
		{
			if (a.Length > MaxLength || b.Length > MaxLength || modulus.Length > MaxLength || words >= MaxLength)
			{
				throw new CryptographicException("Number too large");
			}

			if (IsZero(modulus))
			{
				throw new CryptographicException("Division by zero");
			}

			for (int i = 0; i < words + 1; i++)
			{
				result.Digits[i] = 0u;
			}

			uint firstB = b.Digits[0];
			for (int i = 0; i < words; i++)
			{
				uint digitA = a.Digits[i];
				uint factor = (result.Digits[0] + digitA * firstB) * modInv;
				uint hi = 0u;
				uint lo = 0u;

				ulong productA = (digitA & 4294967295uL) * (b.Digits[0] & 4294967295uL);
				ulong productN = (factor & 4294967295uL) * (modulus.Digits[0] & 4294967295uL);
				// Column 0's low word is dropped and only its carry, split into lo and hi, moves
				// to column 1.
				ulong sum = (productA & 4294967295uL) + (productN & 4294967295uL) + (result.Digits[0] & 4294967295uL) + (lo & 4294967295uL);
				sum = (sum >> 32) + (productA >> 32) + (productN >> 32) + (hi & 4294967295uL);
				lo = (uint)sum;
				hi = (uint)(sum >> 32);
				for (int j = 1; j < words; j++)
				{
					productA = (digitA & 4294967295uL) * (b.Digits[j] & 4294967295uL);
					productN = (factor & 4294967295uL) * (modulus.Digits[j] & 4294967295uL);

					sum = (productA & 4294967295uL) + (productN & 4294967295uL) + (result.Digits[j] & 4294967295uL) + (lo & 4294967295uL);
					result.Digits[j - 1] = (uint)sum;
					sum = (sum >> 32) + (productA >> 32) + (productN >> 32) + (hi & 4294967295uL);

					lo = (uint)sum;
					hi = (uint)(sum >> 32);
				}
				// The final carry is folded into the extra top word.
				sum = (result.Digits[words] & 4294967295uL) + (lo & 4294967295uL);
				result.Digits[words - 1] = (uint)sum;
				sum = (sum >> 32) + (hi & 4294967295uL);
				result.Digits[words] = (uint)sum;
			}
			result.Length = words + 1;
			Normalize(result);
			// Subtracts the modulus once if the result exceeds it.
			if (IsGreater(result, modulus))
			{
				Subtract(result, modulus, result);
			}
			// Length is forced back to words so later calls read a fixed width, even if top words
			// are zero.
			result.Length = words;
		}
	}
}
