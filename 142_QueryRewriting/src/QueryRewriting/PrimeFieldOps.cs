/*
 * Supplies fixed-width modular arithmetic on DIV values (a Digits word array plus a Length count)
 * and elliptic-curve point arithmetic built on it, in two families. One family uses carries,
 * borrows and an odd modulus. The other uses XOR for addition and shift-and-XOR products for
 * multiplication. Carry-family products go through MulModReduce, which multiplies with
 * DIV.Multiply and lets DispatchMultiply reduce by primeCode. XOR-family products go through
 * ModReduceBitwise or SpreadBitsDouble and then ReduceByPrimeCode. A point whose X has Length 0
 * stands for the point at infinity, and ModExpWindow and ComputeSplitChain drive scalar
 * multiplication bit by bit through the add and double helpers.
 */
namespace QueryRewriting {
    /// <summary>
    /// Holds only static members and an empty constructor; the single static field is the lookup
    /// table used by SpreadBitsDouble, so calls share no mutable state beyond the DIV objects
    /// passed in.
    /// </summary>
    internal sealed class PrimeFieldOps {
        /// <summary>
        /// Folds a product of up to 12 words down to 6 words. It adds two-word groups of the upper
        /// half into the lower half at fixed word offsets, then subtracts the modulus until sum is
        /// no longer greater. value is both input and output, and sum and term are caller scratch
        /// that get overwritten. Words above value.Length are zeroed first, so the fixed reads of
        /// words 6 to 11 see zeros for a short product.
        /// </summary>
        public static void MulKaratsuba6(DIV value, DIV modulus, DIV sum, DIV term) {
            for (int i = value.Length; i < 12; i++) {
                value.Digits[i] = 0u;
            }
            // sum starts as the low six words, copied before any term is built from the upper
            // words.
            sum.Digits[0] = value.Digits[0];
            sum.Digits[1] = value.Digits[1];
            sum.Digits[2] = value.Digits[2];
            sum.Digits[3] = value.Digits[3];
            sum.Digits[4] = value.Digits[4];
            sum.Digits[5] = value.Digits[5];
            sum.Length = 6;
            // First term puts words 6 and 7 at offsets 0 and 2; for example, if only word 6 is 1,
            // sum gains 1 in word 0 and 1 in word 2.
            term.Digits[0] = value.Digits[6];
            term.Digits[1] = value.Digits[7];
            term.Digits[2] = value.Digits[6];
            term.Digits[3] = value.Digits[7];
            term.Length = 4;
            DIV.Add(sum, term, sum);
            // Second term puts words 8 and 9 at offsets 2 and 4; offsets 0 and 1 are cleared
            // because term still holds the previous group there.
            term.Digits[0] = 0u;
            term.Digits[1] = 0u;
            term.Digits[2] = value.Digits[8];
            term.Digits[3] = value.Digits[9];
            term.Digits[4] = value.Digits[8];
            term.Digits[5] = value.Digits[9];
            term.Length = 6;
            DIV.Add(sum, term, sum);
            // Third term repeats words 10 and 11 at offsets 0, 2 and 4.
            term.Digits[0] = value.Digits[10];
            term.Digits[1] = value.Digits[11];
            term.Digits[2] = value.Digits[10];
            term.Digits[3] = value.Digits[11];
            term.Digits[4] = value.Digits[10];
            term.Digits[5] = value.Digits[11];
            term.Length = 6;
            DIV.Add(sum, term, sum);
            // Trims Length down to the highest nonzero word, never below one word, before the
            // comparison with the modulus.
            int top = sum.Length - 1;
            while (top > 0 && sum.Digits[top] == 0u) {
                top--;
            }
            sum.Length = top + 1;
            // Subtraction repeats until sum is no longer greater than the modulus, however much
            // excess the three added terms left.
            while (DIV.IsGreater(sum, modulus)) {
                DIV.Subtract(sum, modulus, sum);
            }
            // The reduced sum replaces value last, because every term above read value's upper
            // words.
            DIV.CopyFrom(ref value, sum);
        }
        /// <summary>
        /// Same folding scheme as MulKaratsuba6 for a 14-word input and a 7-word result, with two
        /// added terms and two subtracted terms. Before each subtraction, if term exceeds sum, one
        /// modulus is added to sum so the unsigned DIV.Subtract cannot go below zero while the
        /// value stays congruent.
        /// </summary>
        public static void MulKaratsuba7(DIV value, DIV modulus, DIV sum, DIV term) {
            for (int i = value.Length; i < 14; i++) {
                value.Digits[i] = 0u;
            }
            // Both lengths are fixed at 7 up front; term keeps that Length through the two
            // additions and is trimmed only before it is compared for subtraction.
            sum.Length = 7;
            term.Length = 7;
            sum.Digits[0] = value.Digits[0];
            sum.Digits[1] = value.Digits[1];
            sum.Digits[2] = value.Digits[2];
            sum.Digits[3] = value.Digits[3];
            sum.Digits[4] = value.Digits[4];
            sum.Digits[5] = value.Digits[5];
            sum.Digits[6] = value.Digits[6];
            // First added term: words 7 to 10 at offsets 3 to 6, with offsets 0 to 2 zero.
            term.Digits[0] = 0u;
            term.Digits[1] = 0u;
            term.Digits[2] = 0u;
            term.Digits[3] = value.Digits[7];
            term.Digits[4] = value.Digits[8];
            term.Digits[5] = value.Digits[9];
            term.Digits[6] = value.Digits[10];
            DIV.Add(sum, term, sum);
            // Only offsets 3 to 6 are rewritten; offsets 0 to 2 are still zero from the previous
            // term, so this adds words 11 to 13 at offsets 3 to 5.
            term.Digits[3] = value.Digits[11];
            term.Digits[4] = value.Digits[12];
            term.Digits[5] = value.Digits[13];
            term.Digits[6] = 0u;
            DIV.Add(sum, term, sum);
            // First subtracted term is the whole upper half, words 7 to 13, at offsets 0 to 6.
            term.Digits[0] = value.Digits[7];
            term.Digits[1] = value.Digits[8];
            term.Digits[2] = value.Digits[9];
            term.Digits[3] = value.Digits[10];
            term.Digits[4] = value.Digits[11];
            term.Digits[5] = value.Digits[12];
            term.Digits[6] = value.Digits[13];
            // Trimming term's Length to its highest nonzero word makes the size check against sum
            // use the term's real width.
            int top = term.Length - 1;
            while (top > 0 && term.Digits[top] == 0u) {
                top--;
            }
            term.Length = top + 1;
            // If term is larger, sum gains one modulus first; the result stays congruent and the
            // subtraction stays non-negative.
            if (DIV.IsGreater(term, sum)) {
                DIV.Add(sum, modulus, sum);
            }
            DIV.Subtract(sum, term, sum);
            // Second subtracted term is words 11 to 13 at offsets 0 to 2; offsets 3 to 6 are
            // cleared, which is why the trim starts at word 2.
            term.Digits[0] = value.Digits[11];
            term.Digits[1] = value.Digits[12];
            term.Digits[2] = value.Digits[13];
            term.Digits[3] = 0u;
            term.Digits[4] = 0u;
            term.Digits[5] = 0u;
            term.Digits[6] = 0u;
            top = 2;
            while (top > 0 && term.Digits[top] == 0u) {
                top--;
            }
            term.Length = top + 1;
            if (DIV.IsGreater(term, sum)) {
                DIV.Add(sum, modulus, sum);
            }
            DIV.Subtract(sum, term, sum);
            // Final trim and repeated subtraction bring sum to no more than the modulus before it
            // is copied back into value.
            top = sum.Length - 1;
            while (top > 0 && sum.Digits[top] == 0u) {
                top--;
            }
            sum.Length = top + 1;
            while (DIV.IsGreater(sum, modulus)) {
                DIV.Subtract(sum, modulus, sum);
            }
            DIV.CopyFrom(ref value, sum);
        }
        /// <summary>
        /// Folds a 16-word input to 8 words. It uses four added terms, two of them added twice, and
        /// four subtracted terms, each built from chosen upper words at fixed offsets. Subtractions
        /// use the same guard as MulKaratsuba7: one modulus is added to sum whenever term is the
        /// larger. value is input and output, and sum and term are overwritten scratch.
        /// </summary>
        public static void MulKaratsuba8(DIV value, DIV modulus, DIV sum, DIV term) {
            for (int i = value.Length; i < 16; i++) {
                value.Digits[i] = 0u;
            }
            sum.Length = 8;
            term.Length = 8;
            sum.Digits[0] = value.Digits[0];
            sum.Digits[1] = value.Digits[1];
            sum.Digits[2] = value.Digits[2];
            sum.Digits[3] = value.Digits[3];
            sum.Digits[4] = value.Digits[4];
            sum.Digits[5] = value.Digits[5];
            sum.Digits[6] = value.Digits[6];
            sum.Digits[7] = value.Digits[7];
            term.Digits[0] = 0u;
            term.Digits[1] = 0u;
            term.Digits[2] = 0u;
            term.Digits[3] = value.Digits[11];
            term.Digits[4] = value.Digits[12];
            term.Digits[5] = value.Digits[13];
            term.Digits[6] = value.Digits[14];
            term.Digits[7] = value.Digits[15];
            // Adding the same term twice gives it weight two in sum.
            DIV.Add(sum, term, sum);
            DIV.Add(sum, term, sum);
            term.Digits[0] = 0u;
            term.Digits[1] = 0u;
            term.Digits[2] = 0u;
            term.Digits[3] = value.Digits[12];
            term.Digits[4] = value.Digits[13];
            term.Digits[5] = value.Digits[14];
            term.Digits[6] = value.Digits[15];
            term.Digits[7] = 0u;
            DIV.Add(sum, term, sum);
            DIV.Add(sum, term, sum);
            // This and the next added term are used once each; offsets 3 to 5 here are cleared
            // explicitly because the previous term left upper words in them.
            term.Digits[0] = value.Digits[8];
            term.Digits[1] = value.Digits[9];
            term.Digits[2] = value.Digits[10];
            term.Digits[3] = 0u;
            term.Digits[4] = 0u;
            term.Digits[5] = 0u;
            term.Digits[6] = value.Digits[14];
            term.Digits[7] = value.Digits[15];
            DIV.Add(sum, term, sum);
            term.Digits[0] = value.Digits[9];
            term.Digits[1] = value.Digits[10];
            term.Digits[2] = value.Digits[11];
            term.Digits[3] = value.Digits[13];
            term.Digits[4] = value.Digits[14];
            term.Digits[5] = value.Digits[15];
            term.Digits[6] = value.Digits[13];
            term.Digits[7] = value.Digits[8];
            DIV.Add(sum, term, sum);
            term.Digits[0] = value.Digits[11];
            term.Digits[1] = value.Digits[12];
            term.Digits[2] = value.Digits[13];
            term.Digits[3] = 0u;
            term.Digits[4] = 0u;
            term.Digits[5] = 0u;
            term.Digits[6] = value.Digits[8];
            term.Digits[7] = value.Digits[10];
            // Each subtracted term is trimmed from word 7 down, since any of its eight slots may
            // be zero, before the size check against sum.
            int top = 7;
            while (top > 0 && term.Digits[top] == 0u) {
                top--;
            }
            term.Length = top + 1;
            if (DIV.IsGreater(term, sum)) {
                DIV.Add(sum, modulus, sum);
            }
            DIV.Subtract(sum, term, sum);
            term.Digits[0] = value.Digits[12];
            term.Digits[1] = value.Digits[13];
            term.Digits[2] = value.Digits[14];
            term.Digits[3] = value.Digits[15];
            term.Digits[4] = 0u;
            term.Digits[5] = 0u;
            term.Digits[6] = value.Digits[9];
            term.Digits[7] = value.Digits[11];
            top = 7;
            while (top > 0 && term.Digits[top] == 0u) {
                top--;
            }
            term.Length = top + 1;
            if (DIV.IsGreater(term, sum)) {
                DIV.Add(sum, modulus, sum);
            }
            DIV.Subtract(sum, term, sum);
            term.Digits[0] = value.Digits[13];
            term.Digits[1] = value.Digits[14];
            term.Digits[2] = value.Digits[15];
            term.Digits[3] = value.Digits[8];
            term.Digits[4] = value.Digits[9];
            term.Digits[5] = value.Digits[10];
            term.Digits[6] = 0u;
            term.Digits[7] = value.Digits[12];
            top = 7;
            while (top > 0 && term.Digits[top] == 0u) {
                top--;
            }
            term.Length = top + 1;
            if (DIV.IsGreater(term, sum)) {
                DIV.Add(sum, modulus, sum);
            }
            DIV.Subtract(sum, term, sum);
            term.Digits[0] = value.Digits[14];
            term.Digits[1] = value.Digits[15];
            term.Digits[2] = 0u;
            term.Digits[3] = value.Digits[9];
            term.Digits[4] = value.Digits[10];
            term.Digits[5] = value.Digits[11];
            term.Digits[6] = 0u;
            term.Digits[7] = value.Digits[13];
            top = 7;
            while (top > 0 && term.Digits[top] == 0u) {
                top--;
            }
            term.Length = top + 1;
            if (DIV.IsGreater(term, sum)) {
                DIV.Add(sum, modulus, sum);
            }
            DIV.Subtract(sum, term, sum);
            // Final trim and repeated subtraction, then the 8-word result replaces value.
            top = sum.Length - 1;
            while (top > 0 && sum.Digits[top] == 0u) {
                top--;
            }
            sum.Length = top + 1;
            while (DIV.IsGreater(sum, modulus)) {
                DIV.Subtract(sum, modulus, sum);
            }
            DIV.CopyFrom(ref value, sum);
        }
        /// <summary>
        /// Folds a 24-word input to 12 words. It uses six added terms, one of them added twice,
        /// then three subtracted terms, each guarded by adding one modulus when term is larger.
        /// Several term builds rewrite only some slots and rely on zeros the previous build left in
        /// the others, so changing one term can silently alter the next.
        /// </summary>
        public static void MulKaratsuba12(DIV value, DIV modulus, DIV sum, DIV term) {
            for (int i = value.Length; i < 24; i++) {
                value.Digits[i] = 0u;
            }
            sum.Length = 12;
            term.Length = 12;
            sum.Digits[0] = value.Digits[0];
            sum.Digits[1] = value.Digits[1];
            sum.Digits[2] = value.Digits[2];
            sum.Digits[3] = value.Digits[3];
            sum.Digits[4] = value.Digits[4];
            sum.Digits[5] = value.Digits[5];
            sum.Digits[6] = value.Digits[6];
            sum.Digits[7] = value.Digits[7];
            sum.Digits[8] = value.Digits[8];
            sum.Digits[9] = value.Digits[9];
            sum.Digits[10] = value.Digits[10];
            sum.Digits[11] = value.Digits[11];
            term.Digits[0] = 0u;
            term.Digits[1] = 0u;
            term.Digits[2] = 0u;
            term.Digits[3] = 0u;
            term.Digits[4] = value.Digits[21];
            term.Digits[5] = value.Digits[22];
            term.Digits[6] = value.Digits[23];
            term.Digits[7] = 0u;
            term.Digits[8] = 0u;
            term.Digits[9] = 0u;
            term.Digits[10] = 0u;
            term.Digits[11] = 0u;
            // Words 21 to 23 at offsets 4 to 6, added twice so they count double.
            DIV.Add(sum, term, sum);
            DIV.Add(sum, term, sum);
            // Whole upper half, words 12 to 23, added once at offsets 0 to 11.
            term.Digits[0] = value.Digits[12];
            term.Digits[1] = value.Digits[13];
            term.Digits[2] = value.Digits[14];
            term.Digits[3] = value.Digits[15];
            term.Digits[4] = value.Digits[16];
            term.Digits[5] = value.Digits[17];
            term.Digits[6] = value.Digits[18];
            term.Digits[7] = value.Digits[19];
            term.Digits[8] = value.Digits[20];
            term.Digits[9] = value.Digits[21];
            term.Digits[10] = value.Digits[22];
            term.Digits[11] = value.Digits[23];
            DIV.Add(sum, term, sum);
            // Words 21 to 23 at offsets 0 to 2 followed by words 12 to 20 at offsets 3 to 11.
            term.Digits[0] = value.Digits[21];
            term.Digits[1] = value.Digits[22];
            term.Digits[2] = value.Digits[23];
            term.Digits[3] = value.Digits[12];
            term.Digits[4] = value.Digits[13];
            term.Digits[5] = value.Digits[14];
            term.Digits[6] = value.Digits[15];
            term.Digits[7] = value.Digits[16];
            term.Digits[8] = value.Digits[17];
            term.Digits[9] = value.Digits[18];
            term.Digits[10] = value.Digits[19];
            term.Digits[11] = value.Digits[20];
            DIV.Add(sum, term, sum);
            // Word 23 at offset 1, word 20 at offset 3, and words 12 to 19 at offsets 4 to 11,
            // with offsets 0 and 2 zero.
            term.Digits[0] = 0u;
            term.Digits[1] = value.Digits[23];
            term.Digits[2] = 0u;
            term.Digits[3] = value.Digits[20];
            term.Digits[4] = value.Digits[12];
            term.Digits[5] = value.Digits[13];
            term.Digits[6] = value.Digits[14];
            term.Digits[7] = value.Digits[15];
            term.Digits[8] = value.Digits[16];
            term.Digits[9] = value.Digits[17];
            term.Digits[10] = value.Digits[18];
            term.Digits[11] = value.Digits[19];
            DIV.Add(sum, term, sum);
            // Slots 0 and 2 are not rewritten and are still zero from the previous term, so this
            // term is words 20 to 23 at offsets 4 to 7 and zero elsewhere.
            term.Digits[1] = 0u;
            term.Digits[3] = 0u;
            term.Digits[4] = value.Digits[20];
            term.Digits[5] = value.Digits[21];
            term.Digits[6] = value.Digits[22];
            term.Digits[7] = value.Digits[23];
            term.Digits[8] = 0u;
            term.Digits[9] = 0u;
            term.Digits[10] = 0u;
            term.Digits[11] = 0u;
            DIV.Add(sum, term, sum);
            // Slots 1 and 2 keep their zeros from the last build, so the term is word 20 at offset
            // 0 and words 21 to 23 at offsets 3 to 5.
            term.Digits[0] = value.Digits[20];
            term.Digits[3] = value.Digits[21];
            term.Digits[4] = value.Digits[22];
            term.Digits[5] = value.Digits[23];
            term.Digits[6] = 0u;
            term.Digits[7] = 0u;
            term.Digits[8] = 0u;
            term.Digits[9] = 0u;
            term.Digits[10] = 0u;
            term.Digits[11] = 0u;
            DIV.Add(sum, term, sum);
            // First subtracted term: word 23 at offset 0, then words 12 to 22 at offsets 1 to 11.
            term.Digits[0] = value.Digits[23];
            term.Digits[1] = value.Digits[12];
            term.Digits[2] = value.Digits[13];
            term.Digits[3] = value.Digits[14];
            term.Digits[4] = value.Digits[15];
            term.Digits[5] = value.Digits[16];
            term.Digits[6] = value.Digits[17];
            term.Digits[7] = value.Digits[18];
            term.Digits[8] = value.Digits[19];
            term.Digits[9] = value.Digits[20];
            term.Digits[10] = value.Digits[21];
            term.Digits[11] = value.Digits[22];
            int top = 11;
            while (top > 0 && term.Digits[top] == 0u) {
                top--;
            }
            term.Length = top + 1;
            if (DIV.IsGreater(term, sum)) {
                DIV.Add(sum, modulus, sum);
            }
            DIV.Subtract(sum, term, sum);
            // Second subtracted term: words 20 to 23 at offsets 1 to 4.
            term.Digits[0] = 0u;
            term.Digits[1] = value.Digits[20];
            term.Digits[2] = value.Digits[21];
            term.Digits[3] = value.Digits[22];
            term.Digits[4] = value.Digits[23];
            term.Digits[5] = 0u;
            term.Digits[6] = 0u;
            term.Digits[7] = 0u;
            term.Digits[8] = 0u;
            term.Digits[9] = 0u;
            term.Digits[10] = 0u;
            term.Digits[11] = 0u;
            top = 11;
            while (top > 0 && term.Digits[top] == 0u) {
                top--;
            }
            term.Length = top + 1;
            if (DIV.IsGreater(term, sum)) {
                DIV.Add(sum, modulus, sum);
            }
            DIV.Subtract(sum, term, sum);
            // Slot 0 keeps the zero from the previous build, so the last subtracted term is word
            // 23 at both offsets 3 and 4.
            term.Digits[1] = 0u;
            term.Digits[2] = 0u;
            term.Digits[3] = value.Digits[23];
            term.Digits[4] = value.Digits[23];
            term.Digits[5] = 0u;
            term.Digits[6] = 0u;
            term.Digits[7] = 0u;
            term.Digits[8] = 0u;
            term.Digits[9] = 0u;
            term.Digits[10] = 0u;
            term.Digits[11] = 0u;
            top = 11;
            while (top > 0 && term.Digits[top] == 0u) {
                top--;
            }
            term.Length = top + 1;
            if (DIV.IsGreater(term, sum)) {
                DIV.Add(sum, modulus, sum);
            }
            DIV.Subtract(sum, term, sum);
            // Final trim and repeated subtraction, then the 12-word result replaces value.
            top = sum.Length - 1;
            while (top > 0 && sum.Digits[top] == 0u) {
                top--;
            }
            sum.Length = top + 1;
            while (DIV.IsGreater(sum, modulus)) {
                DIV.Subtract(sum, modulus, sum);
            }
            DIV.CopyFrom(ref value, sum);
        }
        /// <summary>
        /// Reduces a value of up to 34 words to 17 words by splitting it at bit 521 (16 whole words
        /// plus 9 bits) and adding the upper part to the lower part. It then subtracts the modulus
        /// until the sum is not greater. The third argument is scratch for the upper part, and
        /// value is changed in place.
        /// </summary>
        public static void ReduceWide17(DIV value, DIV modulus, DIV high) {
            // Zeroing through word 34 makes every read of word i + 17 below see zeros past the
            // product's real length.
            for (int i = value.Length; i < 35; i++) {
                value.Digits[i] = 0u;
            }
            high.Length = 17;
            // Each high word takes the top 23 bits of word i + 16 and the low 9 bits of word i +
            // 17, i.e. bits 521 + 32i to 552 + 32i. High must be filled before value's upper words
            // are cleared below.
            for (int i = 0; i < 17; i++) {
                high.Digits[i] = value.Digits[i + 16] >> 9 | value.Digits[i + 17] << 23;
            }
            // Keeps only the low 9 bits of word 16, so the lower part is bits 0 to 520.
            value.Digits[16] = value.Digits[16] & 511u;
            for (int i = 17; i < 34; i++) {
                value.Digits[i] = 0u;
            }
            value.Length = 17;
            // One addition of the upper part; the sum is then trimmed to its highest nonzero word
            // and compared with the modulus.
            DIV.Add(value, high, value);
            int top = value.Length - 1;
            while (top > 0 && value.Digits[top] == 0u) {
                top--;
            }
            value.Length = top + 1;
            while (DIV.IsGreater(value, modulus)) {
                DIV.Subtract(value, modulus, value);
            }
        }
        /// <summary>
        /// Reduces an XOR-family value of up to 11 words to 6 words, or 5*32 + 3 = 163 bits. It
        /// XOR-folds each word above word 5 into three lower words at fixed bit shifts. The loop
        /// runs from word 10 downward because folding word 10 writes into word 6, which must still
        /// be folded later.
        /// </summary>
        public static void FoldLimbs6(DIV value) {
            uint word;
            for (int i = 10; i >= 6; i--) {
                word = value.Digits[i];
                value.Digits[i - 6] = value.Digits[i - 6] ^ word << 29;
                value.Digits[i - 5] = value.Digits[i - 5] ^ word << 4 ^ word << 3 ^ word ^ word >> 3;
                value.Digits[i - 4] = value.Digits[i - 4] ^ word >> 28 ^ word >> 29;
            }
            // After the loop, bits 3 and up of word 5 still lie above the 163-bit limit; they are
            // shifted down and folded into words 0 and 1 before word 5 is masked to its low 3
            // bits.
            word = value.Digits[5] >> 3;
            value.Digits[0] = value.Digits[0] ^ word << 7 ^ word << 6 ^ word << 3 ^ word;
            value.Digits[1] = value.Digits[1] ^ word >> 25 ^ word >> 26;
            value.Digits[5] = value.Digits[5] & 7u;
            // Words from 6 up to the old Length are cleared and Length is set to 6, so later
            // word-wise loops see a fixed-size value.
            for (int i = 6; i < value.Length; i++) {
                value.Digits[i] = 0u;
            }
            value.Length = 6;
        }
        /// <summary>
        /// XOR-folds up to 16 words down to 8, the top word keeping 9 bits (7*32 + 9 = 233 bits).
        /// Each high word is spread into four lower words, and because word i also lands in word i
        /// - 4, the loop must run from the top down.
        /// </summary>
        public static void FoldLimbs8(DIV value) {
            uint word;
            for (int i = 15; i >= 8; i--) {
                word = value.Digits[i];
                value.Digits[i - 8] = value.Digits[i - 8] ^ word << 23;
                value.Digits[i - 7] = value.Digits[i - 7] ^ word >> 9;
                value.Digits[i - 5] = value.Digits[i - 5] ^ word << 1;
                value.Digits[i - 4] = value.Digits[i - 4] ^ word >> 31;
            }
            // Bits 9 and up of word 7 are the last excess; they fold into words 0, 2 and 3 before
            // word 7 is masked to 9 bits.
            word = value.Digits[7] >> 9;
            value.Digits[0] = value.Digits[0] ^ word;
            value.Digits[2] = value.Digits[2] ^ word << 10;
            value.Digits[3] = value.Digits[3] ^ word >> 22;
            value.Digits[7] = value.Digits[7] & 511u;
            for (int i = 8; i < value.Length; i++) {
                value.Digits[i] = 0u;
            }
            value.Length = 8;
        }
        /// <summary>
        /// XOR-folds up to 18 words into 9, the top word keeping 27 bits (8*32 + 27 = 283 bits).
        /// Each high word goes into two lower words, and each left and right shift pair (5/27,
        /// 10/22, 12/20, 17/15) sums to 32, so bits crossing a word boundary land in the next word.
        /// </summary>
        public static void FoldLimbs9(DIV value) {
            uint word;
            for (int i = 17; i >= 9; i--) {
                word = value.Digits[i];
                value.Digits[i - 9] = value.Digits[i - 9] ^ word << 5 ^ word << 10 ^ word << 12 ^ word << 17;
                value.Digits[i - 8] = value.Digits[i - 8] ^ word >> 27 ^ word >> 22 ^ word >> 20 ^ word >> 15;
            }
            // The top 5 bits of word 8 fold into word 0 with shifts 0, 5, 7 and 12 before word 8
            // is masked to 27 bits.
            word = value.Digits[8] >> 27;
            value.Digits[0] = value.Digits[0] ^ word ^ word << 5 ^ word << 7 ^ word << 12;
            value.Digits[8] = value.Digits[8] & 134217727u;
            for (int i = 9; i < value.Length; i++) {
                value.Digits[i] = 0u;
            }
            value.Length = 9;
        }
        /// <summary>
        /// XOR-folds up to 26 words into 13, the top word keeping 25 bits (12*32 + 25 = 409 bits).
        /// Each high word goes into words i - 13 to i - 10 as two shift pairs (7/25 and 30/2), and
        /// the top-down loop refolds words that land at index 13 or above.
        /// </summary>
        public static void FoldLimbs13(DIV value) {
            uint word;
            for (int i = 25; i >= 13; i--) {
                word = value.Digits[i];
                value.Digits[i - 13] = value.Digits[i - 13] ^ word << 7;
                value.Digits[i - 12] = value.Digits[i - 12] ^ word >> 25;
                value.Digits[i - 11] = value.Digits[i - 11] ^ word << 30;
                value.Digits[i - 10] = value.Digits[i - 10] ^ word >> 2;
            }
            // The top 7 bits of word 12 fold into words 0 and 2, then word 12 is masked to 25
            // bits.
            word = value.Digits[12] >> 25;
            value.Digits[0] = value.Digits[0] ^ word;
            value.Digits[2] = value.Digits[2] ^ word << 23;
            value.Digits[12] = value.Digits[12] & 33554431u;
            for (int i = 13; i < value.Length; i++) {
                value.Digits[i] = 0u;
            }
            value.Length = 13;
        }
        /// <summary>
        /// XOR-folds up to 36 words into 18, the top word keeping 27 bits (17*32 + 27 = 571 bits).
        /// It uses the same paired-shift scheme as FoldLimbs9 with shifts 5, 7, 10 and 15 and their
        /// 32-complements.
        /// </summary>
        public static void FoldLimbs18(DIV value) {
            uint word;
            for (int i = 35; i >= 18; i--) {
                word = value.Digits[i];
                value.Digits[i - 18] = value.Digits[i - 18] ^ word << 5 ^ word << 7 ^ word << 10 ^ word << 15;
                value.Digits[i - 17] = value.Digits[i - 17] ^ word >> 27 ^ word >> 25 ^ word >> 22 ^ word >> 17;
            }
            // The top 5 bits of word 17 fold into word 0, then the mask leaves 27 bits in word 17.
            word = value.Digits[17] >> 27;
            value.Digits[0] = value.Digits[0] ^ word ^ word << 2 ^ word << 5 ^ word << 10;
            value.Digits[17] = value.Digits[17] & 134217727u;
            for (int i = 18; i < value.Length; i++) {
                value.Digits[i] = 0u;
            }
            value.Length = 18;
        }
        /// <summary>
        /// Sets target to zero with exactly the modulus's word count; the fixed-width helpers below
        /// all read that many words.
        /// </summary>
        public static void ResetToLength(ref DIV target, DIV modulus) {
            target.Length = modulus.Length;
            for (int i = 0; i < target.Length; i++) {
                target.Digits[i] = 0u;
            }
        }
        /// <summary>
        /// Sets target to 1 at modulus width: word 0 is 1 and every higher word is cleared.
        /// </summary>
        public static void SetToOne(ref DIV target, DIV modulus) {
            target.Length = modulus.Length;
            target.Digits[0] = 1u;
            for (int i = 1; i < target.Length; i++) {
                target.Digits[i] = 0u;
            }
        }
        /// <summary>
        /// Writes value into word 0 and fills words 1 onward from DIV.Zero.Digits. With a one-word
        /// modulus the copy length is 0 and only word 0 is set.
        /// </summary>
        public static void SetToSmallValue(ref DIV target, DIV modulus, uint value) {
            target.Length = modulus.Length;
            System.Array.Copy(DIV.Zero.Digits, 0, target.Digits, 1, target.Length - 1);
            target.Digits[0] = value;
        }
        /// <summary>
        /// Tests whether the low modulus.Length words hold exactly 1, ignoring value.Length and any
        /// words above that width.
        /// </summary>
        public static bool IsOne(DIV value, DIV modulus) {
            if (value.Digits[0] != 1u) {
                return false;
            }
            for (int i = 1; i < modulus.Length; i++) {
                if (value.Digits[i] != 0u) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// True when each of the low modulus.Length words is zero; value.Length itself is not
        /// consulted.
        /// </summary>
        public static bool IsZeroUpTo(DIV value, DIV modulus) {
            for (int i = 0; i < modulus.Length; i++) {
                if (value.Digits[i] != 0u) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Squares value: the same object is passed as both factors to MulModReduce, so result
        /// holds value times value, reduced.
        /// </summary>
        public static void MultiplyMod(DIV value, DIV modulus, DIV scratchA, DIV scratchB, int primeCode, ref DIV result) {
            MulModReduce(value, value, modulus, scratchA, scratchB, primeCode, ref result);
        }
        /// <summary>
        /// Full product into result via DIV.Multiply, then reduction in place by DispatchMultiply.
        /// scratchA and scratchB are overwritten by the reduction, so result must be a different
        /// object and nothing the caller keeps in them survives.
        /// </summary>
        public static void MulModReduce(DIV left, DIV right, DIV modulus, DIV scratchA, DIV scratchB, int primeCode, ref DIV result) {
            DIV.Multiply(left, right, ref result);
            DispatchMultiply(ref result, modulus, scratchA, scratchB, primeCode);
        }
        /// <summary>
        /// Chooses the reduction by primeCode: 24833 to 24837 select the fixed folding routines,
        /// and any other code falls back to DIV.Modulo. The folding routines trim Length to the
        /// highest nonzero word, while AddMod, SubtractMod and the comparisons read exactly
        /// modulus.Length words.
        /// </summary>
        public static void DispatchMultiply(ref DIV value, DIV modulus, DIV scratchA, DIV scratchB, int primeCode) {
            switch (primeCode) {
            case 24833:
                MulKaratsuba6(value, modulus, scratchA, scratchB);
                break;
            case 24834:
                MulKaratsuba7(value, modulus, scratchA, scratchB);
                break;
            case 24835:
                MulKaratsuba8(value, modulus, scratchA, scratchB);
                break;
            case 24836:
                MulKaratsuba12(value, modulus, scratchA, scratchB);
                break;
            case 24837:
                ReduceWide17(value, modulus, scratchA);
                break;
            default:
                // The generic path writes the remainder into scratchA first and copies it over
                // value, so scratchA also holds the result afterwards.
                DIV.Modulo(value, modulus, ref scratchA);
                DIV.CopyFrom(ref value, scratchA);
                break;
            }
            // Pads zero words up to the modulus width and fixes Length there, undoing any trimming
            // done by the chosen routine.
            for (int i = value.Length; i < modulus.Length; i++) {
                value.Digits[i] = 0u;
            }
            value.Length = modulus.Length;
        }
        /// <summary>
        /// Compares the low modulus.Length words from the top word down and returns 1, -1 or 0 at
        /// the first difference. Length fields are ignored, so both values must be padded to
        /// modulus width. Example with width 2: words (high 1, low 5) against (high 1, low 4)
        /// differ only in word 0 and return 1.
        /// </summary>
        public static int CompareMagnitude(DIV left, DIV right, DIV modulus) {
            for (int i = modulus.Length - 1; i >= 0; i--) {
                if (left.Digits[i] != right.Digits[i]) {
                    return left.Digits[i] > right.Digits[i] ? 1 : -1;
                }
            }
            return 0;
        }
        /// <summary>
        /// Raises value to exponent with DIV.ModPow, then pads the result with zero words up to the
        /// modulus width, since the power may come back with fewer words.
        /// </summary>
        public static void ReduceInto(DIV value, DIV exponent, DIV modulus, ref DIV result) {
            DIV.ModPow(value, exponent, modulus, ref result);
            for (int i = result.Length; i < modulus.Length; i++) {
                result.Digits[i] = 0u;
            }
            result.Length = modulus.Length;
        }
        /// <summary>
        /// Adds two values already below the modulus and subtracts the modulus once if the sum
        /// carried out of the top word or is at least the modulus, so the result stays below the
        /// modulus. result may be left or right, since each word is read before it is written.
        /// </summary>
        public static void AddMod(DIV left, DIV right, DIV modulus, ref DIV result) {
            uint carry = 0u;
            uint sum;
            for (int i = 0; i < modulus.Length; i++) {
                // Splitting each word into its low 31 bits and top bit prevents overflow: low
                // parts plus carry fit in 32 bits, and carry counts the two top bits plus bit 31
                // of that sum (0 to 3). Bit 31 stored is the count's low bit, and the rest moves
                // on. Example: 0xFFFFFFFF plus 1 gives sum 0x80000000, carry 2, stored word 0,
                // carry 1 onward.
                sum = (left.Digits[i] & 2147483647u) + (right.Digits[i] & 2147483647u) + carry;
                carry = (left.Digits[i] >> 31) + (right.Digits[i] >> 31) + (sum >> 31);
                result.Digits[i] = sum & 2147483647u | carry << 31;
                carry >>= 1;
            }
            // A carry out of the top word means the true sum exceeds the width; the wrapping
            // subtraction of the modulus then lands on the right value and its final borrow is
            // dropped.
            if (carry != 0u || CompareMagnitude(result, modulus, modulus) >= 0) {
                // borrow is either 0 or all ones. While borrowing, a word subtracts digit + 1 and
                // the borrow clears only if the word was strictly greater than digit, since an
                // equal word minus one more wraps to 0xFFFFFFFF and borrows again.
                uint borrow = 0u;
                for (int i = 0; i < modulus.Length; i++) {
                    uint digit = modulus.Digits[i];
                    if (borrow != 0u) {
                        if (result.Digits[i] > digit) {
                            borrow = 0u;
                        }
                        result.Digits[i] = result.Digits[i] - digit - 1u;
                    } else {
                        if (result.Digits[i] < digit) {
                            borrow = ~borrow;
                        }
                        result.Digits[i] -= digit;
                    }
                }
            }
            // Length is fixed at modulus width whichever path ran.
            result.Length = modulus.Length;
        }
        /// <summary>
        /// Returns left minus right in the range below the modulus, for inputs already below it. It
        /// uses a plain borrow chain when left is not smaller, otherwise one pass computing left +
        /// modulus - right word by word. result may alias left or right, since word i of each is
        /// read before word i is written.
        /// </summary>
        public static void SubtractMod(DIV left, DIV right, DIV modulus, ref DIV result) {
            // When left is not smaller, the plain borrow chain cannot end with a borrow, so the
            // modulus is not involved.
            if (CompareMagnitude(left, right, modulus) >= 0) {
                uint borrow = 0u;
                for (int i = 0; i < modulus.Length; i++) {
                    uint digit = right.Digits[i];
                    if (borrow != 0u) {
                        if (left.Digits[i] > digit) {
                            borrow = 0u;
                        }
                        result.Digits[i] = left.Digits[i] - digit - 1u;
                    } else {
                        if (left.Digits[i] < digit) {
                            borrow = ~borrow;
                        }
                        result.Digits[i] = left.Digits[i] - digit;
                    }
                }
            } else {
                // The addition uses AddMod's 31-bit split and the subtraction its 0-or-all-ones
                // borrow, both advanced word by word in one loop. The final carry and borrow
                // cancel because left + modulus exceeds right. One-word example with modulus 7:
                // left 2, right 5 gives 2 + 7 - 5 = 4.
                uint carry = 0u;
                uint borrow = 0u;
                for (int i = 0; i < modulus.Length; i++) {
                    uint sum = (left.Digits[i] & 2147483647u) + (modulus.Digits[i] & 2147483647u) + carry;
                    carry = (left.Digits[i] >> 31) + (modulus.Digits[i] >> 31) + (sum >> 31);
                    sum = sum & 2147483647u | carry << 31;
                    carry >>= 1;
                    uint digit = right.Digits[i];
                    if (borrow != 0u) {
                        if (sum > digit) {
                            borrow = 0u;
                        }
                        result.Digits[i] = sum - digit - 1u;
                    } else {
                        if (sum < digit) {
                            borrow = ~borrow;
                        }
                        result.Digits[i] = sum - digit;
                    }
                }
            }
            result.Length = modulus.Length;
        }
        /// <summary>
        /// Divides by two modulo an odd modulus. An even value is shifted right one bit across the
        /// modulus width, and an odd value first has the modulus added so the sum is even. The sum
        /// can be one bit wider than the modulus, so it uses a word at index modulus.Length, and
        /// Digits must have room for it. Example with modulus 7: 3 + 7 = 10, halved to 5, and 2*5 =
        /// 10 = 3 mod 7.
        /// </summary>
        public static void HalveMod(DIV value, DIV modulus, ref DIV result) {
            if ((value.Digits[0] & 1u) != 0u) {
                uint carry = 0u;
                for (int i = 0; i < modulus.Length; i++) {
                    uint sum = (value.Digits[i] & 2147483647u) + (modulus.Digits[i] & 2147483647u) + carry;
                    carry = (value.Digits[i] >> 31) + (modulus.Digits[i] >> 31) + (sum >> 31);
                    result.Digits[i] = sum & 2147483647u | carry << 31;
                    carry >>= 1;
                }
                // The final carry becomes the extra top word, so its bit shifts into the top
                // modulus word below.
                result.Digits[modulus.Length] = carry;
                for (int i = 0; i < modulus.Length; i++) {
                    // Shifting from word 0 upward reads word i + 1 before that word is rewritten,
                    // which keeps in-place use correct when result is value.
                    result.Digits[i] = result.Digits[i] >> 1 | result.Digits[i + 1] << 31;
                }
            } else {
                // Even value: a straight one-bit right shift across the modulus width, with
                // nothing shifted into the top word.
                for (int i = 0; i < modulus.Length - 1; i++) {
                    result.Digits[i] = value.Digits[i] >> 1 | value.Digits[i + 1] << 31;
                }
                result.Digits[modulus.Length - 1] = value.Digits[modulus.Length - 1] >> 1;
            }
            result.Length = modulus.Length;
        }
        /// <summary>
        /// Computes value divided by divisor modulo an odd modulus with the binary extended
        /// Euclidean method, without forming the inverse first. first and second start as divisor
        /// and the modulus, with factors value and 0. Each step keeps factor * divisor = value *
        /// side (mod modulus) for both sides, so when a side reaches 1 its factor is the quotient.
        /// The divisor must be nonzero and coprime to the modulus; a zero divisor would never leave
        /// the first halving loop, and callers here check for zero first.
        /// </summary>
        public static void ModInverseBinary(DIV value, DIV divisor, DIV modulus, ref DIV result) {
            DIV first = new DIV();
            DIV second = new DIV();
            DIV firstFactor = new DIV();
            DIV secondFactor = new DIV();
            DIV.CopyFrom(ref first, divisor);
            DIV.CopyFrom(ref second, modulus);
            DIV.CopyFrom(ref firstFactor, value);
            ResetToLength(ref secondFactor, modulus);
            // Stops as soon as either side reaches 1; halving and subtraction are done with
            // HalveMod and SubtractMod so the factors stay reduced.
            while (!IsOne(first, modulus) && !IsOne(second, modulus)) {
                while ((first.Digits[0] & 1u) == 0u) {
                    HalveMod(first, modulus, ref first);
                    HalveMod(firstFactor, modulus, ref firstFactor);
                }
                while ((second.Digits[0] & 1u) == 0u) {
                    HalveMod(second, modulus, ref second);
                    HalveMod(secondFactor, modulus, ref secondFactor);
                }
                // The larger side is reduced by the smaller, keeping both sides non-negative while
                // the invariant holds for the factors.
                if (CompareMagnitude(first, second, modulus) >= 0) {
                    SubtractMod(first, second, modulus, ref first);
                    SubtractMod(firstFactor, secondFactor, modulus, ref firstFactor);
                } else {
                    SubtractMod(second, first, modulus, ref second);
                    SubtractMod(secondFactor, firstFactor, modulus, ref secondFactor);
                }
            }
            // If first ended at 1 its factor is the quotient; otherwise second reached 1 and its
            // factor is used.
            if (IsOne(first, modulus)) {
                DIV.CopyFrom(ref result, firstFactor);
            } else {
                DIV.CopyFrom(ref result, secondFactor);
            }
            result.Length = modulus.Length;
        }
        /// <summary>
        /// Finds a square root of value modulo an odd prime modulus, choosing the method by the
        /// modulus's low bits, and returns false when none is found; result is written only on
        /// success. A modulus of 3 mod 4 uses one power, 5 mod 8 uses Atkin's method, and the
        /// remaining 1 mod 8 case runs randomized Lucas-sequence trials. The first two branches
        /// square their candidate and compare it with value before accepting it. An even modulus
        /// matches no branch and returns false.
        /// </summary>
        public static bool SqrtMod(DIV value, DIV modulus, int primeCode, ref DIV result) {
            bool found = false;
            if ((modulus.Digits[0] & 3u) == 3u) {
                DIV candidate = new DIV();
                DIV exponent = new DIV();
                DIV scratchA = new DIV();
                DIV scratchB = new DIV();
                DIV check = new DIV();
                // exponent = (modulus >> 2) + 1, which equals (modulus + 1)/4 for a modulus of 3
                // mod 4. With modulus 7 it is 2: value 2 gives candidate 4, whose square 16 is 2
                // mod 7, so the check passes.
                DIV.CopyFrom(ref exponent, modulus);
                DIV.ShiftRight(exponent, 2);
                DIV.Increment(exponent);
                ReduceInto(value, exponent, modulus, ref candidate);
                MultiplyMod(candidate, modulus, scratchA, scratchB, primeCode, ref check);
                found = CompareMagnitude(value, check, modulus) == 0;
                if (found) {
                    DIV.CopyFrom(ref result, candidate);
                }
            } else if ((modulus.Digits[0] & 7u) == 5u) {
                DIV work = new DIV();
                DIV scratchA = new DIV();
                DIV scratchB = new DIV();
                DIV root = new DIV();
                DIV doubled = new DIV();
                DIV imaginary = new DIV();
                // Atkin's steps: v = (2*value)^((modulus - 5)/8) from the shift by 3, i =
                // 2*value*v^2, root = value*v*(i - 1). Example with modulus 13 and value 10:
                // 2*value = 7, v = 7, i = 5, root = 10*7*4 = 7 mod 13, and 7^2 = 49 = 10 mod 13.
                DIV.CopyFrom(ref work, modulus);
                DIV.ShiftRight(work, 3);
                AddMod(value, value, modulus, ref doubled);
                ReduceInto(doubled, work, modulus, ref root);
                MultiplyMod(root, modulus, scratchA, scratchB, primeCode, ref work);
                MulModReduce(doubled, work, modulus, scratchA, scratchB, primeCode, ref imaginary);
                // scratchA is loaded with 1 and consumed at once by the subtraction, before the
                // next MulModReduce overwrites it.
                SetToOne(ref scratchA, modulus);
                SubtractMod(imaginary, scratchA, modulus, ref imaginary);
                MulModReduce(imaginary, root, modulus, scratchA, scratchB, primeCode, ref work);
                MulModReduce(work, value, modulus, scratchA, scratchB, primeCode, ref root);
                MultiplyMod(root, modulus, scratchA, scratchB, primeCode, ref work);
                found = CompareMagnitude(work, value, modulus) == 0;
                if (found) {
                    DIV.CopyFrom(ref result, root);
                }
            } else if ((modulus.Digits[0] & 3u) == 1u) {
                DIV check = new DIV();
                DIV scratchA = new DIV();
                DIV scratchB = new DIV();
                DIV fourValue = new DIV();
                DIV lucasU = new DIV();
                DIV randomP = new DIV();
                DIV valueCopy = new DIV();
                DIV lucasV = new DIV();
                DIV exponent = new DIV();
                // Loops until a trial either yields a root or leads the method to report none.
                // Draws where TrySqrtModFull fails, or where U lands on 1 or -1 without a root,
                // start a new trial with a fresh random P. The loop leaves only through its two
                // returns.
                while (true) {
                    // A random word string of modulus width, reduced by DispatchMultiply, becomes
                    // P; value is copied so the Lucas run gets its own Q.
                    DIV.Randomize(randomP, modulus.Length);
                    DispatchMultiply(ref randomP, modulus, scratchA, scratchB, primeCode);
                    DIV.CopyFrom(ref valueCopy, value);
                    // exponent = (modulus >> 1) + 1, which is (modulus + 1)/2 for an odd modulus.
                    DIV.CopyFrom(ref exponent, modulus);
                    DIV.ShiftRightOne(exponent);
                    DIV.Increment(exponent);
                    if (TrySqrtModFull(exponent, randomP, valueCopy, modulus, primeCode, ref lucasU, ref lucasV)) {
                        MultiplyMod(lucasV, modulus, scratchA, scratchB, primeCode, ref check);
                        AddMod(valueCopy, valueCopy, modulus, ref fourValue);
                        AddMod(fourValue, fourValue, modulus, ref fourValue);
                        // When V^2 equals 4*value, V/2 squares to value, so halving V gives the
                        // root.
                        if (CompareMagnitude(check, fourValue, modulus) == 0) {
                            HalveMod(lucasV, modulus, ref result);
                            return true;
                        }
                        // A U other than 1 or -1 makes the method return false, treating value as
                        // having no root.
                        if (!IsOne(lucasU, modulus)) {
                            SetToOne(ref scratchA, modulus);
                            AddMod(lucasU, scratchA, modulus, ref fourValue);
                            if (!IsZeroUpTo(fourValue, modulus)) {
                                return false;
                            }
                        }
                    }
                }
            }
            return found;
        }
        /// <summary>
        /// Computes the inverse of value modulo an odd modulus by the same loop as ModInverseBinary
        /// with numerator 1. Example with modulus 7 and value 3: second becomes 4 with factor 6 and
        /// is halved twice to 1 with factor 5. first then drops to 2, and the result is 5, since
        /// 3*5 = 15 = 1 mod 7.
        /// </summary>
        public static void ModInverse(DIV value, DIV modulus, ref DIV result) {
            DIV first = new DIV();
            DIV second = new DIV();
            DIV firstFactor = new DIV();
            DIV secondFactor = new DIV();
            DIV.CopyFrom(ref first, value);
            DIV.CopyFrom(ref second, modulus);
            SetToOne(ref firstFactor, modulus);
            ResetToLength(ref secondFactor, modulus);
            while (!IsOne(first, modulus) && !IsOne(second, modulus)) {
                while ((first.Digits[0] & 1u) == 0u) {
                    HalveMod(first, modulus, ref first);
                    HalveMod(firstFactor, modulus, ref firstFactor);
                }
                while ((second.Digits[0] & 1u) == 0u) {
                    HalveMod(second, modulus, ref second);
                    HalveMod(secondFactor, modulus, ref secondFactor);
                }
                if (CompareMagnitude(first, second, modulus) >= 0) {
                    SubtractMod(first, second, modulus, ref first);
                    SubtractMod(firstFactor, secondFactor, modulus, ref firstFactor);
                } else {
                    SubtractMod(second, first, modulus, ref second);
                    SubtractMod(secondFactor, firstFactor, modulus, ref secondFactor);
                }
            }
            if (IsOne(first, modulus)) {
                DIV.CopyFrom(ref result, firstFactor);
            } else {
                DIV.CopyFrom(ref result, secondFactor);
            }
            result.Length = modulus.Length;
        }
        /// <summary>
        /// Evaluates the Lucas sequences U and V for P = pValue and Q = qValue at index exponent by
        /// left-to-right doubling, leaving them in uValue and vValue. It starts from index 1 (U =
        /// 1, V = P). For each lower exponent bit it applies U' = U*V and V' = (V^2 + D*U^2)/2,
        /// where D = P^2 - 4Q. On a set bit it then steps to the next index with U = (P*U + V)/2
        /// and V = (P*V + D*U)/2. It returns false without looping when D is zero.
        /// </summary>
        public static bool TrySqrtModFull(DIV exponent, DIV pValue, DIV qValue, DIV modulus, int primeCode, ref DIV uValue, ref DIV vValue) {
            DIV temp = new DIV();
            DIV scratchA = new DIV();
            DIV scratchB = new DIV();
            DIV product = new DIV();
            DIV discriminant = new DIV();
            SetToOne(ref uValue, modulus);
            DIV.CopyFrom(ref vValue, pValue);
            MultiplyMod(pValue, modulus, scratchA, scratchB, primeCode, ref discriminant);
            AddMod(qValue, qValue, modulus, ref scratchA);
            AddMod(scratchA, scratchA, modulus, ref scratchA);
            SubtractMod(discriminant, scratchA, modulus, ref discriminant);
            if (IsZeroUpTo(discriminant, modulus)) {
                return false;
            }
            for (int bit = DIV.BitLength(exponent) - 2; bit >= 0; bit--) {
                // scratchA doubles as reduction scratch and as AddMod's output, so each sum placed
                // in it is halved into temp before the next multiplication overwrites it.
                MultiplyMod(uValue, modulus, scratchA, scratchB, primeCode, ref temp);
                MulModReduce(temp, discriminant, modulus, scratchA, scratchB, primeCode, ref product);
                MultiplyMod(vValue, modulus, scratchA, scratchB, primeCode, ref temp);
                AddMod(temp, product, modulus, ref scratchA);
                HalveMod(scratchA, modulus, ref temp);
                // U*V uses the old U and V; both new values wait in product and temp until the
                // copies below.
                MulModReduce(uValue, vValue, modulus, scratchA, scratchB, primeCode, ref product);
                DIV.CopyFrom(ref uValue, product);
                DIV.CopyFrom(ref vValue, temp);
                // On a set bit, new U and V are both computed from the doubled pair before either
                // is replaced.
                if (DIV.TestBit(exponent, bit)) {
                    MulModReduce(discriminant, uValue, modulus, scratchA, scratchB, primeCode, ref temp);
                    MulModReduce(pValue, vValue, modulus, scratchA, scratchB, primeCode, ref product);
                    AddMod(product, temp, modulus, ref scratchA);
                    HalveMod(scratchA, modulus, ref product);
                    MulModReduce(pValue, uValue, modulus, scratchA, scratchB, primeCode, ref temp);
                    AddMod(temp, vValue, modulus, ref scratchA);
                    HalveMod(scratchA, modulus, ref temp);
                    DIV.CopyFrom(ref uValue, temp);
                    DIV.CopyFrom(ref vValue, product);
                }
            }
            return true;
        }
        /// <summary>
        /// Doubles a Jacobian point (X, Y, Z standing for X/Z^2, Y/Z^3) on y^2 = x^3 + a*x + b. It
        /// uses M = 3X^2 + a*Z^4, S = 4X*Y^2, X' = M^2 - 2S, Y' = M(S - X') - 8Y^4 and Z' = 2Y*Z. A
        /// pointX with Length 0 is infinity and only resultX's Length is set. scratch must hold at
        /// least six DIVs, and the results serve as intermediates, so they must be objects separate
        /// from the inputs.
        /// </summary>
        public static void ComputeInverseChain(DIV pointX, DIV pointY, DIV pointZ, DIV modulus, DIV curveA, int primeCode, DIV[] scratch, ref DIV resultX, ref DIV resultY, ref DIV resultZ) {
            if (pointX.Length == 0) {
                resultX.Length = 0;
            } else {
                DIV temp0 = scratch[0];
                DIV temp1 = scratch[1];
                DIV temp2 = scratch[2];
                DIV temp3 = scratch[3];
                DIV scratchA = scratch[4];
                DIV scratchB = scratch[5];
                // When a is zero the a*Z^4 term is not computed; temp0 is just set to zero.
                if (!IsZeroUpTo(curveA, modulus)) {
                    MultiplyMod(pointZ, modulus, scratchA, scratchB, primeCode, ref temp0);
                    MultiplyMod(temp0, modulus, scratchA, scratchB, primeCode, ref temp2);
                    MulModReduce(curveA, temp2, modulus, scratchA, scratchB, primeCode, ref temp0);
                } else {
                    ResetToLength(ref temp0, modulus);
                }
                MultiplyMod(pointX, modulus, scratchA, scratchB, primeCode, ref temp1);
                AddMod(temp1, temp1, modulus, ref temp2);
                AddMod(temp2, temp1, modulus, ref temp1);
                AddMod(temp0, temp1, modulus, ref temp2);
                // temp0 = 2Y feeds both Z' = 2Y*Z and (2Y)^2 = 4Y^2, from which S = 4Y^2*X and
                // 16Y^4 follow.
                AddMod(pointY, pointY, modulus, ref temp0);
                MulModReduce(temp0, pointZ, modulus, scratchA, scratchB, primeCode, ref resultZ);
                MultiplyMod(temp0, modulus, scratchA, scratchB, primeCode, ref resultY);
                MulModReduce(resultY, pointX, modulus, scratchA, scratchB, primeCode, ref temp3);
                MultiplyMod(resultY, modulus, scratchA, scratchB, primeCode, ref temp0);
                // Halving 16Y^4 gives 8Y^4, kept in resultY until the final subtraction.
                HalveMod(temp0, modulus, ref resultY);
                // temp2 holds M here; M^2 - 2S becomes X', and M(S - X') - 8Y^4 is built in temp0
                // and copied last because resultY is still an operand.
                MultiplyMod(temp2, modulus, scratchA, scratchB, primeCode, ref temp0);
                AddMod(temp3, temp3, modulus, ref temp1);
                SubtractMod(temp0, temp1, modulus, ref resultX);
                SubtractMod(temp3, resultX, modulus, ref temp0);
                MulModReduce(temp0, temp2, modulus, scratchA, scratchB, primeCode, ref temp1);
                SubtractMod(temp1, resultY, modulus, ref temp0);
                DIV.CopyFrom(ref resultY, temp0);
            }
        }
        /// <summary>
        /// Same doubling as ComputeInverseChain for curves with a = -3. M = 3X^2 - 3Z^4 is formed
        /// as 3(X - Z^2)(X + Z^2), which avoids computing Z^4 and the multiplication by a.
        /// </summary>
        public static void ComputeInverseChainAlt(DIV pointX, DIV pointY, DIV pointZ, DIV modulus, int primeCode, DIV[] scratch, ref DIV resultX, ref DIV resultY, ref DIV resultZ) {
            if (pointX.Length == 0) {
                resultX.Length = 0;
            } else {
                DIV temp0 = scratch[0];
                DIV temp1 = scratch[1];
                DIV temp2 = scratch[2];
                DIV temp3 = scratch[3];
                DIV scratchA = scratch[4];
                DIV scratchB = scratch[5];
                MultiplyMod(pointZ, modulus, scratchA, scratchB, primeCode, ref temp0);
                SubtractMod(pointX, temp0, modulus, ref temp2);
                AddMod(pointX, temp0, modulus, ref temp1);
                MulModReduce(temp1, temp2, modulus, scratchA, scratchB, primeCode, ref temp0);
                // scratchA holds 2(X - Z^2)(X + Z^2) only until the next line adds the third copy,
                // before any reduction reuses it.
                AddMod(temp0, temp0, modulus, ref scratchA);
                AddMod(scratchA, temp0, modulus, ref temp2);
                AddMod(pointY, pointY, modulus, ref temp0);
                MulModReduce(temp0, pointZ, modulus, scratchA, scratchB, primeCode, ref resultZ);
                MultiplyMod(temp0, modulus, scratchA, scratchB, primeCode, ref resultY);
                MulModReduce(resultY, pointX, modulus, scratchA, scratchB, primeCode, ref temp3);
                MultiplyMod(resultY, modulus, scratchA, scratchB, primeCode, ref temp0);
                HalveMod(temp0, modulus, ref resultY);
                MultiplyMod(temp2, modulus, scratchA, scratchB, primeCode, ref temp0);
                AddMod(temp3, temp3, modulus, ref temp1);
                SubtractMod(temp0, temp1, modulus, ref resultX);
                SubtractMod(temp3, resultX, modulus, ref temp0);
                MulModReduce(temp0, temp2, modulus, scratchA, scratchB, primeCode, ref temp1);
                SubtractMod(temp1, resultY, modulus, ref temp0);
                DIV.CopyFrom(ref resultY, temp0);
            }
        }
        /// <summary>
        /// Adds an affine point (addX, addY) to a Jacobian point and returns a Jacobian result. It
        /// uses U = addX*Z^2, S = addY*Z^3, H = U - X and R = S - Y. Then X' = R^2 - 2H^2*X - H^3,
        /// Y' = R(H^2*X - X') - H^3*Y and Z' = Z*H. If either side has X Length 0 the other is
        /// returned, the affine one with Z = 1. scratch must hold at least seven DIVs.
        /// </summary>
        public static void ComputeTripleChain(DIV pointX, DIV pointY, DIV pointZ, DIV addX, DIV addY, DIV modulus, int primeCode, DIV[] scratch, ref DIV resultX, ref DIV resultY, ref DIV resultZ) {
            if (addX.Length == 0) {
                DIV.CopyFrom(ref resultX, pointX);
                DIV.CopyFrom(ref resultY, pointY);
                DIV.CopyFrom(ref resultZ, pointZ);
            } else if (pointX.Length == 0) {
                DIV.CopyFrom(ref resultX, addX);
                DIV.CopyFrom(ref resultY, addY);
                SetToOne(ref resultZ, modulus);
            } else {
                DIV temp0 = scratch[0];
                DIV temp1 = scratch[1];
                DIV temp2 = scratch[2];
                DIV temp3 = scratch[3];
                DIV temp4 = scratch[4];
                DIV scratchA = scratch[5];
                DIV scratchB = scratch[6];
                MultiplyMod(pointZ, modulus, scratchA, scratchB, primeCode, ref temp1);
                MulModReduce(temp1, pointZ, modulus, scratchA, scratchB, primeCode, ref temp2);
                MulModReduce(temp1, addX, modulus, scratchA, scratchB, primeCode, ref temp0);
                SubtractMod(temp0, pointX, modulus, ref temp1);
                MulModReduce(temp2, addY, modulus, scratchA, scratchB, primeCode, ref temp0);
                SubtractMod(temp0, pointY, modulus, ref temp2);
                // H = 0 means the same x: an equal y makes this a doubling of the affine point
                // with Z = 1, sent to ComputeInverseChainAlt, and a different y gives infinity.
                if (IsZeroUpTo(temp1, modulus)) {
                    if (IsZeroUpTo(temp2, modulus)) {
                        DIV one = new DIV();
                        SetToOne(ref one, modulus);
                        ComputeInverseChainAlt(addX, addY, one, modulus, primeCode, scratch, ref resultX, ref resultY, ref resultZ);
                    } else {
                        resultX.Length = 0;
                    }
                } else {
                    // Z' is written before temp1 (H) is reused; temp3 then becomes H^2, temp4
                    // becomes H^3, and temp3 is replaced by H^2*X.
                    MulModReduce(pointZ, temp1, modulus, scratchA, scratchB, primeCode, ref resultZ);
                    MultiplyMod(temp1, modulus, scratchA, scratchB, primeCode, ref temp3);
                    MulModReduce(temp3, temp1, modulus, scratchA, scratchB, primeCode, ref temp4);
                    MulModReduce(temp3, pointX, modulus, scratchA, scratchB, primeCode, ref temp0);
                    DIV.CopyFrom(ref temp3, temp0);
                    AddMod(temp3, temp3, modulus, ref temp1);
                    MultiplyMod(temp2, modulus, scratchA, scratchB, primeCode, ref resultX);
                    SubtractMod(resultX, temp1, modulus, ref temp0);
                    SubtractMod(temp0, temp4, modulus, ref resultX);
                    SubtractMod(temp3, resultX, modulus, ref temp0);
                    MulModReduce(temp0, temp2, modulus, scratchA, scratchB, primeCode, ref temp3);
                    MulModReduce(temp4, pointY, modulus, scratchA, scratchB, primeCode, ref temp0);
                    SubtractMod(temp3, temp0, modulus, ref resultY);
                }
            }
        }
        /// <summary>
        /// Doubles an affine point: slope = (3x^2 + a)/(2y), x' = slope^2 - 2x, y' = slope(x - x')
        /// - y. Infinity, or y = 0 where the tangent is vertical, gives infinity.
        /// </summary>
        public static void ComputeQuadChain(DIV pointX, DIV pointY, DIV modulus, DIV curveA, int primeCode, ref DIV resultX, ref DIV resultY) {
            if (pointX.Length == 0 || IsZeroUpTo(pointY, modulus)) {
                resultX.Length = 0;
            } else {
                DIV temp0 = new DIV();
                DIV temp1 = new DIV();
                DIV slope = new DIV();
                DIV scratchA = new DIV();
                DIV scratchB = new DIV();
                // temp0 = x^2, and slope temporarily holds 3x^2 before a is added into temp1.
                MultiplyMod(pointX, modulus, scratchA, scratchB, primeCode, ref temp0);
                AddMod(temp0, temp0, modulus, ref temp1);
                AddMod(temp1, temp0, modulus, ref slope);
                AddMod(slope, curveA, modulus, ref temp1);
                AddMod(pointY, pointY, modulus, ref temp0);
                // ModInverseBinary(numerator, divisor) yields (3x^2 + a)/(2y) in one call. 2y is
                // nonzero here because y was checked nonzero and the modulus is odd.
                ModInverseBinary(temp1, temp0, modulus, ref slope);
                MultiplyMod(slope, modulus, scratchA, scratchB, primeCode, ref temp0);
                AddMod(pointX, pointX, modulus, ref temp1);
                SubtractMod(temp0, temp1, modulus, ref resultX);
                SubtractMod(pointX, resultX, modulus, ref temp0);
                MulModReduce(slope, temp0, modulus, scratchA, scratchB, primeCode, ref temp1);
                SubtractMod(temp1, pointY, modulus, ref resultY);
            }
        }
        /// <summary>
        /// Adds two affine points: slope = (y2 - y1)/(x2 - x1), x3 = slope^2 - x1 - x2, y3 =
        /// slope(x1 - x3) - y1. Infinity on either side returns the other. Equal x with equal y
        /// goes to ComputeQuadChain, and equal x with different y gives infinity, which also keeps
        /// a zero divisor away from ModInverseBinary.
        /// </summary>
        public static void GcdStyleStep(DIV firstX, DIV firstY, DIV secondX, DIV secondY, DIV modulus, DIV curveA, int primeCode, ref DIV resultX, ref DIV resultY) {
            if (firstX.Length == 0) {
                DIV.CopyFrom(ref resultX, secondX);
                DIV.CopyFrom(ref resultY, secondY);
            } else if (secondX.Length == 0) {
                DIV.CopyFrom(ref resultX, firstX);
                DIV.CopyFrom(ref resultY, firstY);
            } else {
                DIV temp0 = new DIV();
                DIV deltaX = new DIV();
                DIV deltaY = new DIV();
                DIV slope = new DIV();
                DIV scratchA = new DIV();
                DIV scratchB = new DIV();
                SubtractMod(secondX, firstX, modulus, ref deltaX);
                SubtractMod(secondY, firstY, modulus, ref deltaY);
                if (IsZeroUpTo(deltaX, modulus)) {
                    if (IsZeroUpTo(deltaY, modulus)) {
                        ComputeQuadChain(firstX, firstY, modulus, curveA, primeCode, ref resultX, ref resultY);
                    } else {
                        resultX.Length = 0;
                    }
                } else {
                    // slope = deltaY/deltaX, and deltaX is nonzero on this path; deltaX is then
                    // reused to hold slope^2.
                    ModInverseBinary(deltaY, deltaX, modulus, ref slope);
                    MultiplyMod(slope, modulus, scratchA, scratchB, primeCode, ref deltaX);
                    SubtractMod(deltaX, firstX, modulus, ref temp0);
                    SubtractMod(temp0, secondX, modulus, ref resultX);
                    SubtractMod(firstX, resultX, modulus, ref deltaX);
                    MulModReduce(slope, deltaX, modulus, scratchA, scratchB, primeCode, ref temp0);
                    SubtractMod(temp0, firstY, modulus, ref resultY);
                }
            }
        }
        /// <summary>
        /// Converts a Jacobian point to affine: with inverse = 1/Z it returns x = X/Z^2 and y =
        /// Y/Z^3. resultX first holds 1/Z^3 as a temporary, so the y line must run before X/Z^2
        /// overwrites it. Z must be nonzero, which ModExpWindow checks.
        /// </summary>
        public static void MulPairMod(DIV pointX, DIV pointY, DIV pointZ, DIV modulus, int primeCode, ref DIV resultX, ref DIV resultY) {
            DIV inverse = new DIV();
            DIV inverseSquared = new DIV();
            DIV scratchA = new DIV();
            DIV scratchB = new DIV();
            ModInverse(pointZ, modulus, ref inverse);
            MultiplyMod(inverse, modulus, scratchA, scratchB, primeCode, ref inverseSquared);
            MulModReduce(inverse, inverseSquared, modulus, scratchA, scratchB, primeCode, ref resultX);
            MulModReduce(pointY, resultX, modulus, scratchA, scratchB, primeCode, ref resultY);
            MulModReduce(pointX, inverseSquared, modulus, scratchA, scratchB, primeCode, ref resultX);
        }
        /// <summary>
        /// Multiplies an affine point by scalar using Jacobian coordinates. From the top bit down
        /// to bit 1 it adds the point when the bit is set and then doubles, and bit 0 gets a final
        /// add with no double. Example with scalar 6 (binary 110): bit 2 gives 2P, bit 1 gives 2(2P
        /// + P) = 6P, and bit 0 adds nothing. The result is converted to affine, or reported as
        /// infinity when the accumulator ends at infinity or with Z zero.
        /// </summary>
        public static void ModExpWindow(DIV pointX, DIV pointY, DIV modulus, DIV curveA, DIV scalar, int primeCode, ref DIV resultX, ref DIV resultY) {
            DIV accX = new DIV();
            DIV accY = new DIV();
            DIV accZ = new DIV();
            DIV sumX = new DIV();
            DIV sumY = new DIV();
            DIV sumZ = new DIV();
            // Seven scratch values, because ComputeTripleChain indexes up to scratch[6] and the
            // doubling routines up to scratch[5].
            DIV[] scratch = new DIV[7];
            for (int i = 0; i < scratch.Length; i++) {
                scratch[i] = new DIV();
            }
            // Tests whether a + 3 is zero modulo the modulus to choose the cheaper doubling. accX
            // is borrowed for the test and then given Length 0, so the accumulator starts at
            // infinity.
            SetToSmallValue(ref accX, modulus, 3u);
            AddMod(curveA, accX, modulus, ref accX);
            bool curveAIsMinusThree = IsZeroUpTo(accX, modulus);
            accX.Length = 0;
            // The loop stops at bit 1 so the lowest bit is added without a following double.
            for (int bit = DIV.BitLength(scalar) - 1; bit >= 1; bit--) {
                if (DIV.TestBit(scalar, bit)) {
                    ComputeTripleChain(accX, accY, accZ, pointX, pointY, modulus, primeCode, scratch, ref sumX, ref sumY, ref sumZ);
                } else {
                    DIV.CopyFrom(ref sumX, accX);
                    DIV.CopyFrom(ref sumY, accY);
                    DIV.CopyFrom(ref sumZ, accZ);
                }
                // The doubling routine is fixed once per call by the a + 3 test above.
                if (curveAIsMinusThree) {
                    ComputeInverseChainAlt(sumX, sumY, sumZ, modulus, primeCode, scratch, ref accX, ref accY, ref accZ);
                } else {
                    ComputeInverseChain(sumX, sumY, sumZ, modulus, curveA, primeCode, scratch, ref accX, ref accY, ref accZ);
                }
            }
            if (DIV.TestBit(scalar, 0)) {
                ComputeTripleChain(accX, accY, accZ, pointX, pointY, modulus, primeCode, scratch, ref sumX, ref sumY, ref sumZ);
                DIV.CopyFrom(ref accX, sumX);
                DIV.CopyFrom(ref accY, sumY);
                DIV.CopyFrom(ref accZ, sumZ);
            }
            // A zero Z would leave no inverse for the affine conversion, so it is reported like
            // infinity: resultX Length 0 and resultY zero.
            if (accX.Length != 0 && !IsZeroUpTo(accZ, modulus)) {
                MulPairMod(accX, accY, accZ, modulus, primeCode, ref resultX, ref resultY);
            } else {
                resultX.Length = 0;
                ResetToLength(ref resultY, modulus);
            }
        }
        /// <summary>
        /// Recovers y for a given x on y^2 = x^3 + a*x + b: it forms the right side, takes a root
        /// with SqrtMod, and returns false when there is none. resultY is written only on success.
        /// </summary>
        public static bool CheckResidueFlag(int parity, DIV pointX, DIV curveA, DIV curveB, DIV modulus, int primeCode, ref DIV resultY) {
            DIV temp = new DIV();
            DIV scratchA = new DIV();
            DIV scratchB = new DIV();
            DIV rightSide = new DIV();
            MulModReduce(pointX, pointX, modulus, scratchA, scratchB, primeCode, ref temp);
            MulModReduce(temp, pointX, modulus, scratchA, scratchB, primeCode, ref rightSide);
            MulModReduce(curveA, pointX, modulus, scratchA, scratchB, primeCode, ref temp);
            AddMod(rightSide, temp, modulus, ref rightSide);
            AddMod(rightSide, curveB, modulus, ref rightSide);
            bool found = SqrtMod(rightSide, modulus, primeCode, ref temp);
            if (found) {
                // parity is compared with bit 0 of the root; when it differs, modulus minus the
                // root is used, whose low bit is the opposite one for an odd modulus.
                if ((int)(temp.Digits[0] & 1u) == parity) {
                    DIV.CopyFrom(ref resultY, temp);
                } else {
                    SubtractMod(modulus, temp, modulus, ref resultY);
                }
            }
            return found;
        }
        /// <summary>
        /// Checks that (x, y) satisfies y^2 = x^3 + a*x + b by comparing both sides at modulus
        /// width.
        /// </summary>
        public static bool TestEquality(DIV pointX, DIV pointY, DIV curveA, DIV curveB, DIV modulus, int primeCode) {
            DIV rightSide = new DIV();
            DIV scratchA = new DIV();
            DIV scratchB = new DIV();
            DIV temp = new DIV();
            MultiplyMod(pointX, modulus, scratchA, scratchB, primeCode, ref rightSide);
            MulModReduce(rightSide, pointX, modulus, scratchA, scratchB, primeCode, ref temp);
            MulModReduce(pointX, curveA, modulus, scratchA, scratchB, primeCode, ref rightSide);
            AddMod(rightSide, temp, modulus, ref rightSide);
            AddMod(rightSide, curveB, modulus, ref rightSide);
            MultiplyMod(pointY, modulus, scratchA, scratchB, primeCode, ref temp);
            return CompareMagnitude(rightSide, temp, modulus) == 0;
        }
        /// <summary>
        /// Sets target to zero at modulus width via ResetToLength; the XOR-family code uses it to
        /// clear values.
        /// </summary>
        public static void AssignCopy(ref DIV target, DIV modulus) {
            ResetToLength(ref target, modulus);
        }
        /// <summary>
        /// Sets target to 1 at modulus width via SetToOne.
        /// </summary>
        public static void AssignOne(ref DIV target, DIV modulus) {
            SetToOne(ref target, modulus);
        }
        /// <summary>
        /// True when value is zero at modulus width; it compares with zero, not with the modulus.
        /// </summary>
        public static bool EqualsModulo(DIV value, DIV modulus) {
            return IsZeroUpTo(value, modulus);
        }
        /// <summary>
        /// Thin wrapper over IsOne, used by the XOR-family routines.
        /// </summary>
        public static bool IsOneCheck(DIV value, DIV modulus) {
            return IsOne(value, modulus);
        }
        /// <summary>
        /// Thin wrapper over CompareMagnitude, returning 1, -1 or 0.
        /// </summary>
        public static int CompareWith(DIV left, DIV right, DIV modulus) {
            return CompareMagnitude(left, right, modulus);
        }
        /// <summary>
        /// Word-wise XOR over the modulus width, serving as both addition and subtraction in the
        /// XOR family. result may alias either input, since word i is read before it is written.
        /// </summary>
        public static void XorInto(DIV left, DIV right, DIV modulus, ref DIV result) {
            result.Length = modulus.Length;
            for (int i = 0; i < result.Length; i++) {
                result.Digits[i] = left.Digits[i] ^ right.Digits[i];
            }
        }
        /// <summary>
        /// Reduces an XOR-family product in place: codes 24838 to 24842 pick the fold routines for
        /// 6, 8, 9, 13 and 18 words, and any other code uses the bit-by-bit ReduceModulo. Each path
        /// itself leaves Length at its target word count, so no padding follows.
        /// </summary>
        public static void ReduceByPrimeCode(ref DIV value, DIV modulus, int primeCode) {
            switch (primeCode) {
            case 24838:
                FoldLimbs6(value);
                break;
            case 24839:
                FoldLimbs8(value);
                break;
            case 24840:
                FoldLimbs9(value);
                break;
            case 24841:
                FoldLimbs13(value);
                break;
            case 24842:
                FoldLimbs18(value);
                break;
            default:
                ReduceModulo(value, modulus);
                break;
            }
        }
        /// <summary>
        /// Carry-less long division by the modulus. The modulus is shifted left so its top bit
        /// lines up with value's top bit, and for each position from the top down the shifted copy
        /// is XORed in whenever value still has that bit set. Example: a value of bit length 10 and
        /// a 4-bit modulus give shift 6, bits 9 down to 4 are tested in the loop and bit 3 after
        /// it, leaving bits 0 to 2.
        /// </summary>
        public static void ReduceModulo(DIV value, DIV modulus) {
            DIV shifted = new DIV();
            int modulusBits = DIV.BitLength(modulus);
            int shift = DIV.BitLength(value) - modulusBits;
            if (shift >= 0) {
                DIV.ShiftLeftInto(modulus, shift, shifted);
                // Bit i + modulusBits - 1 is where the shifted modulus's top bit sits at this
                // step, so the XOR clears it.
                for (int i = shift; i >= 1; i--) {
                    if (DIV.TestBit(value, i + modulusBits - 1)) {
                        for (int j = 0; j < shifted.Length; j++) {
                            value.Digits[j] = value.Digits[j] ^ shifted.Digits[j];
                        }
                    }
                    DIV.ShiftRight(shifted, 1);
                }
                // The last step, with the modulus back at shift 0, clears bit modulusBits - 1 when
                // it is set.
                if (DIV.TestBit(value, modulusBits - 1)) {
                    for (int j = 0; j < shifted.Length; j++) {
                        value.Digits[j] = value.Digits[j] ^ shifted.Digits[j];
                    }
                }
            }
            // Length is set to the modulus width even when the value was already shorter and no
            // division ran.
            value.Length = modulus.Length;
        }
        /// <summary>
        /// Carry-less product of left and right, reduced by ReduceByPrimeCode into result. For each
        /// bit position 0 to 31, shifted holds left moved up by that many bits. It is XORed into
        /// result at each word offset where right has that bit set. Example: left = right = binary
        /// 11 gives 11 XOR 110 = 101. shifted is overwritten, and result must differ from left and
        /// right because it is cleared before they are read.
        /// </summary>
        public static void ModReduceBitwise(DIV left, DIV right, DIV modulus, int primeCode, ref DIV shifted, ref DIV result) {
            AssignCopy(ref result, modulus);
            // Sized for a product twice left's width plus one word for the bits the per-bit shifts
            // push upward.
            result.Length = (left.Length << 1) + 1;
            for (int i = 0; i < result.Length; i++) {
                result.Digits[i] = 0u;
            }
            DIV.CopyFrom(ref shifted, left);
            uint mask = 1u;
            for (int bit = 0; bit < 32; bit++) {
                for (int word = 0; word < right.Length; word++) {
                    if ((right.Digits[word] & mask) != 0u) {
                        for (int j = 0; j < shifted.Length; j++) {
                            result.Digits[j + word] = result.Digits[j + word] ^ shifted.Digits[j];
                        }
                    }
                }
                DIV.ShiftLeftOne(shifted);
                mask <<= 1;
            }
            ReduceByPrimeCode(ref result, modulus, primeCode);
        }
        /// <summary>
        /// Maps each 32-bit word to two output words through spreadTable: bytes 0 and 1 give the
        /// low and high 16-bit halves of word 2i, bytes 2 and 3 those of word 2i + 1. The
        /// double-length result is then reduced in place by ReduceByPrimeCode, so result must be a
        /// different object from value.
        /// </summary>
        public static void SpreadBitsDouble(DIV value, DIV modulus, int primeCode, ref DIV result) {
            result.Length = value.Length << 1;
            for (int i = 0; i < value.Length; i++) {
                result.Digits[i << 1] = spreadTable[value.Digits[i] & 255u] | spreadTable[value.Digits[i] >> 8 & 255u] << 16;
                result.Digits[(i << 1) + 1] = spreadTable[value.Digits[i] >> 16 & 255u] | spreadTable[value.Digits[i] >> 24 & 255u] << 16;
            }
            ReduceByPrimeCode(ref result, modulus, primeCode);
        }
        /// <summary>
        /// Shifts value right by one bit across the modulus width. When bit 0 is set it first XORs
        /// in the modulus, which clears bit 0 for a modulus with bit 0 set, as InitFromBits always
        /// produces. In-place use works because word i + 1 is read before it is written.
        /// </summary>
        public static void HalveWithXor(DIV value, DIV modulus, ref DIV result) {
            if ((value.Digits[0] & 1u) == 0u) {
                for (int i = 0; i < modulus.Length - 1; i++) {
                    result.Digits[i] = value.Digits[i] >> 1 | value.Digits[i + 1] << 31;
                }
                result.Digits[modulus.Length - 1] = value.Digits[modulus.Length - 1] >> 1;
            } else {
                for (int i = 0; i < modulus.Length - 1; i++) {
                    result.Digits[i] = (value.Digits[i] ^ modulus.Digits[i]) >> 1 | (value.Digits[i + 1] ^ modulus.Digits[i + 1]) << 31;
                }
                result.Digits[modulus.Length - 1] = (value.Digits[modulus.Length - 1] ^ modulus.Digits[modulus.Length - 1]) >> 1;
            }
        }
        /// <summary>
        /// XOR-family counterpart of ModInverseBinary: returns value divided by divisor, with
        /// XorInto in place of SubtractMod and HalveWithXor in place of HalveMod. The same factor
        /// invariants hold, with XOR as the combining operation. The divisor must be nonzero, and
        /// callers check that first.
        /// </summary>
        public static void ModInverseEuclid(DIV value, DIV divisor, DIV modulus, ref DIV result) {
            DIV first = new DIV();
            DIV second = new DIV();
            DIV firstFactor = new DIV();
            DIV secondFactor = new DIV();
            DIV.CopyFrom(ref first, divisor);
            DIV.CopyFrom(ref second, modulus);
            DIV.CopyFrom(ref firstFactor, value);
            // Forces the factor to modulus width so the word-wise steps and the final copy carry
            // that width.
            firstFactor.Length = modulus.Length;
            AssignCopy(ref secondFactor, modulus);
            while (!IsOneCheck(first, modulus) && !IsOneCheck(second, modulus)) {
                while ((first.Digits[0] & 1u) == 0u) {
                    HalveWithXor(first, modulus, ref first);
                    HalveWithXor(firstFactor, modulus, ref firstFactor);
                }
                while ((second.Digits[0] & 1u) == 0u) {
                    HalveWithXor(second, modulus, ref second);
                    HalveWithXor(secondFactor, modulus, ref secondFactor);
                }
                // Only a strictly larger first is XORed with second; on a tie the else branch
                // replaces second instead.
                if (CompareWith(first, second, modulus) == 1) {
                    XorInto(first, second, modulus, ref first);
                    XorInto(firstFactor, secondFactor, modulus, ref firstFactor);
                } else {
                    XorInto(second, first, modulus, ref second);
                    XorInto(secondFactor, firstFactor, modulus, ref secondFactor);
                }
            }
            if (IsOneCheck(first, modulus)) {
                DIV.CopyFrom(ref result, firstFactor);
            } else {
                DIV.CopyFrom(ref result, secondFactor);
            }
        }
        /// <summary>
        /// Same loop as ModInverseEuclid with numerator 1, giving the plain inverse of value.
        /// </summary>
        public static void ModInverseEuclidAlt(DIV value, DIV modulus, ref DIV result) {
            DIV first = new DIV();
            DIV second = new DIV();
            DIV firstFactor = new DIV();
            DIV secondFactor = new DIV();
            DIV.CopyFrom(ref first, value);
            DIV.CopyFrom(ref second, modulus);
            AssignOne(ref firstFactor, modulus);
            AssignCopy(ref secondFactor, modulus);
            while (!IsOneCheck(first, modulus) && !IsOneCheck(second, modulus)) {
                while ((first.Digits[0] & 1u) == 0u) {
                    HalveWithXor(first, modulus, ref first);
                    HalveWithXor(firstFactor, modulus, ref firstFactor);
                }
                while ((second.Digits[0] & 1u) == 0u) {
                    HalveWithXor(second, modulus, ref second);
                    HalveWithXor(secondFactor, modulus, ref secondFactor);
                }
                if (CompareWith(first, second, modulus) == 1) {
                    XorInto(first, second, modulus, ref first);
                    XorInto(firstFactor, secondFactor, modulus, ref firstFactor);
                } else {
                    XorInto(second, first, modulus, ref second);
                    XorInto(secondFactor, firstFactor, modulus, ref secondFactor);
                }
            }
            if (IsOneCheck(first, modulus)) {
                DIV.CopyFrom(ref result, firstFactor);
            } else {
                DIV.CopyFrom(ref result, secondFactor);
            }
        }
        /// <summary>
        /// Starting from value, it repeats count = (bit length of the modulus - 1) &gt;&gt; 1
        /// times: apply SpreadBitsDouble twice, then XOR value back in. A modulus of bit length 164
        /// gives 81 rounds. TrySqrtMod checks the output before using it.
        /// </summary>
        public static void SquareRepeated(DIV value, DIV modulus, int primeCode, ref DIV result) {
            DIV squared = new DIV();
            int count = (DIV.BitLength(modulus) - 1) >> 1;
            DIV.CopyFrom(ref result, value);
            for (int i = 0; i < count; i++) {
                SpreadBitsDouble(result, modulus, primeCode, ref squared);
                SpreadBitsDouble(squared, modulus, primeCode, ref result);
                XorInto(result, value, modulus, ref result);
            }
        }
        /// <summary>
        /// Left-to-right exponentiation in the XOR family: result starts as value for the top
        /// exponent bit. Each lower bit applies SpreadBitsDouble and, when the bit is set, a
        /// ModReduceBitwise product with value. Example: exponent 5 (binary 101) gives two
        /// SpreadBitsDouble steps with one product by value after the second. An exponent of bit
        /// length 1 leaves result equal to value.
        /// </summary>
        public static void PowerRaise(DIV value, DIV exponent, DIV modulus, int primeCode, ref DIV result) {
            DIV squared = new DIV();
            DIV shifted = new DIV();
            DIV.CopyFrom(ref result, value);
            for (int bit = DIV.BitLength(exponent) - 2; bit >= 0; bit--) {
                SpreadBitsDouble(result, modulus, primeCode, ref squared);
                if (DIV.TestBit(exponent, bit)) {
                    ModReduceBitwise(squared, value, modulus, primeCode, ref shifted, ref result);
                } else {
                    DIV.CopyFrom(ref result, squared);
                }
            }
        }
        /// <summary>
        /// Looks for z with SpreadBitsDouble(z) XOR z equal to value at modulus width, returning
        /// false when it gives up. Degree here is the modulus's bit length minus one. An odd degree
        /// tests the SquareRepeated output directly, and an even degree runs randomized trials.
        /// </summary>
        public static bool TrySqrtMod(DIV value, DIV modulus, int primeCode, ref DIV result) {
            int degree = DIV.BitLength(modulus) - 1;
            DIV candidate = new DIV();
            DIV random = new DIV();
            if ((degree & 1) == 1) {
                SquareRepeated(value, modulus, primeCode, ref candidate);
                SpreadBitsDouble(candidate, modulus, primeCode, ref random);
                XorInto(random, candidate, modulus, ref random);
                // The candidate is accepted only if it satisfies the defining equation; otherwise
                // control falls through to false.
                if (CompareWith(value, random, modulus) == 0) {
                    DIV.CopyFrom(ref result, candidate);
                    return true;
                }
            } else {
                DIV temp = new DIV();
                DIV squared = new DIV();
                DIV product = new DIV();
                DIV trace = new DIV();
                // Each trial draws a random reduced value and runs degree - 1 rounds. Each round
                // updates candidate from the previous candidate and trace, and trace becomes value
                // XORed with its SpreadBitsDouble image.
                while (true) {
                    DIV.Randomize(random, modulus.Length);
                    ReduceByPrimeCode(ref random, modulus, primeCode);
                    AssignCopy(ref candidate, modulus);
                    DIV.CopyFrom(ref trace, value);
                    for (int i = 1; i <= degree - 1; i++) {
                        SpreadBitsDouble(trace, modulus, primeCode, ref squared);
                        ModReduceBitwise(random, squared, modulus, primeCode, ref temp, ref product);
                        SpreadBitsDouble(candidate, modulus, primeCode, ref temp);
                        XorInto(product, temp, modulus, ref candidate);
                        XorInto(squared, value, modulus, ref trace);
                    }
                    // A nonzero trace after the rounds makes the method report that value has no
                    // solution.
                    if (!EqualsModulo(trace, modulus)) {
                        return false;
                    }
                    // Candidates whose SpreadBitsDouble-XOR image is zero are dropped and the
                    // trial repeats with a new random value.
                    SpreadBitsDouble(candidate, modulus, primeCode, ref temp);
                    XorInto(temp, candidate, modulus, ref temp);
                    if (!EqualsModulo(temp, modulus)) {
                        DIV.CopyFrom(ref result, candidate);
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Adds two affine points of the XOR family; infinity on either side returns the other.
        /// Equal x with equal y goes to ComputeRatioStep, and equal x otherwise gives infinity.
        /// Otherwise, with dx = x1 XOR x2, dy = y1 XOR y2 and slope = dy/dx: x3 =
        /// SpreadBitsDouble(slope) XOR slope XOR dx XOR a. Then y3 = slope*(x1 XOR x3) XOR x3 XOR
        /// y1, with the product taken by ModReduceBitwise.
        /// </summary>
        public static void ComputeRatio(DIV firstX, DIV firstY, DIV secondX, DIV secondY, DIV curveA, DIV modulus, int primeCode, ref DIV resultX, ref DIV resultY) {
            if (secondX.Length == 0) {
                DIV.CopyFrom(ref resultX, firstX);
                DIV.CopyFrom(ref resultY, firstY);
            } else if (firstX.Length == 0) {
                DIV.CopyFrom(ref resultX, secondX);
                DIV.CopyFrom(ref resultY, secondY);
            } else {
                DIV sumX = new DIV();
                DIV sumY = new DIV();
                DIV slope = new DIV();
                DIV scratch = new DIV();
                if (CompareWith(firstX, secondX, modulus) == 0) {
                    if (CompareWith(firstY, secondY, modulus) == 0) {
                        ComputeRatioStep(firstX, firstY, curveA, modulus, primeCode, ref resultX, ref resultY);
                    } else {
                        resultX.Length = 0;
                    }
                } else {
                    XorInto(firstX, secondX, modulus, ref sumX);
                    XorInto(firstY, secondY, modulus, ref sumY);
                    ModInverseEuclid(sumY, sumX, modulus, ref slope);
                    SpreadBitsDouble(slope, modulus, primeCode, ref resultX);
                    XorInto(resultX, slope, modulus, ref resultX);
                    XorInto(resultX, sumX, modulus, ref resultX);
                    XorInto(resultX, curveA, modulus, ref resultX);
                    XorInto(firstX, resultX, modulus, ref sumX);
                    ModReduceBitwise(slope, sumX, modulus, primeCode, ref scratch, ref resultY);
                    XorInto(resultY, resultX, modulus, ref resultY);
                    XorInto(resultY, firstY, modulus, ref resultY);
                }
            }
        }
        /// <summary>
        /// Doubles an affine XOR-family point: slope = x XOR y/x, x3 = slope XOR
        /// SpreadBitsDouble(slope) XOR a, y3 = SpreadBitsDouble(x) XOR slope*x3 XOR x3. Infinity or
        /// x = 0 gives infinity, which also keeps a zero divisor out of ModInverseEuclid.
        /// </summary>
        public static void ComputeRatioStep(DIV pointX, DIV pointY, DIV curveA, DIV modulus, int primeCode, ref DIV resultX, ref DIV resultY) {
            if (pointX.Length == 0 || EqualsModulo(pointX, modulus)) {
                resultX.Length = 0;
            } else {
                DIV slope = new DIV();
                DIV temp = new DIV();
                DIV scratch = new DIV();
                ModInverseEuclid(pointY, pointX, modulus, ref slope);
                XorInto(pointX, slope, modulus, ref slope);
                SpreadBitsDouble(slope, modulus, primeCode, ref temp);
                XorInto(slope, temp, modulus, ref resultX);
                XorInto(resultX, curveA, modulus, ref resultX);
                SpreadBitsDouble(pointX, modulus, primeCode, ref resultY);
                ModReduceBitwise(slope, resultX, modulus, primeCode, ref scratch, ref temp);
                XorInto(resultY, temp, modulus, ref resultY);
                XorInto(resultY, resultX, modulus, ref resultY);
            }
        }
        /// <summary>
        /// Checks the XOR-family curve equation, writing S for SpreadBitsDouble. It compares S(x)*a
        /// XOR S(x)*x XOR b with S(y) XOR y*x at modulus width, the products taken by
        /// ModReduceBitwise.
        /// </summary>
        public static bool TestSquareEquality(DIV pointX, DIV pointY, DIV curveA, DIV curveB, DIV modulus, int primeCode) {
            DIV rightSide = new DIV();
            DIV scratch = new DIV();
            DIV temp = new DIV();
            DIV leftSide = new DIV();
            SpreadBitsDouble(pointX, modulus, primeCode, ref rightSide);
            ModReduceBitwise(rightSide, curveA, modulus, primeCode, ref scratch, ref temp);
            ModReduceBitwise(rightSide, pointX, modulus, primeCode, ref scratch, ref leftSide);
            XorInto(temp, leftSide, modulus, ref rightSide);
            XorInto(rightSide, curveB, modulus, ref rightSide);
            SpreadBitsDouble(pointY, modulus, primeCode, ref leftSide);
            ModReduceBitwise(pointY, pointX, modulus, primeCode, ref scratch, ref temp);
            XorInto(temp, leftSide, modulus, ref leftSide);
            return CompareWith(rightSide, leftSide, modulus) == 0;
        }
        /// <summary>
        /// Returns 0 for x = 0, otherwise the low bit of y times the inverse of x. The inverse
        /// comes from ModInverseEuclidAlt and the product from ModReduceBitwise.
        /// </summary>
        public static int LegendreSymbol(DIV pointX, DIV pointY, DIV modulus, int primeCode) {
            DIV inverse = new DIV();
            DIV scratch = new DIV();
            DIV product = new DIV();
            if (EqualsModulo(pointX, modulus)) {
                return 0;
            }
            ModInverseEuclidAlt(pointX, modulus, ref inverse);
            ModReduceBitwise(pointY, inverse, modulus, primeCode, ref scratch, ref product);
            return (int)(product.Digits[0] & 1u);
        }
        /// <summary>
        /// Recovers y for a given x and parity bit in the XOR family. For nonzero x it forms
        /// SpreadBitsDouble(1/x)*b XOR a XOR x and solves it with TrySqrtMod, returning false when
        /// that fails. It then returns root times x, after flipping bit 0 of the root if its low
        /// bit differs from parity.
        /// </summary>
        public static bool TryExponentiate(int parity, DIV pointX, DIV curveA, DIV curveB, DIV modulus, int primeCode, ref DIV resultY) {
            DIV temp = new DIV();
            if (EqualsModulo(pointX, modulus)) {
                // x = 0: y comes from curveB raised to 1 << (degree-1). temp is set to one here
                // so the shift gives that power.
                AssignOne(ref temp, modulus);
                // BitLength(modulus) - 2 shifts give 1 << (degree - 1). PowerRaise then runs
                // degree - 1 SpreadBitsDouble steps with no products, since only the top exponent
                // bit is set.
                DIV.ShiftLeft(temp, DIV.BitLength(modulus) - 2);
                PowerRaise(curveB, temp, modulus, primeCode, ref resultY);
                return true;
            }
            DIV root = new DIV();
            DIV scratch = new DIV();
            ModInverseEuclidAlt(pointX, modulus, ref temp);
            SpreadBitsDouble(temp, modulus, primeCode, ref root);
            ModReduceBitwise(root, curveB, modulus, primeCode, ref scratch, ref temp);
            XorInto(temp, curveA, modulus, ref temp);
            XorInto(temp, pointX, modulus, ref temp);
            if (!TrySqrtMod(temp, modulus, primeCode, ref root)) {
                return false;
            }
            // A root whose bit 0 already equals parity is used as is.
            if ((int)(root.Digits[0] & 1u) == parity) {
                ModReduceBitwise(root, pointX, modulus, primeCode, ref scratch, ref resultY);
            } else {
                // XOR with one flips bit 0 so the low bit now equals parity.
                AssignOne(ref temp, modulus);
                XorInto(root, temp, modulus, ref root);
                ModReduceBitwise(root, pointX, modulus, primeCode, ref scratch, ref resultY);
            }
            return true;
        }
        /// <summary>
        /// Doubles a projective XOR-family point, writing S for SpreadBitsDouble. Z' = S(Z)*S(X)
        /// and X' = S(S(X)) XOR b*S(S(Z)). Y' = X'*(S(Y) XOR a*Z' XOR b*S(S(Z))) XOR b*S(S(Z))*Z'.
        /// X Length 0 is infinity and stays so.
        /// </summary>
        public static void ComputeFourChain(DIV pointX, DIV pointY, DIV pointZ, DIV curveA, DIV curveB, DIV modulus, int primeCode, ref DIV resultX, ref DIV resultY, ref DIV resultZ) {
            if (pointX.Length == 0) {
                resultX.Length = 0;
            } else {
                DIV temp1 = new DIV();
                DIV temp2 = new DIV();
                DIV temp3 = new DIV();
                DIV scratch = new DIV();
                SpreadBitsDouble(pointZ, modulus, primeCode, ref temp2);
                SpreadBitsDouble(pointX, modulus, primeCode, ref temp3);
                ModReduceBitwise(temp2, temp3, modulus, primeCode, ref scratch, ref resultZ);
                SpreadBitsDouble(temp3, modulus, primeCode, ref resultX);
                SpreadBitsDouble(temp2, modulus, primeCode, ref temp1);
                ModReduceBitwise(curveB, temp1, modulus, primeCode, ref scratch, ref temp3);
                XorInto(resultX, temp3, modulus, ref resultX);
                SpreadBitsDouble(pointY, modulus, primeCode, ref temp2);
                // a = 1 adds Z' directly and a = 0 adds nothing, saving a ModReduceBitwise in both
                // cases.
                if (IsOneCheck(curveA, modulus)) {
                    XorInto(temp2, resultZ, modulus, ref temp2);
                } else if (!EqualsModulo(curveA, modulus)) {
                    ModReduceBitwise(curveA, resultZ, modulus, primeCode, ref scratch, ref temp1);
                    XorInto(temp2, temp1, modulus, ref temp2);
                }
                XorInto(temp2, temp3, modulus, ref temp2);
                ModReduceBitwise(resultX, temp2, modulus, primeCode, ref scratch, ref resultY);
                ModReduceBitwise(temp3, resultZ, modulus, primeCode, ref scratch, ref temp2);
                XorInto(resultY, temp2, modulus, ref resultY);
            }
        }
        /// <summary>
        /// Adds an affine point to a projective XOR-family point, returning a projective result.
        /// With S for SpreadBitsDouble it forms B = addX*Z XOR X, C = Z*B and A = S(Z)*addY XOR Y.
        /// Infinity on either side returns the other, the affine side with Z = 1. B = 0 with A = 0
        /// goes to ComputeFourChain, and B = 0 alone gives infinity. resultX and resultY hold B and
        /// A along the way, so they must not be input objects.
        /// </summary>
        public static void ComputeSixChain(DIV pointX, DIV pointY, DIV pointZ, DIV addX, DIV addY, DIV curveA, DIV curveB, DIV modulus, int primeCode, ref DIV resultX, ref DIV resultY, ref DIV resultZ) {
            if (addX.Length == 0) {
                DIV.CopyFrom(ref resultX, pointX);
                DIV.CopyFrom(ref resultY, pointY);
                DIV.CopyFrom(ref resultZ, pointZ);
            } else if (pointX.Length == 0) {
                DIV.CopyFrom(ref resultX, addX);
                DIV.CopyFrom(ref resultY, addY);
                AssignOne(ref resultZ, modulus);
            } else {
                DIV temp1 = new DIV();
                DIV temp2 = new DIV();
                DIV temp3 = new DIV();
                DIV temp4 = new DIV();
                DIV scratch = new DIV();
                ModReduceBitwise(addX, pointZ, modulus, primeCode, ref scratch, ref temp1);
                SpreadBitsDouble(pointZ, modulus, primeCode, ref temp2);
                XorInto(temp1, pointX, modulus, ref resultX);
                ModReduceBitwise(pointZ, resultX, modulus, primeCode, ref scratch, ref temp1);
                ModReduceBitwise(temp2, addY, modulus, primeCode, ref scratch, ref temp3);
                XorInto(pointY, temp3, modulus, ref resultY);
                if (EqualsModulo(resultX, modulus)) {
                    if (EqualsModulo(resultY, modulus)) {
                        AssignOne(ref temp1, modulus);
                        ComputeFourChain(addX, addY, temp1, curveA, curveB, modulus, primeCode, ref resultX, ref resultY, ref resultZ);
                    } else {
                        resultX.Length = 0;
                    }
                } else {
                    // Z' = S(C) and E = C*A; temp1 then becomes C XOR a*S(Z), with the same a = 1
                    // and a = 0 shortcuts as ComputeFourChain.
                    SpreadBitsDouble(temp1, modulus, primeCode, ref resultZ);
                    ModReduceBitwise(temp1, resultY, modulus, primeCode, ref scratch, ref temp3);
                    if (IsOneCheck(curveA, modulus)) {
                        XorInto(temp1, temp2, modulus, ref temp1);
                    } else if (!EqualsModulo(curveA, modulus)) {
                        ModReduceBitwise(temp2, curveA, modulus, primeCode, ref scratch, ref temp4);
                        XorInto(temp1, temp4, modulus, ref temp1);
                    }
                    // X' = (C XOR a*S(Z))*S(B) XOR S(A) XOR E, using B and A from resultX and
                    // resultY before they are overwritten.
                    SpreadBitsDouble(resultX, modulus, primeCode, ref temp2);
                    ModReduceBitwise(temp1, temp2, modulus, primeCode, ref scratch, ref resultX);
                    SpreadBitsDouble(resultY, modulus, primeCode, ref temp2);
                    XorInto(resultX, temp2, modulus, ref resultX);
                    XorInto(resultX, temp3, modulus, ref resultX);
                    // Y' = (addX*Z' XOR X')*(E XOR Z') XOR S(Z')*(addX XOR addY).
                    ModReduceBitwise(addX, resultZ, modulus, primeCode, ref scratch, ref temp2);
                    XorInto(temp2, resultX, modulus, ref temp2);
                    SpreadBitsDouble(resultZ, modulus, primeCode, ref temp1);
                    XorInto(temp3, resultZ, modulus, ref temp3);
                    ModReduceBitwise(temp2, temp3, modulus, primeCode, ref scratch, ref resultY);
                    XorInto(addX, addY, modulus, ref temp2);
                    ModReduceBitwise(temp1, temp2, modulus, primeCode, ref scratch, ref temp3);
                    XorInto(resultY, temp3, modulus, ref resultY);
                }
            }
        }
        /// <summary>
        /// Converts a projective XOR-family point to affine as x = X*(1/Z) and y =
        /// Y*SpreadBitsDouble(1/Z), with the inverse from ModInverseEuclidAlt. Z must be nonzero,
        /// which ComputeSplitChain checks before calling.
        /// </summary>
        public static void ComputeSplitResult(DIV pointX, DIV pointY, DIV pointZ, DIV modulus, int primeCode, ref DIV resultX, ref DIV resultY) {
            DIV inverse = new DIV();
            DIV inverseSquared = new DIV();
            DIV scratch = new DIV();
            ModInverseEuclidAlt(pointZ, modulus, ref inverse);
            SpreadBitsDouble(inverse, modulus, primeCode, ref inverseSquared);
            ModReduceBitwise(pointX, inverse, modulus, primeCode, ref scratch, ref resultX);
            ModReduceBitwise(pointY, inverseSquared, modulus, primeCode, ref scratch, ref resultY);
        }
        /// <summary>
        /// Scalar multiplication for the XOR family with the same add-then-double bit order as
        /// ModExpWindow. ComputeSixChain adds, ComputeFourChain doubles, and ComputeSplitResult
        /// gives the affine result. Infinity or a zero Z at the end is reported as resultX Length 0
        /// with resultY zero.
        /// </summary>
        public static void ComputeSplitChain(DIV pointX, DIV pointY, DIV curveA, DIV curveB, DIV modulus, DIV scalar, int primeCode, ref DIV resultX, ref DIV resultY) {
            DIV accX = new DIV();
            DIV accY = new DIV();
            DIV accZ = new DIV();
            DIV sumX = new DIV();
            DIV sumY = new DIV();
            DIV sumZ = new DIV();
            accX.Length = 0;
            for (int bit = DIV.BitLength(scalar) - 1; bit > 0; bit--) {
                if (DIV.TestBit(scalar, bit)) {
                    ComputeSixChain(accX, accY, accZ, pointX, pointY, curveA, curveB, modulus, primeCode, ref sumX, ref sumY, ref sumZ);
                } else {
                    DIV.CopyFrom(ref sumX, accX);
                    DIV.CopyFrom(ref sumY, accY);
                    DIV.CopyFrom(ref sumZ, accZ);
                }
                ComputeFourChain(sumX, sumY, sumZ, curveA, curveB, modulus, primeCode, ref accX, ref accY, ref accZ);
            }
            if (DIV.TestBit(scalar, 0)) {
                ComputeSixChain(accX, accY, accZ, pointX, pointY, curveA, curveB, modulus, primeCode, ref sumX, ref sumY, ref sumZ);
                DIV.CopyFrom(ref accX, sumX);
                DIV.CopyFrom(ref accY, sumY);
                DIV.CopyFrom(ref accZ, sumZ);
            }
            if (accX.Length != 0 && !EqualsModulo(accZ, modulus)) {
                ComputeSplitResult(accX, accY, accZ, modulus, primeCode, ref resultX, ref resultY);
            } else {
                resultX.Length = 0;
                AssignCopy(ref resultY, modulus);
            }
        }
        /// <summary>
        /// Emits 4*Length bytes, most significant word first and each word most significant byte
        /// first. Example: Length 2 with word 1 = 0x01020304 and word 0 = 0x05060708 gives 01 02 03
        /// 04 05 06 07 08.
        /// </summary>
        public static byte[] ToBigEndianBytes(DIV value) {
            byte[] bytes = new byte[value.Length << 2];
            int offset = 0;
            for (int i = value.Length - 1; i >= 0; i--) {
                bytes[offset] = (byte)(value.Digits[i] >> 24 & 255u);
                bytes[offset + 1] = (byte)(value.Digits[i] >> 16 & 255u);
                bytes[offset + 2] = (byte)(value.Digits[i] >> 8 & 255u);
                bytes[offset + 3] = (byte)(value.Digits[i] & 255u);
                offset += 4;
            }
            return bytes;
        }
        /// <summary>
        /// Strips leading zero bytes and right-aligns the rest in a zero-filled array of exactly
        /// size bytes, throwing CryptographicException when they do not fit. Example: raw 00 00 01
        /// FF with size 3 gives 00 01 FF, and size 1 throws. A zero value has no significant bytes
        /// and yields size zero bytes.
        /// </summary>
        public static byte[] ToFixedSizeBytes(DIV value, int size) {
            byte[] raw = ToBigEndianBytes(value);
            int rawLength = raw.Length;
            int start = 0;
            // Leading zero bytes are skipped so only the significant bytes count against size.
            while (start < rawLength && raw[start] == 0) {
                start++;
            }
            int count = rawLength - start;
            if (size < count) {
                throw new System.Security.Cryptography.CryptographicException("Size too small");
            }
            byte[] result = new byte[size];
            System.Array.Copy(raw, start, result, size - count, count);
            return result;
        }
        /// <summary>
        /// Builds a value with bits degree and 0 set, plus bitA, bitB and bitC when each is
        /// positive, so a 0 marks an absent term.
        /// </summary>
        public static void InitFromBits(DIV value, int degree, int bitA, int bitB, int bitC) {
            // (degree + 32) >> 5 is the index of the word holding bit degree plus one: degree 163
            // gives 6 words with the top bit in word 5.
            value.Length = (degree + 32) >> 5;
            for (int i = 0; i < value.Length; i++) {
                value.Digits[i] = 0u;
            }
            DIV.SetBit(value, degree, true);
            DIV.SetBit(value, 0, true);
            if (bitA > 0) {
                DIV.SetBit(value, bitA, true);
            }
            if (bitB > 0) {
                DIV.SetBit(value, bitB, true);
            }
            if (bitC > 0) {
                DIV.SetBit(value, bitC, true);
            }
        }
        /// <summary>
        /// Inverts InitFromBits for values with up to three middle bits. degree gets the top set
        /// bit, and firstBit, secondBit and thirdBit get the lowest set bits strictly above bit 0
        /// and below the top, in ascending order, with 0 for any not found. Each output is written
        /// to element 0 of a caller-supplied array. Example: bits 163, 7, 6, 3 and 0 give 163, 3, 6
        /// and 7.
        /// </summary>
        public static void FindSetBitPositions(DIV value, int[] degree, int[] firstBit, int[] secondBit, int[] thirdBit) {
            int first = 0;
            int second = 0;
            int third = 0;
            int top = DIV.BitLength(value) - 1;
            int next = 0;
            for (int bit = 1; bit < top; bit++) {
                if (DIV.TestBit(value, bit)) {
                    first = bit;
                    next = bit + 1;
                    break;
                }
            }
            for (int bit = next; bit < top; bit++) {
                if (DIV.TestBit(value, bit)) {
                    second = bit;
                    next = bit + 1;
                    break;
                }
            }
            for (int bit = next; bit < top; bit++) {
                if (DIV.TestBit(value, bit)) {
                    third = bit;
                    break;
                }
            }
            degree[0] = top;
            firstBit[0] = first;
            secondBit[0] = second;
            thirdBit[0] = third;
        }
        public PrimeFieldOps() {
        }
        /// <summary>
        /// 256 entries, one per byte value; SpreadBitsDouble puts two lookups in each output word,
        /// the second shifted left by 16, so each entry serves as a 16-bit half.
        /// </summary>
        private static uint[] spreadTable = new uint[]{0u, 1u, 4u, 5u, 16u, 17u, 20u, 21u, 64u, 65u, 68u, 69u, 80u, 81u, 84u, 85u, 256u, 257u, 260u, 261u, 272u, 273u, 276u, 277u, 320u, 321u, 324u, 325u, 336u, 337u, 340u, 341u, 1024u, 1025u, 1028u, 1029u, 1040u, 1041u, 1044u, 1045u, 1088u, 1089u, 1092u, 1093u, 1104u, 1105u, 1108u, 1109u, 1280u, 1281u, 1284u, 1285u, 1296u, 1297u, 1300u, 1301u, 1344u, 1345u, 1348u, 1349u, 1360u, 1361u, 1364u, 1365u, 4096u, 4097u, 4100u, 4101u, 4112u, 4113u, 4116u, 4117u, 4160u, 4161u, 4164u, 4165u, 4176u, 4177u, 4180u, 4181u, 4352u, 4353u, 4356u, 4357u, 4368u, 4369u, 4372u, 4373u, 4416u, 4417u, 4420u, 4421u, 4432u, 4433u, 4436u, 4437u, 5120u, 5121u, 5124u, 5125u, 5136u, 5137u, 5140u, 5141u, 5184u, 5185u, 5188u, 5189u, 5200u, 5201u, 5204u, 5205u, 5376u, 5377u, 5380u, 5381u, 5392u, 5393u, 5396u, 5397u, 5440u, 5441u, 5444u, 5445u, 5456u, 5457u, 5460u, 5461u, 16384u, 16385u, 16388u, 16389u, 16400u, 16401u, 16404u, 16405u, 16448u, 16449u, 16452u, 16453u, 16464u, 16465u, 16468u, 16469u, 16640u, 16641u, 16644u, 16645u, 16656u, 16657u, 16660u, 16661u, 16704u, 16705u, 16708u, 16709u, 16720u, 16721u, 16724u, 16725u, 17408u, 17409u, 17412u, 17413u, 17424u, 17425u, 17428u, 17429u, 17472u, 17473u, 17476u, 17477u, 17488u, 17489u, 17492u, 17493u, 17664u, 17665u, 17668u, 17669u, 17680u, 17681u, 17684u, 17685u, 17728u, 17729u, 17732u, 17733u, 17744u, 17745u, 17748u, 17749u, 20480u, 20481u, 20484u, 20485u, 20496u, 20497u, 20500u, 20501u, 20544u, 20545u, 20548u, 20549u, 20560u, 20561u, 20564u, 20565u, 20736u, 20737u, 20740u, 20741u, 20752u, 20753u, 20756u, 20757u, 20800u, 20801u, 20804u, 20805u, 20816u, 20817u, 20820u, 20821u, 21504u, 21505u, 21508u, 21509u, 21520u, 21521u, 21524u, 21525u, 21568u, 21569u, 21572u, 21573u, 21584u, 21585u, 21588u, 21589u, 21760u, 21761u, 21764u, 21765u, 21776u, 21777u, 21780u, 21781u, 21824u, 21825u, 21828u, 21829u, 21840u, 21841u, 21844u, 21845u};
    }
}
