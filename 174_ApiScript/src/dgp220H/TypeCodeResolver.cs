/*
 * Picks one type code from per-code counters: 2 when code 2 or a mix of code groups was counted,
 * otherwise the first of 19, 1 or 18 that was counted, otherwise the fallback number given at
 * construction. The constructor only stores its arguments, and Y reads them on each call. Y
 * indexes the array directly at positions up to 19, so it needs an array of at least 20 entries.
 */
namespace dgp220H {
    /// <summary>
    /// Works out the number of documents to return from a set of counters.
    /// </summary>
    internal sealed class TypeCodeResolver {
        /// <summary>
        /// Holds the caller's array itself, not a copy, so changes the caller makes after
        /// construction are seen by later calls to Y.
        /// </summary>
        private readonly int[] counts;
        private readonly int defaultNumber;

        /// <summary>
        /// Constructor of this class.
        /// </summary>
        /// <param name="counters"></param>
        /// <param name="defaultNum"></param>
        public TypeCodeResolver(int[] counters, int defaultNum) {
            // Nothing is checked here; a null or short array only fails later, inside Y.
            counts = counters;
            defaultNumber = defaultNum;
        }

        private bool IsSetAt1Or16Or18Or19(int[] values) {
            return IsSetAt1Or19(values) || IsSetAt16Or18(values);
        }

        private bool IsSetAt1Or19(int[] values) {
            return values[1] > 0 || values[19] > 0;
        }

        private bool IsSetAt7(int[] values) {
            return values[7] > 0;
        }

        private bool IsSetAt16Or18(int[] values) {
            return values[18] > 0 || values[16] > 0;
        }

        private bool IsSetAt8(int[] values) {
            return values[8] > 0;
        }

        private bool IsSetAt9Or17(int[] values) {
            return values[9] > 0 || values[17] > 0;
        }

        private bool IsSetAt2(int[] values) {
            return values[2] > 0;
        }

        private bool IsSetAt5(int[] values) {
            return values[5] > 0;
        }

        /// <summary>
        /// Get nReturn from the counters.
        /// </summary>
        /// <returns>int</returns>
        public int Y() {
            int number;
            // A count at index 2 wins over everything else.
            if (IsSetAt2(counts)) {
                number = 2;
            } else {
                // Any of 1, 16, 18 or 19 counted together with any of 8, 5, 9, 17 or 7 also gives
                // 2; e.g. counts[16]=1 and counts[7]=4 gives 2.
                if (IsSetAt1Or16Or18Or19(counts) && (IsSetAt8(counts) || IsSetAt5(counts) || IsSetAt9Or17(counts) || IsSetAt7(counts))) {
                    number = 2;
                } else {
                    // The next three tests give 2 when two of the groups {8}, {5} and {9, 17} are
                    // both counted; index 7 alone, or 9 with 17, doesn't count as a mix.
                    if (IsSetAt8(counts) && IsSetAt5(counts)) {
                        number = 2;
                    } else {
                        if (IsSetAt8(counts) && IsSetAt9Or17(counts)) {
                            number = 2;
                        } else {
                            if (IsSetAt5(counts) && IsSetAt9Or17(counts)) {
                                number = 2;
                            } else {
                                // Only a single kind is left at this point, so 19 is checked
                                // before 1, and 1 before 18; e.g. counts[1]=3 with the rest zero
                                // gives 1.
                                if (IsSetAt1Or19(counts) && counts[19] > 0) {
                                    number = 19;
                                } else if (IsSetAt1Or19(counts) && counts[1] > 0) {
                                    number = 1;
                                } else if (IsSetAt16Or18(counts) && counts[18] > 0) {
                                    number = 18;
                                } else {
                                    // Reached when nothing relevant was counted, or only 16, 7, 8,
                                    // 5, 9 or 17 on their own; e.g. counts[16]=2 alone gives the
                                    // fallback.
                                    number = defaultNumber;
                                }
                            }
                        }
                    }
                }
            }

            return number;
        }
    }
}
