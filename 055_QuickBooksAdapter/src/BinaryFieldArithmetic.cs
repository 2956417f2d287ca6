/*
 * Provides fixed-width arithmetic on LargeNumber word arrays for two families of curve fields,
 * chosen by an integer curve selector. On the prime side, values are added, subtracted, halved and
 * inverted modulo a modulus. On the binary side, elements are polynomials whose sum is XOR and
 * whose products are folded back by XOR reductions. These field routines feed projective point
 * doubling and mixed-addition steps, driven bit by bit by ScalarMultiplyLadder (prime) and
 * LadderInversionStep (binary), which invert Z once at the end to return affine coordinates. A
 * point at infinity is marked by an X whose Length is zero, and most results are sized to
 * modulus.Length with caller-supplied scratch numbers overwritten.
 */
namespace QuickBooksAdapter
{
    /// <summary>
    /// All members are static and the only shared state is the read-only lookup table, so calls
    /// interact only through the LargeNumber arguments they are given.
    /// </summary>
    internal sealed class BinaryFieldArithmetic
    {
        /// <summary>
        /// Selector values for the curve argument. The five prime selectors pick a dedicated
        /// reduction in MultiplyDispatch, and any other value there falls back to a full remainder
        /// by the modulus.
        /// </summary>
        private const int PrimeCurve192 = 24833;
        private const int PrimeCurve224 = 24834;
        private const int PrimeCurve256 = 24835;
        private const int PrimeCurve384 = 24836;
        private const int PrimeCurve521 = 24837;
        /// <summary>
        /// Binary-field selectors are consumed only by ReduceDispatch. Passing one to
        /// MultiplyDispatch takes that method's generic remainder path.
        /// </summary>
        private const int BinaryCurve163 = 24838;
        private const int BinaryCurve233 = 24839;
        private const int BinaryCurve283 = 24840;
        private const int BinaryCurve409 = 24841;
        private const int BinaryCurve571 = 24842;

        /// <summary>
        /// Reduces a product of up to 12 words to 6 words. The low six words are kept, and the
        /// upper six words are added back in three folds, one pair of words at a time. The modulus
        /// is then subtracted while the sum is greater. result and term are scratch and are
        /// overwritten, and the reduced number is copied into value at the end.
        /// </summary>
        public static void MultiplyKaratsuba6(LargeNumber value, LargeNumber modulus, LargeNumber result, LargeNumber term)
        {
            // Zero-fills from the current Length through word 11, so a shorter product still reads
            // defined high words. value.Words must therefore hold at least 12 entries.
            for (int index = value.Length; index < 12; index++)
            {
                value.Words[index] = 0;
            }
            result.Words[0] = value.Words[0];
            result.Words[1] = value.Words[1];
            result.Words[2] = value.Words[2];
            result.Words[3] = value.Words[3];
            result.Words[4] = value.Words[4];
            result.Words[5] = value.Words[5];
            result.Length = 6;
            // First fold: words 6 and 7 are added at word offsets 0 and 2.
            term.Words[0] = value.Words[6];
            term.Words[1] = value.Words[7];
            term.Words[2] = value.Words[6];
            term.Words[3] = value.Words[7];
            term.Length = 4;
            LargeNumber.Add(result, term, result);
            // Second fold: words 8 and 9 are added at offsets 2 and 4. The two low words must be
            // cleared because term still holds the previous fold.
            term.Words[0] = 0;
            term.Words[1] = 0;
            term.Words[2] = value.Words[8];
            term.Words[3] = value.Words[9];
            term.Words[4] = value.Words[8];
            term.Words[5] = value.Words[9];
            term.Length = 6;
            LargeNumber.Add(result, term, result);
            // Third fold: words 10 and 11 are added at all three offsets 0, 2 and 4.
            term.Words[0] = value.Words[10];
            term.Words[1] = value.Words[11];
            term.Words[2] = value.Words[10];
            term.Words[3] = value.Words[11];
            term.Words[4] = value.Words[10];
            term.Words[5] = value.Words[11];
            term.Length = 6;
            LargeNumber.Add(result, term, result);
            // Trims leading zero words so IsGreater compares significant lengths. At least one
            // word is always kept, so a zero sum ends with Length 1.
            int top = result.Length - 1;
            while (top > 0 && result.Words[top] == 0) top--;
            result.Length = top + 1;
            // Repeated subtraction brings the folded sum down to no more than the modulus. The
            // number of passes depends on how far the three additions pushed it above.
            while (LargeNumber.IsGreater(result, modulus))
            {
                LargeNumber.Subtract(result, modulus, result);
            }
            LargeNumber.CopyFrom(ref value, result);
        }

        /// <summary>
        /// Reduces a product of up to 14 words to 7 words. The low seven words are kept, two
        /// shifted folds of the high words are added and two are subtracted, and the modulus is
        /// subtracted at the end while the result is greater. result and term are scratch, and the
        /// outcome is copied into value.
        /// </summary>
        public static void MultiplyKaratsuba7(LargeNumber value, LargeNumber modulus, LargeNumber result, LargeNumber term)
        {
            for (int index = value.Length; index < 14; index++)
            {
                value.Words[index] = 0;
            }
            // Both lengths are fixed at 7 for the additions. term.Length is trimmed only before
            // each subtraction.
            result.Length = 7;
            term.Length = 7;
            result.Words[0] = value.Words[0];
            result.Words[1] = value.Words[1];
            result.Words[2] = value.Words[2];
            result.Words[3] = value.Words[3];
            result.Words[4] = value.Words[4];
            result.Words[5] = value.Words[5];
            result.Words[6] = value.Words[6];
            // Adds high words 7 to 10 at word offset 3. The three low words are zero.
            term.Words[0] = 0;
            term.Words[1] = 0;
            term.Words[2] = 0;
            term.Words[3] = value.Words[7];
            term.Words[4] = value.Words[8];
            term.Words[5] = value.Words[9];
            term.Words[6] = value.Words[10];
            LargeNumber.Add(result, term, result);
            // Reuses the zeroed low three words and adds words 11 to 13 at offset 3. Word 6 is
            // cleared because it still held word 10.
            term.Words[3] = value.Words[11];
            term.Words[4] = value.Words[12];
            term.Words[5] = value.Words[13];
            term.Words[6] = 0;
            LargeNumber.Add(result, term, result);
            // First subtracted fold: high words 7 to 13 placed at offset 0.
            term.Words[0] = value.Words[7];
            term.Words[1] = value.Words[8];
            term.Words[2] = value.Words[9];
            term.Words[3] = value.Words[10];
            term.Words[4] = value.Words[11];
            term.Words[5] = value.Words[12];
            term.Words[6] = value.Words[13];
            // Trimming term lets IsGreater compare significant words rather than the fixed width
            // of 7.
            int top = term.Length - 1;
            while (top > 0 && term.Words[top] == 0) top--;
            term.Length = top + 1;
            // LargeNumber.Subtract is used on non-negative numbers, so when term exceeds the
            // running sum the modulus is added first. This keeps the sum congruent and the
            // difference non-negative. Example: with modulus 7, result 2 and term 5, the sum
            // becomes 9 and the difference 4, which is congruent to 2 - 5.
            if (LargeNumber.IsGreater(term, result))
            {
                LargeNumber.Add(result, modulus, result);
            }
            LargeNumber.Subtract(result, term, result);
            // Second subtracted fold: words 11 to 13 at offset 0 with the rest cleared. Only words
            // 0 to 2 are scanned when trimming, since the others are known to be zero.
            term.Words[0] = value.Words[11];
            term.Words[1] = value.Words[12];
            term.Words[2] = value.Words[13];
            term.Words[3] = 0;
            term.Words[4] = 0;
            term.Words[5] = 0;
            term.Words[6] = 0;
            top = 2;
            while (top > 0 && term.Words[top] == 0) top--;
            term.Length = top + 1;
            if (LargeNumber.IsGreater(term, result))
            {
                LargeNumber.Add(result, modulus, result);
            }
            LargeNumber.Subtract(result, term, result);
            // Final trim and repeated subtraction, as in the 6-word fold, before the copy back
            // into value.
            top = result.Length - 1;
            while (top > 0 && result.Words[top] == 0) top--;
            result.Length = top + 1;
            while (LargeNumber.IsGreater(result, modulus))
            {
                LargeNumber.Subtract(result, modulus, result);
            }
            LargeNumber.CopyFrom(ref value, result);
        }

        /// <summary>
        /// Reduces a product of up to 16 words to 8 words. Starting from the low half, it adds two
        /// terms twice each and two terms once, then subtracts four terms, each built from
        /// rearranged high words. Before every subtraction the modulus is added if the term would
        /// exceed the running sum, and at the end the modulus is subtracted while the result is
        /// greater.
        /// </summary>
        public static void MultiplyKaratsuba8(LargeNumber value, LargeNumber modulus, LargeNumber result, LargeNumber term)
        {
            for (int index = value.Length; index < 16; index++)
            {
                value.Words[index] = 0;
            }
            result.Length = 8;
            term.Length = 8;
            result.Words[0] = value.Words[0];
            result.Words[1] = value.Words[1];
            result.Words[2] = value.Words[2];
            result.Words[3] = value.Words[3];
            result.Words[4] = value.Words[4];
            result.Words[5] = value.Words[5];
            result.Words[6] = value.Words[6];
            result.Words[7] = value.Words[7];
            term.Words[0] = 0;
            term.Words[1] = 0;
            term.Words[2] = 0;
            term.Words[3] = value.Words[11];
            term.Words[4] = value.Words[12];
            term.Words[5] = value.Words[13];
            term.Words[6] = value.Words[14];
            term.Words[7] = value.Words[15];
            // The same term is added twice, contributing twice its value. The next block does the
            // same with a term shifted by one word.
            LargeNumber.Add(result, term, result);
            LargeNumber.Add(result, term, result);
            term.Words[0] = 0;
            term.Words[1] = 0;
            term.Words[2] = 0;
            term.Words[3] = value.Words[12];
            term.Words[4] = value.Words[13];
            term.Words[5] = value.Words[14];
            term.Words[6] = value.Words[15];
            term.Words[7] = 0;
            LargeNumber.Add(result, term, result);
            LargeNumber.Add(result, term, result);
            // These two terms are added once each. Because they are written in full, no words
            // carry over from the previous term.
            term.Words[0] = value.Words[8];
            term.Words[1] = value.Words[9];
            term.Words[2] = value.Words[10];
            term.Words[3] = 0;
            term.Words[4] = 0;
            term.Words[5] = 0;
            term.Words[6] = value.Words[14];
            term.Words[7] = value.Words[15];
            LargeNumber.Add(result, term, result);
            term.Words[0] = value.Words[9];
            term.Words[1] = value.Words[10];
            term.Words[2] = value.Words[11];
            term.Words[3] = value.Words[13];
            term.Words[4] = value.Words[14];
            term.Words[5] = value.Words[15];
            term.Words[6] = value.Words[13];
            term.Words[7] = value.Words[8];
            LargeNumber.Add(result, term, result);
            term.Words[0] = value.Words[11];
            term.Words[1] = value.Words[12];
            term.Words[2] = value.Words[13];
            term.Words[3] = 0;
            term.Words[4] = 0;
            term.Words[5] = 0;
            term.Words[6] = value.Words[8];
            term.Words[7] = value.Words[10];
            // Each subtracted term is trimmed from word 7 down, so IsGreater sees its real size
            // when deciding whether the modulus must be added first.
            int top = 7;
            while (top > 0 && term.Words[top] == 0) top--;
            term.Length = top + 1;
            if (LargeNumber.IsGreater(term, result))
            {
                LargeNumber.Add(result, modulus, result);
            }
            LargeNumber.Subtract(result, term, result);
            term.Words[0] = value.Words[12];
            term.Words[1] = value.Words[13];
            term.Words[2] = value.Words[14];
            term.Words[3] = value.Words[15];
            term.Words[4] = 0;
            term.Words[5] = 0;
            term.Words[6] = value.Words[9];
            term.Words[7] = value.Words[11];
            top = 7;
            while (top > 0 && term.Words[top] == 0) top--;
            term.Length = top + 1;
            if (LargeNumber.IsGreater(term, result))
            {
                LargeNumber.Add(result, modulus, result);
            }
            LargeNumber.Subtract(result, term, result);
            term.Words[0] = value.Words[13];
            term.Words[1] = value.Words[14];
            term.Words[2] = value.Words[15];
            term.Words[3] = value.Words[8];
            term.Words[4] = value.Words[9];
            term.Words[5] = value.Words[10];
            term.Words[6] = 0;
            term.Words[7] = value.Words[12];
            top = 7;
            while (top > 0 && term.Words[top] == 0) top--;
            term.Length = top + 1;
            if (LargeNumber.IsGreater(term, result))
            {
                LargeNumber.Add(result, modulus, result);
            }
            LargeNumber.Subtract(result, term, result);
            term.Words[0] = value.Words[14];
            term.Words[1] = value.Words[15];
            term.Words[2] = 0;
            term.Words[3] = value.Words[9];
            term.Words[4] = value.Words[10];
            term.Words[5] = value.Words[11];
            term.Words[6] = 0;
            term.Words[7] = value.Words[13];
            top = 7;
            while (top > 0 && term.Words[top] == 0) top--;
            term.Length = top + 1;
            if (LargeNumber.IsGreater(term, result))
            {
                LargeNumber.Add(result, modulus, result);
            }
            LargeNumber.Subtract(result, term, result);
            // Final trim and repeated subtraction bring the result to no more than the modulus
            // before it is copied into value.
            top = result.Length - 1;
            while (top > 0 && result.Words[top] == 0) top--;
            result.Length = top + 1;
            while (LargeNumber.IsGreater(result, modulus))
            {
                LargeNumber.Subtract(result, modulus, result);
            }
            LargeNumber.CopyFrom(ref value, result);
        }

        /// <summary>
        /// Reduces a product of up to 24 words to 12 words in the same add-then-subtract pattern.
        /// The low twelve words are kept, six folds of the high words are added (the first one
        /// twice), three are subtracted with the modulus added first when needed, and the modulus
        /// is subtracted at the end while the result is greater.
        /// </summary>
        public static void MultiplyKaratsuba12(LargeNumber value, LargeNumber modulus, LargeNumber result, LargeNumber term)
        {
            for (int index = value.Length; index < 24; index++)
            {
                value.Words[index] = 0;
            }
            // term.Length stays 12 for all the additions. It is only trimmed before the three
            // subtractions.
            result.Length = 12;
            term.Length = 12;
            result.Words[0] = value.Words[0];
            result.Words[1] = value.Words[1];
            result.Words[2] = value.Words[2];
            result.Words[3] = value.Words[3];
            result.Words[4] = value.Words[4];
            result.Words[5] = value.Words[5];
            result.Words[6] = value.Words[6];
            result.Words[7] = value.Words[7];
            result.Words[8] = value.Words[8];
            result.Words[9] = value.Words[9];
            result.Words[10] = value.Words[10];
            result.Words[11] = value.Words[11];
            term.Words[0] = 0;
            term.Words[1] = 0;
            term.Words[2] = 0;
            term.Words[3] = 0;
            term.Words[4] = value.Words[21];
            term.Words[5] = value.Words[22];
            term.Words[6] = value.Words[23];
            term.Words[7] = 0;
            term.Words[8] = 0;
            term.Words[9] = 0;
            term.Words[10] = 0;
            term.Words[11] = 0;
            // Words 21 to 23 placed at offset 4 are added twice.
            LargeNumber.Add(result, term, result);
            LargeNumber.Add(result, term, result);
            term.Words[0] = value.Words[12];
            term.Words[1] = value.Words[13];
            term.Words[2] = value.Words[14];
            term.Words[3] = value.Words[15];
            term.Words[4] = value.Words[16];
            term.Words[5] = value.Words[17];
            term.Words[6] = value.Words[18];
            term.Words[7] = value.Words[19];
            term.Words[8] = value.Words[20];
            term.Words[9] = value.Words[21];
            term.Words[10] = value.Words[22];
            term.Words[11] = value.Words[23];
            LargeNumber.Add(result, term, result);
            term.Words[0] = value.Words[21];
            term.Words[1] = value.Words[22];
            term.Words[2] = value.Words[23];
            term.Words[3] = value.Words[12];
            term.Words[4] = value.Words[13];
            term.Words[5] = value.Words[14];
            term.Words[6] = value.Words[15];
            term.Words[7] = value.Words[16];
            term.Words[8] = value.Words[17];
            term.Words[9] = value.Words[18];
            term.Words[10] = value.Words[19];
            term.Words[11] = value.Words[20];
            LargeNumber.Add(result, term, result);
            term.Words[0] = 0;
            term.Words[1] = value.Words[23];
            term.Words[2] = 0;
            term.Words[3] = value.Words[20];
            term.Words[4] = value.Words[12];
            term.Words[5] = value.Words[13];
            term.Words[6] = value.Words[14];
            term.Words[7] = value.Words[15];
            term.Words[8] = value.Words[16];
            term.Words[9] = value.Words[17];
            term.Words[10] = value.Words[18];
            term.Words[11] = value.Words[19];
            LargeNumber.Add(result, term, result);
            // Only some words are rewritten in this block. Words 0 and 2 keep the zeros from the
            // previous term, so the result depends on the order of these assignment blocks.
            term.Words[1] = 0;
            term.Words[3] = 0;
            term.Words[4] = value.Words[20];
            term.Words[5] = value.Words[21];
            term.Words[6] = value.Words[22];
            term.Words[7] = value.Words[23];
            term.Words[8] = 0;
            term.Words[9] = 0;
            term.Words[10] = 0;
            term.Words[11] = 0;
            LargeNumber.Add(result, term, result);
            // Words 1 and 2 keep the zeros left by the block above. Only words 0 and 3 to 11 are
            // set here.
            term.Words[0] = value.Words[20];
            term.Words[3] = value.Words[21];
            term.Words[4] = value.Words[22];
            term.Words[5] = value.Words[23];
            term.Words[6] = 0;
            term.Words[7] = 0;
            term.Words[8] = 0;
            term.Words[9] = 0;
            term.Words[10] = 0;
            term.Words[11] = 0;
            LargeNumber.Add(result, term, result);
            term.Words[0] = value.Words[23];
            term.Words[1] = value.Words[12];
            term.Words[2] = value.Words[13];
            term.Words[3] = value.Words[14];
            term.Words[4] = value.Words[15];
            term.Words[5] = value.Words[16];
            term.Words[6] = value.Words[17];
            term.Words[7] = value.Words[18];
            term.Words[8] = value.Words[19];
            term.Words[9] = value.Words[20];
            term.Words[10] = value.Words[21];
            term.Words[11] = value.Words[22];
            // First subtracted term: word 23 at offset 0, followed by words 12 to 22.
            int top = 11;
            while (top > 0 && term.Words[top] == 0) top--;
            term.Length = top + 1;
            if (LargeNumber.IsGreater(term, result))
            {
                LargeNumber.Add(result, modulus, result);
            }
            LargeNumber.Subtract(result, term, result);
            term.Words[0] = 0;
            term.Words[1] = value.Words[20];
            term.Words[2] = value.Words[21];
            term.Words[3] = value.Words[22];
            term.Words[4] = value.Words[23];
            term.Words[5] = 0;
            term.Words[6] = 0;
            term.Words[7] = 0;
            term.Words[8] = 0;
            term.Words[9] = 0;
            term.Words[10] = 0;
            term.Words[11] = 0;
            top = 11;
            while (top > 0 && term.Words[top] == 0) top--;
            term.Length = top + 1;
            if (LargeNumber.IsGreater(term, result))
            {
                LargeNumber.Add(result, modulus, result);
            }
            LargeNumber.Subtract(result, term, result);
            // Word 0 keeps the zero set before the previous subtraction. Word 23 appears at both
            // offsets 3 and 4.
            term.Words[1] = 0;
            term.Words[2] = 0;
            term.Words[3] = value.Words[23];
            term.Words[4] = value.Words[23];
            term.Words[5] = 0;
            term.Words[6] = 0;
            term.Words[7] = 0;
            term.Words[8] = 0;
            term.Words[9] = 0;
            term.Words[10] = 0;
            term.Words[11] = 0;
            top = 11;
            while (top > 0 && term.Words[top] == 0) top--;
            term.Length = top + 1;
            if (LargeNumber.IsGreater(term, result))
            {
                LargeNumber.Add(result, modulus, result);
            }
            LargeNumber.Subtract(result, term, result);
            // Final trim and repeated subtraction, then the copy back into value.
            top = result.Length - 1;
            while (top > 0 && result.Words[top] == 0) top--;
            result.Length = top + 1;
            while (LargeNumber.IsGreater(result, modulus))
            {
                LargeNumber.Subtract(result, modulus, result);
            }
            LargeNumber.CopyFrom(ref value, result);
        }

        /// <summary>
        /// Reduces a product of up to 34 words to 17 words by splitting it at bit 16·32 + 9 = 521.
        /// The bits above the split are shifted down into high and added to the low 521 bits, after
        /// which the modulus is subtracted while the sum is greater. Unlike the fold routines, this
        /// works in place in value, and high is overwritten.
        /// </summary>
        public static void ReduceWideProduct17(LargeNumber value, LargeNumber modulus, LargeNumber high)
        {
            int index;
            // Zero-fills through word 34, because the shift loop reads value.Words[index + 17] up
            // to word 33.
            for (index = value.Length; index < 35; index++)
            {
                value.Words[index] = 0;
            }
            high.Length = 17;
            for (index = 0; index < 17; index++)
            {
                // Each high word joins bits 9 to 31 of one word with bits 0 to 8 of the next. For
                // index 0 that is bit 521 onward: the top 23 bits of word 16 and the low 9 bits of
                // word 17.
                high.Words[index] = value.Words[index + 16] >> 9 | value.Words[index + 17] << 23;
            }
            // Keeps the low 9 bits of word 16, leaving exactly 521 low bits once words 17 to 33
            // are cleared.
            value.Words[16] = value.Words[16] & 511;
            for (index = 17; index < 34; index++)
            {
                value.Words[index] = 0;
            }
            value.Length = 17;
            LargeNumber.Add(value, high, value);
            index = value.Length - 1;
            while (index > 0 && value.Words[index] == 0) index--;
            value.Length = index + 1;
            while (LargeNumber.IsGreater(value, modulus))
            {
                LargeNumber.Subtract(value, modulus, value);
            }
        }

        /// <summary>
        /// Reduces a binary polynomial of up to 11 words to 6 words by XOR. Each word from 10 down
        /// to 6 is folded into the words four to six places below it at fixed bit shifts. The
        /// excess bits of word 5 are then folded into words 0 and 1, leaving 5·32 + 3 = 163 bits.
        /// The loop must run from the top down, because folding word 10 changes word 6, which is
        /// folded later.
        /// </summary>
        public static void ReduceWords6(LargeNumber value)
        {
            for (int index = 10; index >= 6; index--)
            {
                uint word = value.Words[index];
                value.Words[index - 6] ^= word << 29;
                value.Words[index - 5] ^= word << 4 ^ word << 3 ^ word ^ word >> 3;
                value.Words[index - 4] ^= word >> 28 ^ word >> 29;
            }
            // Word 5 can gain bits from the loop, so its part above bit 2 is folded on its own
            // after the loop rather than inside it.
            uint top = value.Words[5] >> 3;
            value.Words[0] ^= top << 7 ^ top << 6 ^ top << 3 ^ top;
            value.Words[1] ^= top >> 25 ^ top >> 26;
            value.Words[5] &= 7;
            // Clears words from 6 up to the old Length so no high bits remain, then fixes the
            // width at 6.
            for (int index = 6; index < value.Length; index++)
            {
                value.Words[index] = 0;
            }
            value.Length = 6;
        }

        /// <summary>
        /// Same top-down XOR folding for an up-to-16-word polynomial. Words 15 to 8 each fold into
        /// four lower words, then word 7 above bit 8 is folded into words 0, 2 and 3, keeping 7·32
        /// + 9 = 233 bits in 8 words.
        /// </summary>
        public static void ReduceWords8(LargeNumber value)
        {
            for (int index = 15; index >= 8; index--)
            {
                uint word = value.Words[index];
                value.Words[index - 8] ^= word << 23;
                value.Words[index - 7] ^= word >> 9;
                value.Words[index - 5] ^= word << 1;
                value.Words[index - 4] ^= word >> 31;
            }
            // Bits above bit 8 of word 7 are taken out and folded back in before the mask keeps
            // the low 9 bits.
            uint top = value.Words[7] >> 9;
            value.Words[0] ^= top;
            value.Words[2] ^= top << 10;
            value.Words[3] ^= top >> 22;
            value.Words[7] &= 0x000001ff;
            for (int index = 8; index < value.Length; index++)
            {
                value.Words[index] = 0;
            }
            value.Length = 8;
        }

        /// <summary>
        /// Same folding for an up-to-18-word polynomial. Words 17 to 9 each fold into two lower
        /// words, then word 8 above bit 26 folds into word 0, keeping 8·32 + 27 = 283 bits in 9
        /// words.
        /// </summary>
        public static void ReduceWords9(LargeNumber value)
        {
            for (int index = 17; index >= 9; index--)
            {
                uint word = value.Words[index];
                value.Words[index - 9] ^= word << 5 ^ word << 10 ^ word << 12 ^ word << 17;
                value.Words[index - 8] ^= word >> 27 ^ word >> 22 ^ word >> 20 ^ word >> 15;
            }
            uint top = value.Words[8] >> 27;
            value.Words[0] ^= top ^ top << 5 ^ top << 7 ^ top << 12;
            value.Words[8] &= 0x07ffffff;
            for (int index = 9; index < value.Length; index++)
            {
                value.Words[index] = 0;
            }
            value.Length = 9;
        }

        /// <summary>
        /// Same folding for an up-to-26-word polynomial. Words 25 to 13 each fold into four lower
        /// words, then word 12 above bit 24 folds into words 0 and 2, keeping 12·32 + 25 = 409 bits
        /// in 13 words.
        /// </summary>
        public static void ReduceWords13(LargeNumber value)
        {
            for (int index = 25; index >= 13; index--)
            {
                uint word = value.Words[index];
                value.Words[index - 13] ^= word << 7;
                value.Words[index - 12] ^= word >> 25;
                value.Words[index - 11] ^= word << 30;
                value.Words[index - 10] ^= word >> 2;
            }
            uint top = value.Words[12] >> 25;
            value.Words[0] ^= top;
            value.Words[2] ^= top << 23;
            value.Words[12] &= 0x01ffffff;
            for (int index = 13; index < value.Length; index++)
            {
                value.Words[index] = 0;
            }
            value.Length = 13;
        }

        /// <summary>
        /// Same folding for an up-to-36-word polynomial. Words 35 to 18 each fold into two lower
        /// words, then word 17 above bit 26 folds into word 0, keeping 17·32 + 27 = 571 bits in 18
        /// words.
        /// </summary>
        public static void ReduceWords18(LargeNumber value)
        {
            for (int index = 35; index >= 18; index--)
            {
                uint word = value.Words[index];
                value.Words[index - 18] ^= word << 5 ^ word << 7 ^ word << 10 ^ word << 15;
                value.Words[index - 17] ^= word >> 27 ^ word >> 25 ^ word >> 22 ^ word >> 17;
            }
            uint top = value.Words[17] >> 27;
            value.Words[0] ^= top ^ top << 2 ^ top << 5 ^ top << 10;
            value.Words[17] &= 0x07ffffff;
            for (int index = 18; index < value.Length; index++)
            {
                value.Words[index] = 0;
            }
            value.Length = 18;
        }

        /// <summary>
        /// Sets value to zero at the modulus width. The modulus only supplies the word count.
        /// </summary>
        public static void ResizeToZero(ref LargeNumber value, LargeNumber modulus)
        {
            value.Length = modulus.Length;
            for (int index = 0; index < value.Length; index++)
            {
                value.Words[index] = 0;
            }
        }

        /// <summary>
        /// Sets value to one at the modulus width: word 0 is 1 and words 1 upward are zero.
        /// </summary>
        public static void SetToOne(ref LargeNumber value, LargeNumber modulus)
        {
            value.Length = modulus.Length;
            value.Words[0] = 1;
            for (int index = 1; index < value.Length; index++)
            {
                value.Words[index] = 0;
            }
        }

        /// <summary>
        /// Zeroes words 1 upward first and then stores word in word 0, so the result equals the
        /// given 32-bit word at the modulus width.
        /// </summary>
        public static void SetToWord(ref LargeNumber value, LargeNumber modulus, uint word)
        {
            value.Length = modulus.Length;
            for (int index = 1; index < value.Length; index++)
            {
                value.Words[index] = 0;
            }
            value.Words[0] = word;
        }

        /// <summary>
        /// Checks only the first modulus.Length words. Words past that, and value's own Length, are
        /// ignored.
        /// </summary>
        public static bool IsOne(LargeNumber value, LargeNumber modulus)
        {
            if (value.Words[0] != 1)
            {
                return false;
            }
            for (int index = 1; index < modulus.Length; index++)
            {
                if (value.Words[index] != 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Tests the first modulus.Length words for zero, regardless of value.Length.
        /// </summary>
        public static bool IsAllZero(LargeNumber value, LargeNumber modulus)
        {
            for (int index = 0; index < modulus.Length; index++)
            {
                if (value.Words[index] != 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Passes value as both operands of MultiplyModulo. work and term are overwritten as
        /// scratch, so result should be a separate number.
        /// </summary>
        public static void SquareModulo(LargeNumber value, LargeNumber modulus, LargeNumber work, LargeNumber term, int curve, ref LargeNumber result)
        {
            MultiplyModulo(value, value, modulus, work, term, curve, ref result);
        }

        public static void MultiplyModulo(LargeNumber left, LargeNumber right, LargeNumber modulus, LargeNumber work, LargeNumber term, int curve, ref LargeNumber result)
        {
            LargeNumber.Divide(left, right, ref result);
            // The intermediate placed in result is then reduced in place for the selected curve
            // and padded to the modulus width.
            MultiplyDispatch(ref result, modulus, work, term, curve);
        }

        /// <summary>
        /// Reduces value for the curve selector and then widens it to exactly modulus.Length words.
        /// work and term are clobbered.
        /// </summary>
        public static void MultiplyDispatch(ref LargeNumber value, LargeNumber modulus, LargeNumber work, LargeNumber term, int curve)
        {
            int index;
            switch (curve)
            {
                case PrimeCurve192:
                    MultiplyKaratsuba6(value, modulus, work, term);
                    break;
                case PrimeCurve224:
                    MultiplyKaratsuba7(value, modulus, work, term);
                    break;
                case PrimeCurve256:
                    MultiplyKaratsuba8(value, modulus, work, term);
                    break;
                case PrimeCurve384:
                    MultiplyKaratsuba12(value, modulus, work, term);
                    break;
                case PrimeCurve521:
                    ReduceWideProduct17(value, modulus, work);
                    break;
                // Any selector outside the five prime cases, binary selectors included, takes a
                // full LargeNumber.Remainder into work, which is then copied back.
                default:
                    LargeNumber.Remainder(value, modulus, ref work);
                    LargeNumber.CopyFrom(ref value, work);
                    break;
            }
            // The reductions trim value to its significant words. Zero padding restores the fixed
            // width that the word-wise add, subtract and compare routines read.
            for (index = value.Length; index < modulus.Length; index++)
            {
                value.Words[index] = 0;
            }
            value.Length = modulus.Length;
        }

        /// <summary>
        /// Compares the first modulus.Length words as unsigned numbers, most significant word
        /// first, and returns 1, -1 or 0. The Length fields of left and right are not consulted.
        /// Example: {5, 2} against {9, 1} first differ at word 1, where 2 &gt; 1, so the result is
        /// 1.
        /// </summary>
        public static int CompareWordArrays(LargeNumber left, LargeNumber right, LargeNumber modulus)
        {
            for (int index = modulus.Length - 1; index >= 0; index--)
            {
                if (left.Words[index] != right.Words[index])
                {
                    return left.Words[index] > right.Words[index] ? 1 : -1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Adds two values below the modulus and subtracts the modulus once if the sum overflows
        /// the fixed width or is not below the modulus. Inputs in range therefore give a result in
        /// range. result may be one of the inputs, since each word is read before it is written.
        /// </summary>
        public static void AddModulo(LargeNumber left, LargeNumber right, LargeNumber modulus, ref LargeNumber result)
        {
            uint carry = 0, word;
            int index;

            for (index = 0; index < modulus.Length; index++)
            {
                // Adding only the low 31 bits of each word plus the carry cannot overflow 32 bits.
                // The top bits are counted separately together with bit 31 of that partial sum.
                // Example: 0xFFFFFFFF + 1 gives a partial 0x80000000 and a top-bit count of 2. The
                // stored word is 0 and the carry is 1.
                word = (left.Words[index] & 0x7fffffff) + (right.Words[index] & 0x7fffffff) + carry;
                carry = (left.Words[index] >> 31) + (right.Words[index] >> 31) + (word >> 31);
                result.Words[index] = word & 0x7fffffff | carry << 31;
                carry >>= 1;
            }
            // A carry out means the true sum exceeds 32·Length bits. In that case the modulus must
            // be subtracted even if the truncated words compare below it.
            if (!(carry == 0 && CompareWordArrays(result, modulus, modulus) < 0))
            {
                carry = 0;
                // Borrow subtraction: carry becomes all ones while a borrow is pending. With a
                // pending borrow, a word greater than the modulus word clears the borrow, while an
                // equal word keeps it, since x - x - 1 borrows again.
                for (index = 0; index < modulus.Length; index++)
                {
                    word = modulus.Words[index];
                    if (carry != 0)
                    {
                        if (result.Words[index] > word) carry = 0;
                        result.Words[index] = result.Words[index] - word - 1;
                    }
                    else
                    {
                        if (result.Words[index] < word) carry = ~carry;
                        result.Words[index] -= word;
                    }
                }
            }
            result.Length = modulus.Length;
        }

        /// <summary>
        /// Computes (left - right) mod modulus for inputs below the modulus without any signed
        /// intermediate.
        /// </summary>
        public static void SubtractModulo(LargeNumber left, LargeNumber right, LargeNumber modulus, ref LargeNumber result)
        {
            uint carry, borrow, word, subtrahend;
            int index;
            // When left < right, left + modulus - right is formed word by word in one pass. The
            // 31-bit carry trick adds the modulus word, and the borrow logic then subtracts
            // right's word. The carry out of the addition is dropped. The final difference is
            // below the modulus, so the wrap of the addition and the wrap of the subtraction
            // cancel.
            if (CompareWordArrays(left, right, modulus) < 0)
            {
                carry = 0;
                borrow = 0;
                for (index = 0; index < modulus.Length; index++)
                {
                    word = (left.Words[index] & 0x7fffffff) + (modulus.Words[index] & 0x7fffffff) + carry;
                    carry = (left.Words[index] >> 31) + (modulus.Words[index] >> 31) + (word >> 31);
                    word = word & 0x7fffffff | carry << 31;
                    carry >>= 1;
                    subtrahend = right.Words[index];
                    if (borrow != 0)
                    {
                        if (word > subtrahend) borrow = 0;
                        result.Words[index] = word - subtrahend - 1;
                    }
                    else
                    {
                        if (word < subtrahend) borrow = ~borrow;
                        result.Words[index] = word - subtrahend;
                    }
                }
            }
            else
            {
                // With left at least right, a plain borrow subtraction gives the difference
                // directly and ends with no borrow.
                borrow = 0;
                for (index = 0; index < modulus.Length; index++)
                {
                    subtrahend = right.Words[index];
                    if (borrow != 0)
                    {
                        if (left.Words[index] > subtrahend) borrow = 0;
                        result.Words[index] = left.Words[index] - subtrahend - 1;
                    }
                    else
                    {
                        if (left.Words[index] < subtrahend) borrow = ~borrow;
                        result.Words[index] = left.Words[index] - subtrahend;
                    }
                }
            }
            result.Length = modulus.Length;
        }

        /// <summary>
        /// Returns value / 2 modulo the modulus. An even value is shifted right. An odd value first
        /// has the modulus added, which for an odd modulus gives an even sum. Example: with modulus
        /// 7, value 3 becomes 10 and then 5, and 2·5 = 10 ≡ 3. result may be value itself, because
        /// every word is read before it is overwritten.
        /// </summary>
        public static void HalveModulo(LargeNumber value, LargeNumber modulus, ref LargeNumber result)
        {
            int index;
            uint carry, word;
            if ((value.Words[0] & 1) != 0)
            {
                carry = 0;
                for (index = 0; index < modulus.Length; index++)
                {
                    word = (value.Words[index] & 0x7fffffff) + (modulus.Words[index] & 0x7fffffff) + carry;
                    carry = (value.Words[index] >> 31) + (modulus.Words[index] >> 31) + (word >> 31);
                    result.Words[index] = word & 0x7fffffff | carry << 31;
                    carry >>= 1;
                }
                // The carry out is stored as an extra top word so the shift brings it into bit 31
                // of the last word. result.Words needs room for modulus.Length + 1 entries.
                result.Words[modulus.Length] = carry;
                for (index = 0; index < modulus.Length; index++)
                {
                    result.Words[index] = result.Words[index] >> 1 | result.Words[index + 1] << 31;
                }
            }
            else
            {
                for (index = 0; index < modulus.Length - 1; index++)
                {
                    result.Words[index] = value.Words[index] >> 1 | value.Words[index + 1] << 31;
                }
                result.Words[modulus.Length - 1] = value.Words[modulus.Length - 1] >> 1;
            }
            result.Length = modulus.Length;
        }

        /// <summary>
        /// Inverts value modulo the modulus with the binary extended Euclidean method. The loop
        /// keeps firstCoefficient·value ≡ first and secondCoefficient·value ≡ second (mod modulus),
        /// starting from first = value with coefficient 1 and second = modulus with coefficient 0.
        /// Each halving or subtraction applied to a number is applied to its coefficient as well.
        /// When either number reaches one, its coefficient is the inverse.
        /// </summary>
        public static void InvertFieldElement(LargeNumber value, LargeNumber modulus, ref LargeNumber result)
        {
            LargeNumber first = new LargeNumber();
            LargeNumber second = new LargeNumber();
            LargeNumber firstCoefficient = new LargeNumber();
            LargeNumber secondCoefficient = new LargeNumber();
            LargeNumber.CopyFrom(ref first, value);
            LargeNumber.CopyFrom(ref second, modulus);
            SetToOne(ref firstCoefficient, modulus);
            ResizeToZero(ref secondCoefficient, modulus);
            // value must be nonzero and share no factor with the modulus. A zero first stays even
            // under halving, so the inner loop would not end.
            while (!(IsOne(first, modulus) || IsOne(second, modulus)))
            {
                while ((first.Words[0] & 1) == 0)
                {
                    HalveModulo(first, modulus, ref first);
                    HalveModulo(firstCoefficient, modulus, ref firstCoefficient);
                }
                while ((second.Words[0] & 1) == 0)
                {
                    HalveModulo(second, modulus, ref second);
                    HalveModulo(secondCoefficient, modulus, ref secondCoefficient);
                }
                // Both numbers are odd at this point, so their difference is even and the next
                // pass halves it again. The larger one is replaced so both stay non-negative.
                if (CompareWordArrays(first, second, modulus) >= 0)
                {
                    SubtractModulo(first, second, modulus, ref first);
                    SubtractModulo(firstCoefficient, secondCoefficient, modulus, ref firstCoefficient);
                }
                else
                {
                    SubtractModulo(second, first, modulus, ref second);
                    SubtractModulo(secondCoefficient, firstCoefficient, modulus, ref secondCoefficient);
                }
            }
            if (IsOne(first, modulus))
            {
                LargeNumber.CopyFrom(ref result, firstCoefficient);
            }
            else
            {
                LargeNumber.CopyFrom(ref result, secondCoefficient);
            }
            // The copied coefficient is set to the modulus width.
            result.Length = modulus.Length;
        }

        /// <summary>
        /// Doubles a point in Jacobian coordinates (x = X/Z², y = Y/Z³, as MultiplySerialReduce
        /// converts back) for any coefficient a. It computes M = 3X² + aZ⁴, Z' = 2YZ, S = 4XY², X'
        /// = M² - 2S and Y' = M(S - X') - 8Y⁴. An input X with Length zero is infinity, and then
        /// only resultX.Length is set. The shown callers pass outputs distinct from the inputs.
        /// </summary>
        public static void MontgomeryLadderStep(LargeNumber pointX, LargeNumber pointY, LargeNumber pointZ, LargeNumber modulus, LargeNumber curveA, int curve, ref LargeNumber resultX, ref LargeNumber resultY, ref LargeNumber resultZ)
        {
            LargeNumber t1, t2, t3, t4, scratch1, scratch2;
            if (pointX.Length == 0)
            {
                resultX.Length = 0;
            }
            else
            {
                t1 = new LargeNumber();
                t2 = new LargeNumber();
                t3 = new LargeNumber();
                t4 = new LargeNumber();
                scratch1 = new LargeNumber();
                scratch2 = new LargeNumber();
                // When a is zero, the aZ⁴ term is skipped by setting t1 to zero, which saves two
                // squarings and a multiplication.
                if (!IsAllZero(curveA, modulus))
                {
                    SquareModulo(pointZ, modulus, scratch1, scratch2, curve, ref t1);
                    SquareModulo(t1, modulus, scratch1, scratch2, curve, ref t3);
                    MultiplyModulo(curveA, t3, modulus, scratch1, scratch2, curve, ref t1);
                }
                else
                {
                    ResizeToZero(ref t1, modulus);
                }
                // t3 becomes M = 3X² + aZ⁴, with 3X² built as X² + X² + X² through AddModulo.
                SquareModulo(pointX, modulus, scratch1, scratch2, curve, ref t2);
                AddModulo(t2, t2, modulus, ref t3);
                AddModulo(t3, t2, modulus, ref t2);
                AddModulo(t1, t2, modulus, ref t3);
                // t1 = 2Y gives Z' = 2YZ, then resultY temporarily holds 4Y², and t4 = S = 4XY².
                AddModulo(pointY, pointY, modulus, ref t1);
                MultiplyModulo(t1, pointZ, modulus, scratch1, scratch2, curve, ref resultZ);
                SquareModulo(t1, modulus, scratch1, scratch2, curve, ref resultY);
                MultiplyModulo(resultY, pointX, modulus, scratch1, scratch2, curve, ref t4);
                // 16Y⁴ halved gives 8Y⁴, which stays in resultY until the final subtraction.
                SquareModulo(resultY, modulus, scratch1, scratch2, curve, ref t1);
                HalveModulo(t1, modulus, ref resultY);
                // X' = M² - 2S, with 2S formed by doubling t4.
                SquareModulo(t3, modulus, scratch1, scratch2, curve, ref t1);
                AddModulo(t4, t4, modulus, ref t2);
                SubtractModulo(t1, t2, modulus, ref resultX);
                // Y' = M(S - X') - 8Y⁴ is built in t1 and only then copied, so the 8Y⁴ in resultY
                // is read before it is overwritten.
                SubtractModulo(t4, resultX, modulus, ref t1);
                MultiplyModulo(t1, t3, modulus, scratch1, scratch2, curve, ref t2);
                SubtractModulo(t2, resultY, modulus, ref t1);
                LargeNumber.CopyFrom(ref resultY, t1);
            }
        }

        /// <summary>
        /// Same doubling as MontgomeryLadderStep, specialised to a ≡ -3. Here M = 3X² - 3Z⁴ is
        /// computed as 3(X - Z²)(X + Z²), which avoids squaring Z² and multiplying by a.
        /// </summary>
        public static void LadderDoubleStep(LargeNumber pointX, LargeNumber pointY, LargeNumber pointZ, LargeNumber modulus, int curve, ref LargeNumber resultX, ref LargeNumber resultY, ref LargeNumber resultZ)
        {
            LargeNumber t1, t2, t3, t4, scratch1, scratch2;
            if (pointX.Length == 0)
            {
                resultX.Length = 0;
            }
            else
            {
                t1 = new LargeNumber();
                t2 = new LargeNumber();
                t3 = new LargeNumber();
                t4 = new LargeNumber();
                scratch1 = new LargeNumber();
                scratch2 = new LargeNumber();

                // t3 becomes 3(X - Z²)(X + Z²). scratch1 briefly holds twice the product before it
                // is reused as multiplication scratch.
                SquareModulo(pointZ, modulus, scratch1, scratch2, curve, ref t1);
                SubtractModulo(pointX, t1, modulus, ref t3);
                AddModulo(pointX, t1, modulus, ref t2);
                MultiplyModulo(t2, t3, modulus, scratch1, scratch2, curve, ref t1);
                AddModulo(t1, t1, modulus, ref scratch1);
                AddModulo(scratch1, t1, modulus, ref t3);
                // From here the steps match the general doubling: Z' = 2YZ, S = 4XY², X' = M² -
                // 2S, Y' = M(S - X') - 8Y⁴.
                AddModulo(pointY, pointY, modulus, ref t1);
                MultiplyModulo(t1, pointZ, modulus, scratch1, scratch2, curve, ref resultZ);
                SquareModulo(t1, modulus, scratch1, scratch2, curve, ref resultY);
                MultiplyModulo(resultY, pointX, modulus, scratch1, scratch2, curve, ref t4);
                SquareModulo(resultY, modulus, scratch1, scratch2, curve, ref t1);
                HalveModulo(t1, modulus, ref resultY);
                SquareModulo(t3, modulus, scratch1, scratch2, curve, ref t1);
                AddModulo(t4, t4, modulus, ref t2);
                SubtractModulo(t1, t2, modulus, ref resultX);
                SubtractModulo(t4, resultX, modulus, ref t1);
                MultiplyModulo(t1, t3, modulus, scratch1, scratch2, curve, ref t2);
                SubtractModulo(t2, resultY, modulus, ref t1);
                LargeNumber.CopyFrom(ref resultY, t1);
            }
        }

        /// <summary>
        /// Adds a Jacobian point (first) and an affine point (second, with Z taken as 1). It
        /// computes U = x₂Z₁², S = y₂Z₁³, H = U - X₁ and r = S - Y₁, then Z' = Z₁H, X' = r² - 2X₁H²
        /// - H³ and Y' = r(X₁H² - X') - Y₁H³. If either operand has X Length zero it is infinity
        /// and the other is returned; when that is the affine one, its Z is set to one.
        /// </summary>
        public static void LadderAddStep(LargeNumber firstX, LargeNumber firstY, LargeNumber firstZ, LargeNumber secondX, LargeNumber secondY, LargeNumber modulus, int curve, ref LargeNumber resultX, ref LargeNumber resultY, ref LargeNumber resultZ)
        {
            LargeNumber t1, t2, t3, t4, t5, scratch1, scratch2;
            if (secondX.Length == 0)
            {
                LargeNumber.CopyFrom(ref resultX, firstX);
                LargeNumber.CopyFrom(ref resultY, firstY);
                LargeNumber.CopyFrom(ref resultZ, firstZ);
            }
            else
            {
                if (firstX.Length == 0)
                {
                    LargeNumber.CopyFrom(ref resultX, secondX);
                    LargeNumber.CopyFrom(ref resultY, secondY);
                    SetToOne(ref resultZ, modulus);
                }
                else
                {
                    t1 = new LargeNumber();
                    t2 = new LargeNumber();
                    t3 = new LargeNumber();
                    t4 = new LargeNumber();
                    t5 = new LargeNumber();
                    scratch1 = new LargeNumber();
                    scratch2 = new LargeNumber();
                    // t3 = Z₁³, then t2 = H = x₂Z₁² - X₁ and t3 = r = y₂Z₁³ - Y₁.
                    SquareModulo(firstZ, modulus, scratch1, scratch2, curve, ref t2);
                    MultiplyModulo(t2, firstZ, modulus, scratch1, scratch2, curve, ref t3);
                    MultiplyModulo(t2, secondX, modulus, scratch1, scratch2, curve, ref t1);
                    SubtractModulo(t1, firstX, modulus, ref t2);
                    MultiplyModulo(t3, secondY, modulus, scratch1, scratch2, curve, ref t1);
                    SubtractModulo(t1, firstY, modulus, ref t3);
                    // H = 0 means equal x coordinates. If r is also zero the points are equal, so
                    // the affine point is doubled with Z = 1; otherwise they are negatives and the
                    // sum is infinity.
                    if (IsAllZero(t2, modulus))
                    {
                        if (IsAllZero(t3, modulus))
                        {
                            SetToOne(ref t1, modulus);
                            LadderDoubleStep(secondX, secondY, t1, modulus, curve, ref resultX, ref resultY, ref resultZ);
                        }
                        else
                        {
                            resultX.Length = 0;
                        }
                    }
                    else
                    {
                        // t4 = H² and t5 = H³, then t4 becomes X₁H².
                        MultiplyModulo(firstZ, t2, modulus, scratch1, scratch2, curve, ref resultZ);
                        SquareModulo(t2, modulus, scratch1, scratch2, curve, ref t4);
                        MultiplyModulo(t4, t2, modulus, scratch1, scratch2, curve, ref t5);
                        MultiplyModulo(t4, firstX, modulus, scratch1, scratch2, curve, ref t1);
                        // The product is built in t1 and copied, so t4 is never operand and
                        // destination of one multiplication.
                        LargeNumber.CopyFrom(ref t4, t1);
                        AddModulo(t4, t4, modulus, ref t2);
                        // X' = r² - 2X₁H² - H³, then Y' = r(X₁H² - X') - Y₁H³.
                        SquareModulo(t3, modulus, scratch1, scratch2, curve, ref resultX);
                        SubtractModulo(resultX, t2, modulus, ref t1);
                        SubtractModulo(t1, t5, modulus, ref resultX);
                        SubtractModulo(t4, resultX, modulus, ref t1);
                        MultiplyModulo(t1, t3, modulus, scratch1, scratch2, curve, ref t4);
                        MultiplyModulo(t5, firstY, modulus, scratch1, scratch2, curve, ref t1);
                        SubtractModulo(t4, t1, modulus, ref resultY);
                    }
                }
            }
        }

        /// <summary>
        /// Converts Jacobian X, Y, Z to affine x = X/Z² and y = Y/Z³ with a single inversion.
        /// resultX first holds Z⁻³ so that resultY can be computed from it, and only afterwards is
        /// it overwritten with x. Swapping the last two lines would multiply Y by x instead of Z⁻³.
        /// </summary>
        public static void MultiplySerialReduce(LargeNumber pointX, LargeNumber pointY, LargeNumber pointZ, LargeNumber modulus, int curve, ref LargeNumber resultX, ref LargeNumber resultY)
        {
            LargeNumber inverse = new LargeNumber();
            LargeNumber inverseSquared = new LargeNumber();
            LargeNumber scratch1 = new LargeNumber();
            LargeNumber scratch2 = new LargeNumber();
            InvertFieldElement(pointZ, modulus, ref inverse);
            SquareModulo(inverse, modulus, scratch1, scratch2, curve, ref inverseSquared);
            MultiplyModulo(inverse, inverseSquared, modulus, scratch1, scratch2, curve, ref resultX);
            MultiplyModulo(pointY, resultX, modulus, scratch1, scratch2, curve, ref resultY);
            MultiplyModulo(pointX, inverseSquared, modulus, scratch1, scratch2, curve, ref resultX);
        }

        /// <summary>
        /// Computes scalar·P on a prime curve by left-to-right double-and-add in Jacobian
        /// coordinates, then converts the accumulator to affine. Example: scalar 6 (binary 110).
        /// Bit 2 turns infinity into P, which is doubled to 2P. Bit 1 adds P for 3P, doubled to 6P.
        /// Bit 0 is clear, so 6P is converted. A zero scalar runs no step and yields infinity.
        /// </summary>
        public static void ScalarMultiplyLadder(LargeNumber pointX, LargeNumber pointY, LargeNumber modulus, LargeNumber curveA, LargeNumber scalar, int curve, ref LargeNumber resultX, ref LargeNumber resultY)
        {
            LargeNumber accX = new LargeNumber();
            LargeNumber accY = new LargeNumber();
            LargeNumber accZ = new LargeNumber();
            LargeNumber sumX = new LargeNumber();
            LargeNumber sumY = new LargeNumber();
            LargeNumber sumZ = new LargeNumber();
            // Tests whether a + 3 ≡ 0 to choose the cheaper a = -3 doubling. accX serves as
            // scratch here and is then given Length zero to mark the accumulator as infinity.
            SetToWord(ref accX, modulus, 3);
            AddModulo(curveA, accX, modulus, ref accX);
            bool isMinusThree = IsAllZero(accX, modulus);
            accX.Length = 0;
            int bit;
            // Bit 0 is handled after the loop because the last bit needs an addition without a
            // following doubling.
            for (bit = LargeNumber.BitLength(scalar) - 1; bit >= 1; bit--)
            {
                if (LargeNumber.TestBit(scalar, bit))
                {
                    LadderAddStep(accX, accY, accZ, pointX, pointY, modulus, curve, ref sumX, ref sumY, ref sumZ);
                }
                else
                {
                    // A clear bit passes the accumulator through unchanged, so the doubling below
                    // always reads from sum.
                    LargeNumber.CopyFrom(ref sumX, accX);
                    LargeNumber.CopyFrom(ref sumY, accY);
                    LargeNumber.CopyFrom(ref sumZ, accZ);
                }
                if (isMinusThree)
                {
                    LadderDoubleStep(sumX, sumY, sumZ, modulus, curve, ref accX, ref accY, ref accZ);
                }
                else
                {
                    MontgomeryLadderStep(sumX, sumY, sumZ, modulus, curveA, curve, ref accX, ref accY, ref accZ);
                }
            }
            if (LargeNumber.TestBit(scalar, 0))
            {
                LadderAddStep(accX, accY, accZ, pointX, pointY, modulus, curve, ref sumX, ref sumY, ref sumZ);
                LargeNumber.CopyFrom(ref accX, sumX);
                LargeNumber.CopyFrom(ref accY, sumY);
                LargeNumber.CopyFrom(ref accZ, sumZ);
            }
            // Infinity or a zero Z has no affine form. In that case resultX gets Length zero and
            // resultY is zero.
            if (accX.Length == 0 || IsAllZero(accZ, modulus))
            {
                resultX.Length = 0;
                ResizeToZero(ref resultY, modulus);
            }
            else
            {
                MultiplySerialReduce(accX, accY, accZ, modulus, curve, ref resultX, ref resultY);
            }
        }

        /// <summary>
        /// Alias of ResizeToZero. It and the four aliases below (SetToOne, IsAllZero, IsOne and
        /// CompareWordArrays) add no behaviour of their own.
        /// </summary>
        public static void ClearToSize(ref LargeNumber value, LargeNumber modulus)
        {
            ResizeToZero(ref value, modulus);
        }

        public static void InitOneFrom(ref LargeNumber value, LargeNumber modulus)
        {
            SetToOne(ref value, modulus);
        }

        public static bool IsZeroValue(LargeNumber value, LargeNumber modulus)
        {
            bool result = IsAllZero(value, modulus);
            return result;
        }

        public static bool IsOneValue(LargeNumber value, LargeNumber modulus)
        {
            bool result = IsOne(value, modulus);
            return result;
        }

        public static int CompareMagnitudes(LargeNumber left, LargeNumber right, LargeNumber modulus)
        {
            int result = CompareWordArrays(left, right, modulus);
            return result;
        }

        /// <summary>
        /// Adds two binary-field elements. Addition in characteristic two is word-wise XOR with no
        /// carries, so no reduction follows. result may be either input.
        /// </summary>
        public static void XorInto(LargeNumber left, LargeNumber right, LargeNumber modulus, ref LargeNumber result)
        {
            result.Length = modulus.Length;
            for (int index = 0; index < result.Length; index++)
            {
                result.Words[index] = left.Words[index] ^ right.Words[index];
            }
        }

        /// <summary>
        /// Reduces a binary polynomial in place for the selector. Any other selector, prime ones
        /// included, uses the generic PolynomialRemainder. The fixed reducers read their full
        /// double-width range of words, so the input must have those words defined.
        /// </summary>
        public static void ReduceDispatch(ref LargeNumber value, LargeNumber modulus, int curve)
        {
            switch (curve)
            {
                case BinaryCurve163:
                    ReduceWords6(value);
                    break;
                case BinaryCurve233:
                    ReduceWords8(value);
                    break;
                case BinaryCurve283:
                    ReduceWords9(value);
                    break;
                case BinaryCurve409:
                    ReduceWords13(value);
                    break;
                case BinaryCurve571:
                    ReduceWords18(value);
                    break;

                default:
                    PolynomialRemainder(value, modulus);
                    break;
            }
        }

        /// <summary>
        /// Reduces value modulo the polynomial modulus over GF(2) by schoolbook division. Scanning
        /// from the top bit down, whenever the bit at the current top position is set, the aligned
        /// modulus is XORed in, which clears that bit.
        /// </summary>
        public static void PolynomialRemainder(LargeNumber value, LargeNumber modulus)
        {
            LargeNumber shifted = new LargeNumber();
            int modulusBits = LargeNumber.BitLength(modulus);
            int shift = LargeNumber.BitLength(value) - modulusBits;
            // A value with fewer bits than the modulus is already reduced, so only its Length is
            // set to the modulus width.
            if (shift < 0)
            {
                value.Length = modulus.Length;
            }
            else
            {
                // LargeNumber.AddShifted fills shifted from the modulus and shift. The tested bit,
                // bit + modulusBits - 1, is the top bit of the modulus moved up by bit places, and
                // shifted moves right one place per step to stay aligned. Example: a 12-bit value
                // and a 5-bit modulus give shift 7, so the loop tests bits 11 down to 5 and bit 4
                // is tested afterwards.
                LargeNumber.AddShifted(modulus, shift, shifted);
                for (int bit = shift; bit >= 1; bit--)
                {
                    if (LargeNumber.TestBit(value, bit + modulusBits - 1))
                    {
                        for (int index = 0; index < shifted.Length; index++)
                        {
                            value.Words[index] = value.Words[index] ^ shifted.Words[index];
                        }
                    }
                    LargeNumber.ShiftRight(shifted, 1);
                }
                // Last step with no shift left: bit modulusBits - 1 is cleared by XOR with the
                // modulus at offset zero, so the remainder has fewer bits than the modulus.
                if (LargeNumber.TestBit(value, modulusBits - 1))
                {
                    for (int index = 0; index < shifted.Length; index++)
                    {
                        value.Words[index] = value.Words[index] ^ shifted.Words[index];
                    }
                }
                value.Length = modulus.Length;
            }
        }

        /// <summary>
        /// Multiplies two binary polynomials without carries by shift-and-XOR, then reduces with
        /// ReduceDispatch. For each bit position 0 to 31, shifted holds left moved up by that many
        /// bits. It is XORed into product at the word offset of every word of right that has this
        /// bit set, so bit j of word w contributes left·x^(32w + j).
        /// </summary>
        public static void MultiplyPolynomial(LargeNumber left, LargeNumber right, LargeNumber modulus, int curve, ref LargeNumber shifted, ref LargeNumber product)
        {
            ClearToSize(ref product, modulus);
            // The size set by ClearToSize is replaced at once by the wider product width
            // 2·left.Length + 1, whose words are zeroed below. The extra word receives the spill
            // of shifted past the top of left.
            product.Length = (left.Length << 1) + 1;
            for (int index = 0; index < product.Length; index++)
            {
                product.Words[index] = 0;
            }

            // shifted is caller-owned scratch and is overwritten.
            LargeNumber.CopyFrom(ref shifted, left);
            for (uint mask = 1, bit = 0; bit < 32; bit++)
            {
                for (int wordIndex = 0; wordIndex < right.Length; wordIndex++)
                {
                    if ((right.Words[wordIndex] & mask) != 0)
                    {
                        for (int index = 0; index < shifted.Length; index++)
                        {
                            product.Words[index + wordIndex] = product.Words[index + wordIndex] ^ shifted.Words[index];
                        }
                    }
                }
                // Moves shifted up one bit to match the next mask bit. After 32 rounds every bit
                // of each word of right has been visited.
                LargeNumber.ShiftLeftOne(shifted);
                mask <<= 1;
            }
            ReduceDispatch(ref product, modulus, curve);
        }

        /// <summary>
        /// Squares a binary polynomial by table lookup instead of multiplication. Each input word
        /// yields two output words, each built from two SpreadBitsTable entries indexed by one
        /// byte, with the second entry shifted up 16 bits. A 6-word value therefore gives 12 words
        /// before ReduceDispatch brings it back to the field width. value and result must be
        /// different numbers, since result words are written while value is still being read.
        /// </summary>
        public static void SquareAndReduce(LargeNumber value, LargeNumber modulus, int curve, ref LargeNumber result)
        {
            int index;
            result.Length = value.Length << 1;
            for (index = 0; index < value.Length; index++)
            {
                result.Words[index << 1] = SpreadBitsTable[value.Words[index] & 0xff] | SpreadBitsTable[value.Words[index] >> 8 & 0xff] << 16;
                result.Words[(index << 1) + 1] = SpreadBitsTable[value.Words[index] >> 16 & 0xff] | SpreadBitsTable[value.Words[index] >> 24 & 0xff] << 16;
            }
            ReduceDispatch(ref result, modulus, curve);
        }

        /// <summary>
        /// Divides a binary polynomial by x modulo the modulus. An even value is shifted right one
        /// bit. An odd value first has the modulus XORed in, which clears bit 0 when the modulus
        /// has its constant bit set (SetTrinomialTerms always sets it), and is then shifted. The
        /// Length of result is left as it was.
        /// </summary>
        public static void HalveXorModulo(LargeNumber value, LargeNumber modulus, ref LargeNumber result)
        {
            int index;
            if ((value.Words[0] & 1) == 0)
            {
                for (index = 0; index < modulus.Length - 1; index++)
                {
                    result.Words[index] = value.Words[index] >> 1 | value.Words[index + 1] << 31;
                }
                result.Words[modulus.Length - 1] = value.Words[modulus.Length - 1] >> 1;
            }
            else
            {
                for (index = 0; index < modulus.Length - 1; index++)
                {
                    result.Words[index] = (value.Words[index] ^ modulus.Words[index]) >> 1 | (value.Words[index + 1] ^ modulus.Words[index + 1]) << 31;
                }
                result.Words[modulus.Length - 1] = (value.Words[modulus.Length - 1] ^ modulus.Words[modulus.Length - 1]) >> 1;
            }
        }

        /// <summary>
        /// Inverts value in the binary polynomial field with the same extended binary Euclidean
        /// scheme as InvertFieldElement. Subtraction becomes XOR and halving becomes
        /// HalveXorModulo, and each coefficient keeps coefficient·value ≡ number modulo the
        /// modulus. value must be nonzero.
        /// </summary>
        public static void InvertBinaryGcd(LargeNumber value, LargeNumber modulus, ref LargeNumber result)
        {
            LargeNumber first = new LargeNumber();
            LargeNumber second = new LargeNumber();
            LargeNumber firstCoefficient = new LargeNumber();
            LargeNumber secondCoefficient = new LargeNumber();
            LargeNumber.CopyFrom(ref first, value);
            LargeNumber.CopyFrom(ref second, modulus);
            InitOneFrom(ref firstCoefficient, modulus);
            ClearToSize(ref secondCoefficient, modulus);
            while (!IsOneValue(first, modulus) && !IsOneValue(second, modulus))
            {
                while ((first.Words[0] & 1) == 0)
                {
                    HalveXorModulo(first, modulus, ref first);
                    HalveXorModulo(firstCoefficient, modulus, ref firstCoefficient);
                }
                while ((second.Words[0] & 1) == 0)
                {
                    HalveXorModulo(second, modulus, ref second);
                    HalveXorModulo(secondCoefficient, modulus, ref secondCoefficient);
                }
                // Word comparison orders the two numbers: the larger one absorbs the other. Both
                // are odd here, so the XOR clears bit 0 and the next pass divides by x again.
                if (CompareMagnitudes(first, second, modulus) == 1)
                {
                    XorInto(first, second, modulus, ref first);
                    XorInto(firstCoefficient, secondCoefficient, modulus, ref firstCoefficient);
                }
                else
                {
                    XorInto(second, first, modulus, ref second);
                    XorInto(secondCoefficient, firstCoefficient, modulus, ref secondCoefficient);
                }
            }
            if (IsOneValue(first, modulus))
            {
                LargeNumber.CopyFrom(ref result, firstCoefficient);
            }
            else
            {
                LargeNumber.CopyFrom(ref result, secondCoefficient);
            }
        }

        /// <summary>
        /// Doubles a binary-curve point in projective coordinates (x = X/Z, y = Y/Z², as
        /// ComputeLadderCoordinates converts back). It computes Z' = X²Z², X' = X⁴ + bZ⁴ and Y' =
        /// bZ⁴·Z' + X'·(aZ' + Y² + bZ⁴). An input X with Length zero is infinity, and then only
        /// resultX.Length is set.
        /// </summary>
        public static void LadderAddWithSquare(LargeNumber pointX, LargeNumber pointY, LargeNumber pointZ, LargeNumber coefficientA, LargeNumber coefficientB, LargeNumber modulus, int curve, ref LargeNumber resultX, ref LargeNumber resultY, ref LargeNumber resultZ)
        {
            LargeNumber t1, t2, t3, scratch;

            if (pointX.Length == 0)
            {
                resultX.Length = 0;
            }
            else
            {
                t1 = new LargeNumber();
                t2 = new LargeNumber();
                t3 = new LargeNumber();
                scratch = new LargeNumber();
                // t2 = Z², t3 = X², Z' = X²Z², then X' = X⁴ + b·Z⁴, with t3 left holding bZ⁴.
                SquareAndReduce(pointZ, modulus, curve, ref t2);
                SquareAndReduce(pointX, modulus, curve, ref t3);
                MultiplyPolynomial(t2, t3, modulus, curve, ref scratch, ref resultZ);
                SquareAndReduce(t3, modulus, curve, ref resultX);
                SquareAndReduce(t2, modulus, curve, ref t1);
                MultiplyPolynomial(coefficientB, t1, modulus, curve, ref scratch, ref t3);
                XorInto(resultX, t3, modulus, ref resultX);
                SquareAndReduce(pointY, modulus, curve, ref t2);
                // For a = 1, Z' is added directly, and for a = 0 nothing is added. Both cases skip
                // the multiplication by a.
                if (IsOneValue(coefficientA, modulus))
                {
                    XorInto(t2, resultZ, modulus, ref t2);
                }
                else
                {
                    if (!IsZeroValue(coefficientA, modulus))
                    {
                        MultiplyPolynomial(coefficientA, resultZ, modulus, curve, ref scratch, ref t1);
                        XorInto(t2, t1, modulus, ref t2);
                    }
                }

                // t2 = aZ' + Y² + bZ⁴. Y' is then X'·t2 plus bZ⁴·Z'.
                XorInto(t2, t3, modulus, ref t2);
                MultiplyPolynomial(resultX, t2, modulus, curve, ref scratch, ref resultY);
                MultiplyPolynomial(t3, resultZ, modulus, curve, ref scratch, ref t2);
                XorInto(resultY, t2, modulus, ref resultY);
            }
        }

        /// <summary>
        /// Adds a projective point (first, x = X/Z, y = Y/Z²) and an affine point (second) on a
        /// binary curve. It computes B = X₁ + x₂Z₁ (held in resultX), C = Z₁B, A = Y₁ + y₂Z₁² (held
        /// in resultY), then Z' = C², D = B²(C + aZ₁²), X' = A² + D + AC and Y' = (x₂Z' + X')(AC +
        /// Z') + (x₂ + y₂)Z'². If either operand has X Length zero the other is returned, the
        /// affine one with Z set to one.
        /// </summary>
        public static void LadderFullStep(LargeNumber firstX, LargeNumber firstY, LargeNumber firstZ, LargeNumber secondX, LargeNumber secondY, LargeNumber coefficientA, LargeNumber coefficientB, LargeNumber modulus, int curve, ref LargeNumber resultX, ref LargeNumber resultY, ref LargeNumber resultZ)
        {
            LargeNumber t1, t2, t3, t4, scratch;
            if (secondX.Length == 0)
            {
                LargeNumber.CopyFrom(ref resultX, firstX);
                LargeNumber.CopyFrom(ref resultY, firstY);
                LargeNumber.CopyFrom(ref resultZ, firstZ);
            }
            else
            {
                if (firstX.Length == 0)
                {
                    LargeNumber.CopyFrom(ref resultX, secondX);
                    LargeNumber.CopyFrom(ref resultY, secondY);
                    InitOneFrom(ref resultZ, modulus);
                }
                else
                {
                    t1 = new LargeNumber();
                    t2 = new LargeNumber();
                    t3 = new LargeNumber();
                    t4 = new LargeNumber();
                    scratch = new LargeNumber();
                    MultiplyPolynomial(secondX, firstZ, modulus, curve, ref scratch, ref t1);
                    SquareAndReduce(firstZ, modulus, curve, ref t2);
                    XorInto(t1, firstX, modulus, ref resultX);
                    MultiplyPolynomial(firstZ, resultX, modulus, curve, ref scratch, ref t1);
                    MultiplyPolynomial(t2, secondY, modulus, curve, ref scratch, ref t3);
                    XorInto(firstY, t3, modulus, ref resultY);
                    // B = 0 means equal x coordinates. If A is also zero the points are equal, so
                    // the affine point is doubled with Z = 1; otherwise the sum is infinity.
                    if (IsZeroValue(resultX, modulus))
                    {
                        if (IsZeroValue(resultY, modulus))
                        {
                            InitOneFrom(ref t1, modulus);
                            LadderAddWithSquare(secondX, secondY, t1, coefficientA, coefficientB, modulus, curve, ref resultX, ref resultY, ref resultZ);
                        }
                        else
                        {
                            resultX.Length = 0;
                        }
                    }
                    else
                    {
                        // Z' = C² and t3 = AC, then t1 becomes C + aZ₁², with the same shortcuts
                        // for a = 1 and a = 0 as the doubling.
                        SquareAndReduce(t1, modulus, curve, ref resultZ);
                        MultiplyPolynomial(t1, resultY, modulus, curve, ref scratch, ref t3);
                        if (IsOneValue(coefficientA, modulus))
                        {
                            XorInto(t1, t2, modulus, ref t1);
                        }
                        else
                        {
                            if (!IsZeroValue(coefficientA, modulus))
                            {
                                MultiplyPolynomial(t2, coefficientA, modulus, curve, ref scratch, ref t4);
                                XorInto(t1, t4, modulus, ref t1);
                            }
                        }
                        // resultX is read as B here before it is overwritten with D and then X'.
                        SquareAndReduce(resultX, modulus, curve, ref t2);
                        MultiplyPolynomial(t1, t2, modulus, curve, ref scratch, ref resultX);
                        // resultY is still A here. It is only replaced by Y' in the final steps.
                        SquareAndReduce(resultY, modulus, curve, ref t2);
                        XorInto(resultX, t2, modulus, ref resultX);
                        XorInto(resultX, t3, modulus, ref resultX);
                        // t2 = x₂Z' + X', t1 = Z'², t3 = AC + Z', and their product plus (x₂ +
                        // y₂)Z'² gives Y'.
                        MultiplyPolynomial(secondX, resultZ, modulus, curve, ref scratch, ref t2);
                        XorInto(t2, resultX, modulus, ref t2);
                        SquareAndReduce(resultZ, modulus, curve, ref t1);
                        XorInto(t3, resultZ, modulus, ref t3);
                        MultiplyPolynomial(t2, t3, modulus, curve, ref scratch, ref resultY);
                        XorInto(secondX, secondY, modulus, ref t2);
                        MultiplyPolynomial(t1, t2, modulus, curve, ref scratch, ref t3);
                        XorInto(resultY, t3, modulus, ref resultY);
                    }
                }
            }
        }

        /// <summary>
        /// Converts projective X, Y, Z with x = X/Z and y = Y/Z² to affine using one inversion and
        /// one squaring.
        /// </summary>
        public static void ComputeLadderCoordinates(LargeNumber pointX, LargeNumber pointY, LargeNumber pointZ, LargeNumber modulus, int curve, ref LargeNumber resultX, ref LargeNumber resultY)
        {
            LargeNumber inverse = new LargeNumber();
            LargeNumber inverseSquared = new LargeNumber();
            LargeNumber scratch = new LargeNumber();
            InvertBinaryGcd(pointZ, modulus, ref inverse);
            SquareAndReduce(inverse, modulus, curve, ref inverseSquared);
            MultiplyPolynomial(pointX, inverse, modulus, curve, ref scratch, ref resultX);
            MultiplyPolynomial(pointY, inverseSquared, modulus, curve, ref scratch, ref resultY);
        }

        /// <summary>
        /// Binary-curve counterpart of ScalarMultiplyLadder. For each scalar bit from the top down
        /// to bit 1, it adds the affine point when the bit is set and then doubles. Bit 0 takes a
        /// final addition. The accumulator is converted to affine unless it is infinity or has a
        /// zero Z, in which case resultX gets Length zero and resultY is cleared.
        /// </summary>
        public static void LadderInversionStep(LargeNumber pointX, LargeNumber pointY, LargeNumber coefficientA, LargeNumber coefficientB, LargeNumber modulus, LargeNumber scalar, int curve, ref LargeNumber resultX, ref LargeNumber resultY)
        {
            LargeNumber accX = new LargeNumber();
            LargeNumber accY = new LargeNumber();
            LargeNumber accZ = new LargeNumber();
            LargeNumber sumX = new LargeNumber();
            LargeNumber sumY = new LargeNumber();
            LargeNumber sumZ = new LargeNumber();
            // Length zero marks the accumulator as infinity. accY and accZ are first filled when
            // LadderFullStep copies the affine point in with Z one.
            accX.Length = 0;
            int bit;
            for (bit = LargeNumber.BitLength(scalar) - 1; bit > 0; bit--)
            {
                if (LargeNumber.TestBit(scalar, bit))
                {
                    LadderFullStep(accX, accY, accZ, pointX, pointY, coefficientA, coefficientB, modulus, curve, ref sumX, ref sumY, ref sumZ);
                }
                else
                {
                    LargeNumber.CopyFrom(ref sumX, accX);
                    LargeNumber.CopyFrom(ref sumY, accY);
                    LargeNumber.CopyFrom(ref sumZ, accZ);
                }
                LadderAddWithSquare(sumX, sumY, sumZ, coefficientA, coefficientB, modulus, curve, ref accX, ref accY, ref accZ);
            }
            if (LargeNumber.TestBit(scalar, 0))
            {
                LadderFullStep(accX, accY, accZ, pointX, pointY, coefficientA, coefficientB, modulus, curve, ref sumX, ref sumY, ref sumZ);
                LargeNumber.CopyFrom(ref accX, sumX);
                LargeNumber.CopyFrom(ref accY, sumY);
                LargeNumber.CopyFrom(ref accZ, sumZ);
            }
            if (accX.Length == 0 || IsAllZero(accZ, modulus))
            {
                resultX.Length = 0;
                ClearToSize(ref resultY, modulus);
            }
            else
            {
                ComputeLadderCoordinates(accX, accY, accZ, modulus, curve, ref resultX, ref resultY);
            }
        }

        /// <summary>
        /// Writes Length words, most significant first, each as four bytes from high to low. The
        /// output is exactly 4·Length bytes with leading zeros kept. Example: Words {5, 1} give 00
        /// 00 00 01 00 00 00 05.
        /// </summary>
        public static byte[] ToBigEndianBytes(LargeNumber value)
        {
            byte[] bytes = new byte[value.Length << 2];
            int offset = 0, index;

            for (index = value.Length - 1; index >= 0; index--)
            {
                bytes[offset] = (byte)(value.Words[index] >> 24 & 0xff);
                bytes[offset + 1] = (byte)(value.Words[index] >> 16 & 0xff);
                bytes[offset + 2] = (byte)(value.Words[index] >> 8 & 0xff);
                bytes[offset + 3] = (byte)(value.Words[index] & 0xff);
                offset += 4;
            }
            return bytes;
        }

        /// <summary>
        /// Drops leading zero bytes from the fixed-width form. Example: 00 00 01 02 becomes 01 02.
        /// A zero value gives an empty array.
        /// </summary>
        public static byte[] ToMinimalBigEndianBytes(LargeNumber value)
        {
            byte[] bytes = ToBigEndianBytes(value);
            byte[] result;
            int start = 0;

            while (start < bytes.Length && bytes[start] == 0)
            {
                start++;
            }
            if (start < bytes.Length)
            {
                int count = bytes.Length - start;
                result = new byte[count];
                ECw.d(bytes, start, result, 0, count);
            }
            else
            {
                result = new byte[0];
            }
            return result;
        }

        /// <summary>
        /// Builds a reduction polynomial with bit degree and bit 0 set, plus each term greater than
        /// zero; a term of zero or less adds nothing. The width (degree + 32) &gt;&gt; 5 always
        /// holds bit degree. Example: degree 40 gives 72 &gt;&gt; 5 = 2 words, whose top bit index
        /// is 63.
        /// </summary>
        public static void SetTrinomialTerms(LargeNumber value, int degree, int term1, int term2, int term3)
        {
            value.Length = degree + 32 >> 5;
            for (int index = 0; index < value.Length; index++)
            {
                value.Words[index] = 0;
            }
            LargeNumber.SetBit(value, degree, true);
            LargeNumber.SetBit(value, 0, true);
            if (term1 > 0) LargeNumber.SetBit(value, term1, true);
            if (term2 > 0) LargeNumber.SetBit(value, term2, true);
            if (term3 > 0) LargeNumber.SetBit(value, term3, true);
        }

        /// <summary>
        /// Reads back the degree and the three lowest set bits strictly between bit 0 and the top
        /// bit, storing each in element 0 of its array. Terms that are not found stay zero, which
        /// SetTrinomialTerms then skips. Example: bits 10, 4 and 0 set give degree 10, term1 4, and
        /// 0 for term2 and term3.
        /// </summary>
        public static void ExtractReductionExponents(LargeNumber polynomial, int[] degree, int[] term1, int[] term2, int[] term3)
        {
            int first = 0, second = 0, third = 0, top = LargeNumber.BitLength(polynomial) - 1, bit;
            int start = 0;

            for (bit = 1; bit < top; bit++)
            {
                if (LargeNumber.TestBit(polynomial, bit))
                {
                    first = bit;
                    start = bit + 1;
                    break;
                }
            }
            // Each search starts just above the previous find. If the first search found nothing,
            // start stays 0 and the later searches can only hit bit 0, which still records 0.
            for (bit = start; bit < top; bit++)
            {
                if (LargeNumber.TestBit(polynomial, bit))
                {
                    second = bit;
                    start = bit + 1;
                    break;
                }
            }
            for (bit = start; bit < top; bit++)
            {
                if (LargeNumber.TestBit(polynomial, bit))
                {
                    third = bit;
                    break;
                }
            }
            degree[0] = top;
            term1[0] = first;
            term2[0] = second;
            term3[0] = third;
        }

        /// <summary>
        /// Lookup table indexed by a byte value from 0 to 255 and read only by SquareAndReduce.
        /// Every entry fits in 16 bits, which is why the second lookup for each half-word is
        /// shifted up by 16.
        /// </summary>
        private static uint[] SpreadBitsTable = {
            0, 1, 4, 5, 16, 17, 20, 21, 64, 65, 68, 69, 80, 81, 84, 85, 256,
            257, 260, 261, 272, 273, 276, 277, 320, 321, 324, 325, 336, 337,
            340, 341, 1024, 1025, 1028, 1029, 1040, 1041, 1044, 1045, 1088,
            1089, 1092, 1093, 1104, 1105, 1108, 1109, 1280, 1281, 1284, 1285,
            1296, 1297, 1300, 1301, 1344, 1345, 1348, 1349, 1360, 1361, 1364,
            1365, 4096, 4097, 4100, 4101, 4112, 4113, 4116, 4117, 4160, 4161,
            4164, 4165, 4176, 4177, 4180, 4181, 4352, 4353, 4356, 4357, 4368,
            4369, 4372, 4373, 4416, 4417, 4420, 4421, 4432, 4433, 4436, 4437,
            5120, 5121, 5124, 5125, 5136, 5137, 5140, 5141, 5184, 5185, 5188,
            5189, 5200, 5201, 5204, 5205, 5376, 5377, 5380, 5381, 5392, 5393,
            5396, 5397, 5440, 5441, 5444, 5445, 5456, 5457, 5460, 5461, 16384,
            16385, 16388, 16389, 16400, 16401, 16404, 16405, 16448, 16449,
            16452, 16453, 16464, 16465, 16468, 16469, 16640, 16641, 16644,
            16645, 16656, 16657, 16660, 16661, 16704, 16705, 16708, 16709,
            16720, 16721, 16724, 16725, 17408, 17409, 17412, 17413, 17424,
            17425, 17428, 17429, 17472, 17473, 17476, 17477, 17488, 17489,
            17492, 17493, 17664, 17665, 17668, 17669, 17680, 17681, 17684,
            17685, 17728, 17729, 17732, 17733, 17744, 17745, 17748, 17749,
            20480, 20481, 20484, 20485, 20496, 20497, 20500, 20501, 20544,
            20545, 20548, 20549, 20560, 20561, 20564, 20565, 20736, 20737,
            20740, 20741, 20752, 20753, 20756, 20757, 20800, 20801, 20804,
            20805, 20816, 20817, 20820, 20821, 21504, 21505, 21508, 21509,
            21520, 21521, 21524, 21525, 21568, 21569, 21572, 21573, 21584,
            21585, 21588, 21589, 21760, 21761, 21764, 21765, 21776, 21777,
            21780, 21781, 21824, 21825, 21828, 21829, 21840, 21841, 21844,
            21845
        };

    }
}
