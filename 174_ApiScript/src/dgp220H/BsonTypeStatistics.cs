/*
 * Tallies counts per code in two 256-slot arrays and derives one code from the O tally. The most
 * frequent slot wins, and certain winners are replaced by what TypeCodeResolver.Y() returns. v()
 * computes this on its first call and caches it.
 */
namespace dgp220H {
    internal sealed class BsonTypeStatistics {
        public readonly string a;
        public readonly bool djr;

        public int s = 0;
        public int[] O = new int[256];
        public int[] N = new int[256];

        /// <summary>
        /// Holds -1 until v() first runs; after that, later changes to O no longer affect what v()
        /// returns.
        /// </summary>
        private int detectedType = -1;

        public BsonTypeStatistics(string name, bool option) {
            this.a = name;
            this.djr = option;
        }

        public int v() {
            if (-1 != this.detectedType) {
                return this.detectedType;
            }

            int mostFrequent = FindMostFrequent(this.O);
            int type = ResolveType(O, mostFrequent);
            this.detectedType = type;

            return type;
        }

        private static int FindMostFrequent(int[] counts) {
            int best = 2; //By default.
            // Slot 10 is never chosen, and ties keep the earlier slot because the test is strict.
            // With all zeros the result is the starting 2; with counts[1]=3 and counts[16]=3 it is
            // 1.
            for (int i = 0; i < counts.Length; i++) {
                if (10 == i) {
                    continue;
                }

                if (counts[i] > counts[best]) {
                    best = i;
                }
            }

            return best;
        }

        private static int ResolveType(int[] counts, int mostFrequent) {
            int result = mostFrequent;
            switch (mostFrequent) {
                case 1:
                case 5:
                case 8:
                case 9:
                case 10:
                case 16:
                case 18:
                case 19:
                    // These values are passed to TypeCodeResolver for further resolution.
                    result = (new TypeCodeResolver(counts, mostFrequent)).Y();
                    break;
            }

            return result;
        }
    }
}
