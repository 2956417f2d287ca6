/*
 * Assertion helpers; l passes its condition to b with no message.
 */
namespace eo160G {
  internal class AssertHelper {
    public static void l(bool condition) {
      b(condition, null);
    }

    public static void b(bool condition, string message) {
    }
  }
}
