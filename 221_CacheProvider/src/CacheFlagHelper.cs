namespace CacheProvider {
  /// <summary>
  /// Tests single bits of a flag word; any nonzero masked value counts as set.
  /// </summary>
  internal class CacheFlagHelper {
    public static bool HasFlagValue2(int flags) {
      bool result = ((flags & 2) > 0);
      return result;
    }

    public static bool HasFlagValue8(int flags) {
      bool result = ((flags & 8) > 0);
      return result;
    }

    public static bool HasFlagValue16(int flags) {
      bool result = ((flags & 16) > 0);
      return result;
    }

    internal static char[] Separators;
  }
}
