/*
 * Static bit tests on an int flag word; each helper returns whether its one bit (2, 8 or 16) is
 * set.
 */
namespace CacheProvider {
  internal class CacheFlagHelper {
    public static bool HasFlagValue2(int flags) {
      return ((flags & 2) > 0);
    }

    public static bool HasFlagValue8(int flags) {
      return ((flags & 8) > 0);
    }

    public static bool HasFlagValue16(int flags) {
      return ((flags & 16) > 0);
    }

    internal static char[] Separators;
  }
}
