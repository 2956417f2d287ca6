/*
 * Represents arbitrary-precision signed integers as fixed arrays of 768 little-endian 32-bit
 * words, with a count of used words and a separate sign flag, and provides the arithmetic that
 * modular exponentiation needs. The arithmetic methods are static and write into result objects
 * the caller supplies, so callers allocate scratch numbers and reuse them. Add and Subtract
 * briefly flip operand signs before handing the work to AddMagnitude and SubtractMagnitude. Mod
 * performs bitwise long division. ModPow gets its Montgomery constant from BinaryExtendedGcd,
 * converts the value into Montgomery form with Mod and Multiply, then squares and multiplies with
 * MontgomeryMultiply. Most methods throw CryptographicException when a length would pass the fixed
 * capacity.
 */
using System;
using System.Security.Cryptography;

namespace fx200S
{
    /// <summary>
    /// Every instance owns a Data array of MaxLength words whatever its value. Length marks how
    /// many low words are significant, and the methods that trim a number keep Length at one or
    /// more, so Data[Length - 1] can be read.
    /// </summary>
    internal sealed class BigNumber
    {
        /// <summary>
        /// The parameterless constructor yields 1, not 0. BinaryExtendedGcd depends on this,
        /// because its termA coefficient must start at 1.
        /// </summary>
        public BigNumber()
            : this(1u)
        {
        }

        /// <summary>
        /// Allocates the whole MaxLength-word array, so a number can grow in place without
        /// reallocating. Every word above index 0 starts at zero.
        /// </summary>
        public BigNumber(uint value)
        {
            this.Data = new uint[(int)BigNumber.MaxLength];
            this.Data[0] = value;
            this.Length = 1;
            this.IsPositive = true;
        }

        /// <summary>
        /// Fills the low wordCount words from the generator and then clears every word above them
        /// by copying from Zero, so no words of an earlier value remain above Length. wordCount
        /// must be below MaxLength.
        /// </summary>
        public static void Randomize(BigNumber number, int wordCount)
        {
            if (wordCount >= BigNumber.MaxLength)
            {
                throw new CryptographicException(BigNumber.TooLargeMessage);
            }
            RandomNumberGenerator generator = CmA.q("RNG");
            byte[] buffer = new byte[4];
            for (int i = 0; i < wordCount; i++)
            {
                CmA.Lv(generator, buffer);
                number.Data[i] = (uint)CQK.FD(buffer);
            }
            number.Length = wordCount;
            number.IsPositive = true;
            Array.Copy(BigNumber.Zero.Data, 0, number.Data, number.Length, BigNumber.MaxLength - number.Length);
        }

        /// <summary>
        /// Reads the whole array as a big-endian unsigned magnitude.
        /// </summary>
        public static void FromBytes(byte[] bytes, BigNumber result)
        {
            BigNumber.FromBytes(bytes, 0, bytes.Length, result);
        }

        /// <summary>
        /// Reads count bytes from offset as a big-endian integer. Whole four-byte groups are taken
        /// from the end of the range into words 0, 1 and so on, and any one to three leading bytes
        /// form a partial top word. For example, bytes 01 02 03 04 05 give Data[0] = 0x02030405 and
        /// Data[1] = 0x01, with Length 2.
        /// </summary>
        public static void FromBytes(byte[] bytes, int offset, int count, BigNumber result)
        {
            if (count >> 2 > BigNumber.MaxLength)
            {
                throw new CryptographicException(BigNumber.TooLargeMessage);
            }
            result.Length = count >> 2;
            int remaining = count;
            for (int i = 0; i < result.Length; i++)
            {
                result.Data[i] = ((uint)bytes[offset + remaining - 4] << 24 | (uint)bytes[offset + remaining - 3] << 16 | (uint)bytes[offset + remaining - 2] << 8 | (uint)bytes[offset + remaining - 1]);
                remaining -= 4;
            }
            if (remaining > 0)
            {
                result.Length++;
                result.Data[result.Length - 1] = 0u;
                // Leftover leading bytes fill the top word from the low end: the byte just before
                // the consumed groups goes into bits 0-7 and the one before it into bits 8-15.
                for (int shift = 0; remaining > 0; shift += 8)
                {
                    result.Data[result.Length - 1] |= result.Data[result.Length - 1] | (uint)bytes[offset + remaining - 1] << shift;
                    remaining--;
                }
            }
            // Leading zero bytes can leave zero top words. They are trimmed, stopping at one word
            // so that zero can still be represented.
            while (result.Data[result.Length - 1] == 0u && result.Length > 1)
            {
                result.Length--;
            }
        }

        /// <summary>
        /// Positions here count from 1: position 1 is bit 0 of Data[0] and position 33 is bit 0 of
        /// Data[1]. This matches BitLength, so Mod and ModPow can loop from BitLength down to 1.
        /// </summary>
        public static int GetBit(BigNumber number, int position)
        {
            int result = (int)(number.Data[position - 1 >> 5] >> (position - 1 & 31) & 1u);
            return result;
        }

        /// <summary>
        /// Positions here count from 0, unlike GetBit, so position 40 touches bit 8 of Data[1].
        /// Length is only ever raised here, to cover the word touched, whether the bit is set or
        /// cleared.
        /// </summary>
        public static void SetBit(BigNumber number, int position, bool value)
        {
            if (number.Length > BigNumber.MaxLength || position >> 5 >= BigNumber.MaxLength)
            {
                throw new CryptographicException(BigNumber.TooLargeMessage);
            }
            if (value)
            {
                number.Data[position >> 5] = (number.Data[position >> 5] | 1u << (position & 31));
            }
            else
            {
                number.Data[position >> 5] = (number.Data[position >> 5] & ~(1u << (position & 31)));
            }
            if (position >> 5 >= number.Length)
            {
                number.Length = (position >> 5) + 1;
            }
        }

        /// <summary>
        /// Adds One in place. AddMagnitude reads and writes each word at the same index, so result
        /// may be the same object as the left operand.
        /// </summary>
        public static void Increment(BigNumber number)
        {
            BigNumber.Add(number, BigNumber.One, number);
        }

        /// <summary>
        /// Doubles the number in place. The spare word Data[Length] takes the bit pushed out of the
        /// top word, which is why Length must stay below MaxLength.
        /// </summary>
        public static void ShiftLeftOne(BigNumber number)
        {
            if (number.Length >= BigNumber.MaxLength)
            {
                throw new CryptographicException(BigNumber.TooLargeMessage);
            }
            number.Data[number.Length] = 0u;
            // Walking from the top down lets each word read the original high bit of the word
            // below it before that word is shifted.
            for (int i = number.Length; i >= 1; i--)
            {
                number.Data[i] = (number.Data[i] << 1 | number.Data[i - 1] >> 31);
            }
            number.Data[0] = number.Data[0] << 1;
            // Length grows only when a bit actually spilled into the spare word.
            if (number.Data[number.Length] != 0u)
            {
                number.Length++;
            }
        }

        /// <summary>
        /// Shifts left in place by whole words plus a bit offset; bits = 40 gives one word and 8
        /// bits.
        /// </summary>
        public static void ShiftLeft(BigNumber number, int bits)
        {
            if (bits == 0)
            {
                return;
            }
            int words = bits >> 5;
            int offset = bits & 31;
            if (number.Length + words >= BigNumber.MaxLength)
            {
                throw new CryptographicException(BigNumber.TooLargeMessage);
            }
            if (offset == 0)
            {
                // Words move upward, so copying starts at the top; otherwise a word would be
                // overwritten before it was moved.
                for (int j = number.Length - 1; j >= 0; j--)
                {
                    number.Data[j + words] = number.Data[j];
                }
                for (int j = words - 1; j >= 0; j--)
                {
                    number.Data[j] = 0u;
                }
                number.Length += words;
            }
            else
            {
                // The new top word holds the offset bits pushed out of the old top word. It counts
                // toward Length only when it is non-zero.
                number.Data[number.Length + words] = (number.Data[number.Length - 1] >> 32 - offset);
                for (int j = number.Length - 1; j >= 1; j--)
                {
                    number.Data[j + words] = (number.Data[j] << offset | number.Data[j - 1] >> 32 - offset);
                }
                number.Data[words] = number.Data[0] << offset;
                for (int j = words - 1; j >= 0; j--)
                {
                    number.Data[j] = 0u;
                }
                if (number.Data[number.Length + words] != 0u)
                {
                    number.Length = number.Length + words + 1;
                }
                else
                {
                    number.Length += words;
                }
            }
        }

        /// <summary>
        /// Writes number shifted left by bits into result, one bit at a time. A copy of number is
        /// shifted right until it is zero, and each extracted bit i is ORed into bit i + bits of
        /// result, so number itself is left unchanged.
        /// </summary>
        public static void ShiftLeft(BigNumber number, int bits, BigNumber result)
        {
            int words = bits >> 5;
            int offset = bits % 32;
            if (words + number.Length + 1 > BigNumber.MaxLength)
            {
                throw new CryptographicException(BigNumber.TooLargeMessage);
            }
            // A separate copy is needed because the loop destroys its operand with ShiftRightOne.
            BigNumber remaining = new BigNumber();
            BigNumber.Copy(ref remaining, number);
            // Clears every word the result can reach, because bits are only ever ORed in.
            for (uint i = 0u; i < words + number.Length + 1; i++)
            {
                result.Data[i] = 0u;
            }
            for (uint i = 0u; !BigNumber.IsZero(remaining); i++)
            {
                int bit = (int)remaining.Data[0] & 1;
                // index counts from 1 so that a wrap into the next word can be added before one is
                // subtracted. Example with bits = 40 (words 1, offset 8): source bit 30 gives
                // position 38, which wraps to 6 with index 3, so bit 6 of Data[2] is set; that is
                // absolute bit 70 = 30 + 40.
                uint index = (uint)((i >> 5) + words + 1);
                int position = (int)(i % 32u) + offset;
                if (position >= 32)
                {
                    position -= 32;
                    index += 1u;
                }
                result.Data[index - 1u] = (result.Data[index - 1u] | (uint)(bit << position));
                BigNumber.ShiftRightOne(remaining);
            }
            // The upper bound words + Length + 1 may leave a zero top word, which Normalize trims.
            result.Length = number.Length + words + 1;
            BigNumber.Normalize(result);
        }

        /// <summary>
        /// Halves the number in place. Data[Length] is zeroed first so that the top word shifts in
        /// a zero bit from above.
        /// </summary>
        public static void ShiftRightOne(BigNumber number)
        {
            if (number.Length > BigNumber.MaxLength)
            {
                throw new CryptographicException(BigNumber.TooLargeMessage);
            }
            number.Data[number.Length] = 0u;
            for (int i = 0; i < number.Length; i++)
            {
                number.Data[i] = (number.Data[i] >> 1 | number.Data[i + 1] << 31);
            }
            // A one-bit shift can empty only the top word, so at most one word is dropped and the
            // last word is kept.
            if (number.Data[number.Length - 1] == 0u && number.Length > 1)
            {
                number.Length--;
            }
        }

        /// <summary>
        /// A shift by Length words or more yields zero.
        /// </summary>
        public static void ShiftRight(BigNumber number, int bits)
        {
            if (bits == 0)
            {
                return;
            }
            if (number.Length > BigNumber.MaxLength)
            {
                throw new CryptographicException(BigNumber.TooLargeMessage);
            }
            // Splits the shift into whole words and a bit offset; bits = 40 gives one word and 8
            // bits.
            int words = bits >> 5;
            int offset = bits & 31;
            if (words >= number.Length)
            {
                number.Length = 1;
                number.Data[0] = 0u;
                return;
            }
            if (offset == 0)
            {
                for (int j = 0; j < number.Length - words; j++)
                {
                    number.Data[j] = number.Data[j + words];
                }
                number.Length -= words;
            }
            else
            {
                // Each new word takes its high bits from the low bits of the next higher source
                // word and its low bits from the current source word. With offset 8, Data[j] =
                // Data[j + words + 1] << 24 | Data[j + words] >> 8.
                for (int j = 0; j < number.Length - words - 1; j++)
                {
                    number.Data[j] = (number.Data[j + words + 1] << 32 - offset | number.Data[j + words] >> offset);
                }
                // The old top word has nothing above it, so it is shifted alone. If that leaves it
                // zero, Length drops by one more word, keeping at least one word.
                number.Data[number.Length - words - 1] = number.Data[number.Length - 1] >> offset;
                if (number.Data[number.Length - words - 1] == 0u && number.Length - words > 1)
                {
                    number.Length = number.Length - words - 1;
                }
                else
                {
                    number.Length -= words;
                }
            }
        }

        /// <summary>
        /// Adds one unsigned word to the magnitude and writes the sum into result, leaving the sign
        /// flag alone. result.Length starts equal to number.Length and grows by one only when the
        /// carry runs past the top word.
        /// </summary>
        public static void AddWord(BigNumber number, uint value, BigNumber result)
        {
            if (number.Length > BigNumber.MaxLength)
            {
                throw new CryptographicException(BigNumber.TooLargeMessage);
            }
            result.Length = number.Length;
            if (number.Length == 0)
            {
                return;
            }
            // Fast path: word 0 cannot overflow, so the other words are copied unchanged. The test
            // is done in ulong so that the bound itself cannot wrap.
            if ((ulong)number.Data[0] <= (4294967295uL - (ulong)value))
            {
                result.Data[0] = number.Data[0] + value;
                for (int i = 1; i < number.Length; i++)
                {
                    result.Data[i] = number.Data[i];
                }
                return;
            }
            // Word 0 wraps. The carry turns each following all-ones word into zero until it
            // reaches a word that can absorb it.
            result.Data[0] = number.Data[0] + value;
            int j;
            for (j = 1; j < number.Length && number.Data[j] == uint.MaxValue; j++)
            {
                result.Data[j] = 0u;
            }
            if (j < number.Length)
            {
                result.Data[j] = number.Data[j] + 1u;
                for (j++; j < number.Length; j++)
                {
                    result.Data[j] = number.Data[j];
                }
                return;
            }
            // Every word was all ones, so a new top word of 1 is added: {0xFFFFFFFF, 0xFFFFFFFF} +
            // 1 gives {0, 0, 1} with Length 3.
            if (result.Length >= BigNumber.MaxLength)
            {
                throw new CryptographicException(BigNumber.TooLargeMessage);
            }
            result.Data[j] = 1u;
            result.Length++;
        }

        public static void Add(BigNumber left, BigNumber right, BigNumber result)
        {
            if (left.Length > BigNumber.MaxLength || right.Length > BigNumber.MaxLength)
            {
                throw new CryptographicException(BigNumber.TooLargeMessage);
            }
            // right is treated as positive for a moment so that Subtract computes left - |right|.
            // Its flag is then restored, unless right is also the result, whose sign Subtract has
            // just set.
            if (left.IsPositive && !right.IsPositive) // left >= 0, right < 0
            {
                right.IsPositive = true;
                BigNumber.Subtract(left, right, result);
                if (right != result)
                {
                    right.IsPositive = false;
                }
            }
            else if (!left.IsPositive && right.IsPositive) // left < 0, right >= 0
            {
                // The mirror case computes right - |left|, then restores left's flag unless left
                // is also the result.
                left.IsPositive = true;
                BigNumber.Subtract(right, left, result);
                if (left != result)
                {
                    left.IsPositive = false;
                }
            }
            else // same sign
            {
                // AddMagnitude needs its first operand to have at least as many words as the
                // second.
                BigNumber storage = result;
                if (left.Length < right.Length)
                {
                    BigNumber.AddMagnitude(right, left, storage);
                    return;
                }
                BigNumber.AddMagnitude(left, right, storage);
            }
        }

        /// <summary>
        /// Adds magnitudes word by word using a 64-bit accumulator whose upper half carries into
        /// the next word, and needs longer.Length &gt;= shorter.Length. Callers pass operands of
        /// the same sign, and the result is negative only when both are negative.
        /// </summary>
        private static void AddMagnitude(BigNumber longer, BigNumber shorter, BigNumber result)
        {
            bool negative = !longer.IsPositive && !shorter.IsPositive;
            result.IsPositive = true;
            uint[] longerData = longer.Data;
            uint[] shorterData = shorter.Data;
            uint[] resultData = result.Data;
            int longerLength = longer.Length;
            int shorterLength = shorter.Length;
            long sum = 0L;
            int i;
            for (i = 0; i < shorterLength; i++)
            {
                // Each sum is at most 2 * (2^32 - 1) + 1, so it fits in a long and sum >> 32 is 0
                // or 1.
                sum = (longerData[i] & BigNumber.WordMask) + (shorterData[i] & BigNumber.WordMask) + (sum >> 32);
                resultData[i] = (uint)sum;
            }
            bool carry = sum >> 32 != 0L;
            // Past the end of the shorter operand only the carry remains. A word that wraps to 0
            // passes the carry on.
            for (; i < longerLength && carry; i++)
            {
                carry = ((resultData[i] = longerData[i] + 1u) == 0u);
            }
            for (; i < longerLength; i++)
            {
                resultData[i] = longerData[i];
            }
            // A carry out of the top word becomes a new word of 1; for example {0xFFFFFFFF} + {1}
            // gives {0, 1}.
            if (carry)
            {
                result.Data[longerLength] = 1u;
                result.Length = longerLength + 1;
            }
            else
            {
                result.Length = longerLength;
            }
            if (negative)
            {
                result.IsPositive = false;
            }
        }

        /// <summary>
        /// Reduces signed subtraction to the non-negative case: (-a) - b becomes -(a + b), a - (-b)
        /// becomes a + b, and (-a) - (-b) becomes b - a. Operand flags are flipped for the inner
        /// call and restored afterwards. The result's sign is set last, or kept, when the result is
        /// also an operand.
        /// </summary>
        public static void Subtract(BigNumber left, BigNumber right, BigNumber result)
        {
            if (!left.IsPositive && right.IsPositive) // left < 0, right >= 0
            {
                left.IsPositive = true;
                BigNumber.Add(left, right, result);
                left.IsPositive = false;
                result.IsPositive = false;
                return;
            }
            if (left.IsPositive && !right.IsPositive) // left >= 0, right < 0
            {
                right.IsPositive = true;
                BigNumber.Add(left, right, result);
                right.IsPositive = false;
                result.IsPositive = true;
                return;
            }
            if (!left.IsPositive && !right.IsPositive) // both negative
            {
                left.IsPositive = true;
                right.IsPositive = true;
                BigNumber.Subtract(right, left, result);
                if (right != result)
                {
                    right.IsPositive = false;
                }
                if (left != result)
                {
                    left.IsPositive = false;
                }
                return;
            }
            // With both operands non-negative, the smaller magnitude is subtracted from the larger
            // and the result is marked negative when right was larger. For example, 3 - 5 gives
            // magnitude 2 with IsPositive false.
            if (BigNumber.GreaterThan(right, left))
            {
                BigNumber.SubtractMagnitude(right, left, result);
                result.IsPositive = false;
            }
            else
            {
                BigNumber.SubtractMagnitude(left, right, result);
            }
        }

        /// <summary>
        /// Subtracts magnitudes and requires larger &gt;= smaller in value. Equal operands go
        /// straight to zero.
        /// </summary>
        private static void SubtractMagnitude(BigNumber larger, BigNumber smaller, BigNumber result)
        {
            if (BigNumber.Equal(larger, smaller))
            {
                BigNumber.SetZero(result);
                return;
            }
            int largerLength = larger.Length;
            int smallerLength = smaller.Length;
            uint[] resultData = result.Data;
            uint[] largerData = larger.Data;
            uint[] smallerData = smaller.Data;
            long difference = 0L;
            int i;
            for (i = 0; i < smallerLength; i++)
            {
                // difference >> 32 is an arithmetic shift: it is -1 after a word went negative and
                // 0 otherwise, so it serves as the borrow. For 0 - 1 the word becomes 0xFFFFFFFF
                // and the next word receives -1.
                difference = (largerData[i] & BigNumber.WordMask) - (smallerData[i] & BigNumber.WordMask) + (difference >> 32);
                resultData[i] = (uint)difference;
            }
            bool borrow = difference >> 32 != 0L;
            for (; i < largerLength && borrow; i++)
            {
                // The borrow continues only while the minuend word was 0 and wrapped to
                // 0xFFFFFFFF.
                borrow = ((resultData[i] = largerData[i] - 1u) == uint.MaxValue);
            }
            for (; i < largerLength; i++)
            {
                resultData[i] = largerData[i];
            }
            // Starts from the larger operand's length and trims the zero top words that
            // cancellation leaves, keeping at least one word.
            result.Length = largerLength;
            while (result.Data[result.Length - 1] == 0u && result.Length > 1)
            {
                result.Length--;
            }
            result.IsPositive = true;
        }

        /// <summary>
        /// Schoolbook multiplication of magnitudes. The first pass writes word 0 of left times
        /// every word of right, and each later pass i adds word i of left times right into result
        /// starting at word i. result must be a different object from both operands, because its
        /// words are overwritten while the operands are still being read. The result is negative
        /// when the operand signs differ.
        /// </summary>
        public static void Multiply(BigNumber left, BigNumber right, ref BigNumber result)
        {
            if (left.Length > BigNumber.MaxLength || right.Length > BigNumber.MaxLength)
            {
                throw new CryptographicException(BigNumber.TooLargeMessage);
            }
            if (BigNumber.IsZero(left) || BigNumber.IsZero(right))
            {
                BigNumber.SetZero(result);
                return;
            }
            long carry = 0L;
            int leftLength = left.Length;
            int rightLength = right.Length;
            uint[] leftData = left.Data;
            uint[] rightData = right.Data;
            uint[] resultData = result.Data;
            int index = 0;
            for (int j = 0; j < rightLength; j++)
            {
                long product = (rightData[j] & BigNumber.WordMask) * (leftData[0] & BigNumber.WordMask) + carry;
                resultData[index++] = (uint)product;
                carry = product >> 32 & BigNumber.WordMask;
            }
            resultData[index] = (uint)carry;
            for (int i = 1; i < leftLength; i++)
            {
                carry = 0L;
                index = i;
                for (int j = 0; j < rightLength; j++)
                {
                    // This sum can reach (2^32 - 1)^2 + 2 * (2^32 - 1) = 2^64 - 1, which is beyond
                    // the range of long. It wraps to a negative value with the same bit pattern,
                    // so the cast and the masked shift still extract the correct low and high
                    // words.
                    long product = (rightData[j] & BigNumber.WordMask) * (leftData[i] & BigNumber.WordMask) + (resultData[index] & BigNumber.WordMask) + carry;
                    resultData[index++] = (uint)product;
                    carry = product >> 32 & BigNumber.WordMask;
                }
                // No earlier pass has written the slot rightLength + i, so the final carry of pass
                // i is stored there rather than added.
                resultData[rightLength + i] = (uint)carry;
            }
            // A product of m words and n words fits in m + n words; Normalize trims a zero top
            // word.
            result.Length = leftLength + rightLength;
            if (left.IsPositive != right.IsPositive)
            {
                result.IsPositive = false;
            }
            else
            {
                result.IsPositive = true;
            }
            BigNumber.Normalize(result);
        }

        /// <summary>
        /// Lowers Length past zero top words, stopping at one word. Words above Length are left as
        /// they are.
        /// </summary>
        public static void Normalize(BigNumber number)
        {
            if (number.Length > BigNumber.MaxLength)
            {
                throw new CryptographicException(BigNumber.TooLargeMessage);
            }
            int length;
            for (length = number.Length - 1; length > 0 && number.Data[length] == 0u; length--)
            {
            }
            number.Length = length + 1;
        }

        /// <summary>
        /// Exchanges the numbers held in two one-element arrays. The arrays act as swappable slots,
        /// so callers can alternate between a working value and a scratch value without copying
        /// MaxLength words.
        /// </summary>
        public static void Swap(BigNumber[] first, BigNumber[] second)
        {
            BigNumber temp = first[0];
            first[0] = second[0];
            second[0] = temp;
        }

        /// <summary>
        /// Zero is detected by scanning the words, so it is recognised even when Length was not
        /// trimmed. The sign flag is ignored.
        /// </summary>
        public static bool IsZero(BigNumber number)
        {
            if (number.Length < 1 || (number.Length == 1 && number.Data[0] == 0u))
            {
                return true;
            }
            for (int i = 0; i < number.Length; i++)
            {
                if (number.Data[i] != 0u)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Counterpart of GetBit that counts positions from 0: position 0 is bit 0 of Data[0], and
        /// negative positions report false.
        /// </summary>
        public static bool TestBit(BigNumber number, int position)
        {
            if (position < 0)
            {
                return false;
            }
            return ((long)number.Data[position >> 5] & 1 << (position & 31)) != 0L;
        }

        /// <summary>
        /// Compares magnitudes only, ignoring sign, and assumes both numbers are trimmed so that
        /// more words means a larger value. With equal lengths it scans down from the top word to
        /// the first word that differs, or to word 0. For example, {5, 2} against {9, 2} compares 5
        /// with 9 and returns false.
        /// </summary>
        public static bool GreaterThan(BigNumber left, BigNumber right)
        {
            int leftLength = left.Length;
            int rightLength = right.Length;
            if (leftLength == rightLength)
            {
                int i;
                for (i = leftLength - 1; i > 0 && left.Data[i] == right.Data[i]; i--)
                {
                }
                return left.Data[i] > right.Data[i];
            }
            return leftLength > rightLength;
        }

        /// <summary>
        /// Lengths must match. Different sign flags make the numbers unequal unless both are zero,
        /// so a zero flagged negative still equals zero.
        /// </summary>
        public static bool Equal(BigNumber left, BigNumber right)
        {
            if (left.Length != right.Length)
            {
                return false;
            }
            if (left.IsPositive != right.IsPositive && (!BigNumber.IsZero(left) || !BigNumber.IsZero(right)))
            {
                return false;
            }
            for (int i = 0; i < left.Length; i++)
            {
                if (left.Data[i] != right.Data[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Checks only the low bit of word 0.
        /// </summary>
        public static bool IsEven(BigNumber number)
        {
            return (number.Data[0] & 1u) == 0u;
        }

        /// <summary>
        /// Clears every word by copying from Zero and sets Length to 1. IsPositive is left
        /// unchanged.
        /// </summary>
        public static void SetZero(BigNumber number)
        {
            Array.Copy(BigNumber.Zero.Data, 0, number.Data, 0, (int)BigNumber.MaxLength);
            number.Length = 1;
        }

        /// <summary>
        /// Copies all MaxLength words, not only the significant ones, along with length and sign.
        /// target must already be an allocated number, and the ref is not reassigned.
        /// </summary>
        public static void Copy(ref BigNumber target, BigNumber source)
        {
            Array.Copy(source.Data, 0, target.Data, 0, (int)BigNumber.MaxLength);
            target.Length = source.Length;
            target.IsPositive = source.IsPositive;
        }

        /// <summary>
        /// Returns 32 times the index of the top word examined, plus the bit width of that word.
        /// Length 2 with Data[1] = 5 gives 32 + 3 = 35, and a single zero word gives 0.
        /// </summary>
        public static int BitLength(BigNumber number)
        {
            int i;
            for (i = number.Length - 1; i > 1 && number.Data[i] == 0u; i--)
            {
            }
            uint top = number.Data[i];
            for (i <<= 5; top != 0u; top >>= 1)
            {
                i++;
            }
            return i;
        }

        /// <summary>
        /// Computes number mod modulus on magnitudes by binary long division. Each bit of number,
        /// from the top down, is shifted into result, and modulus is removed once result reaches
        /// it. Because result is below modulus before each shift, afterwards it is below twice the
        /// modulus, so one subtraction is enough. Example: 13 (binary 1101) mod 5 gives running
        /// remainders 1, 3, 6 - 5 = 1 and finally 3.
        /// </summary>
        public static void Mod(BigNumber number, BigNumber modulus, ref BigNumber result)
        {
            if (number.Length > BigNumber.MaxLength || modulus.Length > BigNumber.MaxLength || modulus.Length > BigNumber.MaxLength)
            {
                throw new CryptographicException(BigNumber.TooLargeMessage);
            }
            if (BigNumber.IsZero(modulus))
            {
                throw new CryptographicException(BigNumber.DivisionByZeroMessage);
            }
            BigNumber temp = new BigNumber();
            BigNumber.SetZero(result);
            for (int i = BigNumber.BitLength(number); i >= 1; i--)
            {
                BigNumber.ShiftLeftOne(result);
                result.Data[0] = (result.Data[0] | (uint)BigNumber.GetBit(number, i));
                if (BigNumber.GreaterThan(result, modulus))
                {
                    BigNumber.Subtract(result, modulus, temp);
                    BigNumber.Copy(ref result, temp);
                }
                else if (BigNumber.Equal(result, modulus))
                {
                    BigNumber.SetZero(result);
                }
            }
        }

        /// <summary>
        /// Computes value^exponent mod modulus by Montgomery multiplication with R = 2^(32 *
        /// modulus.Length). The modulus must be odd, because the Montgomery constant needs an
        /// inverse of its low word modulo 2^32; an even modulus returns with result untouched.
        /// value is padded in place with zero words up to the modulus length. The exponent is
        /// scanned from its top bit down.
        /// </summary>
        public static void ModPow(BigNumber value, BigNumber exponent, BigNumber modulus, ref BigNumber result)
        {
            if (value.Length > BigNumber.MaxLength || exponent.Length > BigNumber.MaxLength || modulus.Length > BigNumber.MaxLength)
            {
                throw new CryptographicException(BigNumber.TooLargeMessage);
            }
            if (BigNumber.IsZero(modulus))
            {
                throw new CryptographicException(BigNumber.DivisionByZeroMessage);
            }
            if (BigNumber.IsEven(modulus))
            {
                return;
            }
            BigNumber[] current = new BigNumber[1];
            BigNumber[] other = new BigNumber[1];
            BigNumber radix = new BigNumber();
            current[0] = new BigNumber();
            other[0] = new BigNumber();
            BigNumber montgomeryValue = new BigNumber();
            radix.Length = 2;
            radix.Data[0] = 0u;
            radix.Data[1] = 1u;
            // current[0] is a fresh one-word number, so it now holds only the low word of the
            // modulus, while radix holds 2^32.
            current[0].Data[0] = modulus.Data[0];
            // other[0] receives the inverse of the low word modulo 2^32. montgomeryValue serves
            // here only as the target for the unneeded gcd.
            BigNumber.BinaryExtendedGcd(current[0], radix, ref montgomeryValue, ref other[0]);
            // factor = 2^32 - inverse, the negated inverse modulo 2^32 that MontgomeryMultiply
            // uses to cancel the low word. For a low word of 3 the inverse is 0xAAAAAAAB and
            // factor is 0x55555555, since 3 * 0x55555555 = 0xFFFFFFFF, which is -1 modulo 2^32.
            uint factor = uint.MaxValue - other[0].Data[0] + 1u;
            int length = modulus.Length;
            // radix becomes R: a single 1 in word length, with length zero words below it.
            radix.Length = length + 1;
            radix.Data[radix.Length - 1] = 1u;
            for (int i = 0; i < length; i++)
            {
                radix.Data[i] = 0u;
            }
            for (int i = value.Length; i < length; i++)
            {
                value.Data[i] = 0u;
            }
            // These steps give montgomeryValue = (R mod modulus) * value mod modulus, which is the
            // Montgomery form of value.
            BigNumber.Mod(radix, modulus, ref current[0]);
            BigNumber.Multiply(current[0], value, ref other[0]);
            BigNumber.Mod(other[0], modulus, ref montgomeryValue);
            // Pads to exactly length words, because MontgomeryMultiply reads that many words of
            // each operand.
            for (int i = montgomeryValue.Length; i < length; i++)
            {
                montgomeryValue.Data[i] = 0u;
            }
            montgomeryValue.Length = length;
            BigNumber.Copy(ref current[0], montgomeryValue);
            // Starting from the Montgomery form of value uses up the top bit of the exponent, so i
            // covers the rest, from BitLength - 1 down to 1. Each square lands in other[0]; a 1
            // bit multiplies it into current[0], and a 0 bit swaps the slots so that current[0]
            // again holds the latest value.
            for (int i = BigNumber.BitLength(exponent) - 1; i >= 1; i--)
            {
                BigNumber.MontgomeryMultiply(current[0], current[0], modulus, factor, length, ref other[0]);
                if (BigNumber.GetBit(exponent, i) == 1)
                {
                    BigNumber.MontgomeryMultiply(other[0], montgomeryValue, modulus, factor, length, ref current[0]);
                }
                else
                {
                    BigNumber.Swap(current, other);
                }
            }
            // Multiplying by a plain 1 divides by R once more, which converts the result out of
            // Montgomery form.
            other[0].Length = 1;
            other[0].Data[0] = 1u;
            for (int i = 1; i < length; i++)
            {
                other[0].Data[i] = 0u;
            }
            BigNumber.MontgomeryMultiply(current[0], other[0], modulus, factor, length, ref result);
            BigNumber.Normalize(result);
        }

        /// <summary>
        /// Binary extended Euclid. It removes common factors of two, then repeatedly halves u and v
        /// and subtracts the smaller from the larger, keeping termA * x + termB * y = u and termC *
        /// x + termD * y = v, where x and y are the modulus and value with the shared twos removed.
        /// When u reaches 0, gcd is factor * v and termD is the coefficient of value, so when the
        /// gcd is 1, termD is the inverse of value modulo modulus.
        /// </summary>
        public static void BinaryExtendedGcd(BigNumber value, BigNumber modulus, ref BigNumber gcd, ref BigNumber inverse)
        {
            if (modulus.Length > BigNumber.MaxLength || value.Length > BigNumber.MaxLength)
            {
                throw new CryptographicException(BigNumber.TooLargeMessage);
            }
            if (BigNumber.IsZero(modulus) || BigNumber.IsZero(value))
            {
                throw new CryptographicException(BigNumber.DivisionByZeroMessage);
            }
            BigNumber x = new BigNumber();
            BigNumber y = new BigNumber();
            BigNumber u = new BigNumber();
            BigNumber v = new BigNumber();
            BigNumber factorValue = new BigNumber();
            BigNumber inverseValue = new BigNumber();
            BigNumber[] temp = new BigNumber[1];
            BigNumber[] termA = new BigNumber[1];
            BigNumber[] termB = new BigNumber[1];
            BigNumber[] termC = new BigNumber[1];
            BigNumber[] termD = new BigNumber[1];
            BigNumber[] factor = new BigNumber[1];
            temp[0] = new BigNumber();
            termA[0] = new BigNumber();
            termB[0] = new BigNumber();
            termC[0] = new BigNumber();
            termD[0] = inverseValue;
            BigNumber.Copy(ref x, modulus);
            BigNumber.Copy(ref y, value);
            factor[0] = factorValue;
            factor[0].Length = 1;
            factor[0].Data[0] = 1u;
            // Shared factors of two are removed from both numbers and collected in factor, which
            // doubles once for each.
            while (BigNumber.IsEven(x) && BigNumber.IsEven(y))
            {
                BigNumber.ShiftRightOne(x);
                BigNumber.ShiftRightOne(y);
                BigNumber.ShiftLeftOne(factor[0]);
            }
            BigNumber.Copy(ref u, x);
            BigNumber.Copy(ref v, y);
            BigNumber.SetZero(termB[0]);
            BigNumber.SetZero(termC[0]);
            termD[0].Length = 1;
            termD[0].Data[0] = 1u;
            do
            {
                while (BigNumber.IsEven(u))
                {
                    BigNumber.ShiftRightOne(u);
                    // Halving u must keep termA * x + termB * y equal to u. When the coefficients
                    // are not both even, y is added to termA and x is subtracted from termB, which
                    // leaves that sum unchanged before the halving.
                    if (BigNumber.IsEven(termA[0]) && BigNumber.IsEven(termB[0]))
                    {
                        BigNumber.ShiftRightOne(termA[0]);
                        BigNumber.ShiftRightOne(termB[0]);
                    }
                    else
                    {
                        BigNumber.Add(termA[0], y, temp[0]);
                        BigNumber.Swap(termA, temp);
                        BigNumber.ShiftRightOne(termA[0]);
                        BigNumber.Subtract(termB[0], x, temp[0]);
                        BigNumber.Swap(termB, temp);
                        BigNumber.ShiftRightOne(termB[0]);
                    }
                }
                while (BigNumber.IsEven(v))
                {
                    BigNumber.ShiftRightOne(v);
                    if (BigNumber.IsEven(termC[0]) && BigNumber.IsEven(termD[0]))
                    {
                        BigNumber.ShiftRightOne(termC[0]);
                        BigNumber.ShiftRightOne(termD[0]);
                    }
                    else
                    {
                        BigNumber.Add(termC[0], y, temp[0]);
                        BigNumber.Swap(termC, temp);
                        BigNumber.ShiftRightOne(termC[0]);
                        BigNumber.Subtract(termD[0], x, temp[0]);
                        BigNumber.Swap(termD, temp);
                        BigNumber.ShiftRightOne(termD[0]);
                    }
                }
                // The larger of u and v is reduced by the smaller, with matching updates to the
                // coefficients. Ties go to u, so u reaches 0 and the loop ends.
                if (BigNumber.GreaterThan(u, v) || BigNumber.Equal(u, v))
                {
                    BigNumber.Subtract(u, v, u);
                    BigNumber.Subtract(termA[0], termC[0], temp[0]);
                    BigNumber.Swap(termA, temp);
                    BigNumber.Subtract(termB[0], termD[0], temp[0]);
                    BigNumber.Swap(termB, temp);
                }
                else
                {
                    BigNumber.Subtract(v, u, v);
                    BigNumber.Subtract(termC[0], termA[0], temp[0]);
                    BigNumber.Swap(termC, temp);
                    BigNumber.Subtract(termD[0], termB[0], temp[0]);
                    BigNumber.Swap(termD, temp);
                }
            }
            while (!BigNumber.IsZero(u));
            // gcd = factor * v. The swap leaves the product in factor[0], and factorValue follows
            // that slot.
            BigNumber.Multiply(factor[0], v, ref temp[0]);
            BigNumber.Swap(factor, temp);
            if (factor[0] != factorValue)
            {
                factorValue = factor[0];
            }
            // Adding modulus until termD is non-negative brings the inverse into the range
            // starting at zero.
            while (!termD[0].IsPositive)
            {
                BigNumber.Add(termD[0], modulus, temp[0]);
                BigNumber.Swap(temp, termD);
            }
            // The swaps may have moved termD into a different object from the one it started in,
            // so inverseValue is pointed at it again before copying out.
            if (inverseValue != termD[0])
            {
                inverseValue = termD[0];
            }
            BigNumber.Copy(ref gcd, factorValue);
            BigNumber.Copy(ref inverse, inverseValue);
        }

        /// <summary>
        /// Montgomery product: computes left * right * R^-1 mod modulus with R = 2^(32 * length),
        /// one word of left at a time. Each step adds word i of left times right, plus reduction
        /// times modulus, where factor makes reduction turn the low word of that sum to zero. The
        /// accumulator then moves down one word. Operands are read as exactly length words, and
        /// result uses length + 1 words during the loop.
        /// </summary>
        public static void MontgomeryMultiply(BigNumber left, BigNumber right, BigNumber modulus, uint factor, int length, ref BigNumber result)
        {
            if (left.Length > BigNumber.MaxLength || right.Length > BigNumber.MaxLength || modulus.Length > BigNumber.MaxLength || length >= BigNumber.MaxLength)
            {
                throw new CryptographicException(BigNumber.TooLargeMessage);
            }
            if (BigNumber.IsZero(modulus))
            {
                throw new CryptographicException(BigNumber.DivisionByZeroMessage);
            }
            for (int i = 0; i < length + 1; i++)
            {
                result.Data[i] = 0u;
            }
            uint rightLow = right.Data[0];
            for (int i = 0; i < length; i++)
            {
                uint word = left.Data[i];
                // uint arithmetic wraps modulo 2^32, so reduction = (t0 + a_i * b0) * factor makes
                // the low word of this step's sum zero.
                uint reduction = (result.Data[0] + word * rightLow) * factor;
                uint high = 0u;
                uint low = 0u;
                ulong product = (ulong)(word & 4294967295u) * (ulong)(right.Data[0] & 4294967295u);
                ulong reductionProduct = (ulong)(reduction & 4294967295u) * (ulong)(modulus.Data[0] & 4294967295u);
                // The choice of reduction makes the low 32 bits of this first sum zero, so only
                // its carry is kept and no word is stored.
                ulong sum = (product & 4294967295u) + (reductionProduct & 4294967295u) + (ulong)(result.Data[0] & 4294967295u) + (ulong)(low & 4294967295u);
                sum = (sum >> 32) + (product >> 32) + (reductionProduct >> 32) + (ulong)(high & 4294967295u);
                low = (uint)sum;
                high = (uint)(sum >> 32);
                for (int j = 1; j < length; j++)
                {
                    product = (ulong)(word & 4294967295u) * (ulong)(right.Data[j] & 4294967295u);
                    reductionProduct = (ulong)(reduction & 4294967295u) * (ulong)(modulus.Data[j] & 4294967295u);
                    sum = (product & 4294967295u) + (reductionProduct & 4294967295u) + (ulong)(result.Data[j] & 4294967295u) + (ulong)(low & 4294967295u);
                    // Word j of the sum is stored at j - 1, which moves the accumulator down one
                    // word for each outer step.
                    result.Data[j - 1] = (uint)sum;
                    // The carry can exceed 32 bits, so it is split into low and high halves for
                    // the next word.
                    sum = (sum >> 32) + (product >> 32) + (reductionProduct >> 32) + (ulong)(high & 4294967295u);
                    low = (uint)sum;
                    high = (uint)(sum >> 32);
                }
                // The top word Data[length] takes the remaining carry, and its overflow becomes
                // the new top word.
                sum = (ulong)(result.Data[length] & 4294967295u) + (ulong)(low & 4294967295u);
                result.Data[length - 1] = (uint)sum;
                sum = (sum >> 32) + (ulong)(high & 4294967295u);
                result.Data[length] = (uint)sum;
            }
            result.Length = length + 1;
            BigNumber.Normalize(result);
            // A single conditional subtraction brings a result larger than the modulus back below
            // it.
            if (BigNumber.GreaterThan(result, modulus))
            {
                BigNumber.Subtract(result, modulus, result);
            }
            // Length is set back to length so that the next Montgomery call reads exactly that
            // many words. The words between the trimmed length and length are zero at this point.
            result.Length = length;
        }

        /// <summary>
        /// Mask for the low 32 bits, used to widen words into long for carry arithmetic.
        /// </summary>
        public static long WordMask = 4294967295L;

        /// <summary>
        /// Capacity of every Data array in 32-bit words, 24,576 bits in all. The length checks
        /// throughout compare against it.
        /// </summary>
        public static short MaxLength = 768;

        public static string TooLargeMessage = "Number too large";

        public static string DivisionByZeroMessage = "Division by zero";

        /// <summary>
        /// Shared zero whose words are the source for clearing other numbers.
        /// </summary>
        public static BigNumber Zero = new BigNumber(0u);

        /// <summary>
        /// Shared one, which Increment adds.
        /// </summary>
        public static BigNumber One = new BigNumber(1u);

        /// <summary>
        /// Count of significant words in Data, lowest word first. Operations that trim keep it at
        /// one or more.
        /// </summary>
        public int Length;

        /// <summary>
        /// The magnitude as 32-bit words, least significant first. Words at or above Length are not
        /// part of the value.
        /// </summary>
        public uint[] Data;

        /// <summary>
        /// Sign flag kept apart from the magnitude; zero may carry either value.
        /// </summary>
        public bool IsPositive;
    }
}
