/*
 * Holds one static check, N, that always answers false.
 */
using System.Data.Common;

namespace lordaro
{
  internal static class eRT {
    public static bool N() {
      return false;
    }
  }
}
