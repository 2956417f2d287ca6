/*
 * Ranks integer codes by their position in a fixed table and tells whether one code is outranked
 * by another.
 */
namespace Archiving {
  internal sealed class CodeFilter {
    private static readonly int[] codeOrder = new int[22] {
            5,
            17,
            8,
            15,
            7,
            21,
            20,
            12,
            19,
            11,
            18,
            10,
            2,
            14,
            3,
            16,
            6,
            1,
            1,
            1,
            1,
            9
        };

    /// <summary>
    /// Scans the table from the start. It returns false when first is met (also when first equals
    /// second) and true when second is met first. It returns false if neither code occurs. Example:
    /// (17, 5) gives true, because 5 sits at index 0.
    /// </summary>
    public static bool IsExcluded(int first, int second) {
      for (int i = 0; i < codeOrder.Length; i++) {
        int num = codeOrder[i];
        if (num == first) {
          return false;
        }
        if (num == second) {
          return true;
        }
      }
      return false;
    }
  }
}
