/*
 * Tests single bits of an integer mask, one method each for the bits 2, 8, 4 and 16. For example,
 * flags 10 pass only the 2 and 8 tests.
 */
namespace QueryEngine {
    internal class ColumnFlagHelper {
        public static bool TestFlagTwo(int flags) {
            return (flags & 2) > 0;
        }

        public static bool TestFlagEight(int flags) {
            return (flags & 8) > 0;
        }

        public static bool TestFlagFour(int flags) {
            return (flags & 4) > 0;
        }

        public static bool TestFlagSixteen(int flags) {
            return (flags & 16) > 0;
        }
    }
}
