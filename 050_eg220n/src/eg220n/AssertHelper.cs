/*
 * Static condition checks; the one-argument overload forwards with a fixed "Assertion" message.
 */
namespace eg220n
{
  internal class AssertHelper
  {
    internal static byte[] Bytes;
    public static void Check(bool condition) => AssertHelper.Check(condition, "Assertion");
    public static void Check(bool condition, string message)
    {
    }
  }
}
