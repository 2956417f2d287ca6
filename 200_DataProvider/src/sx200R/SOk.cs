/*
 * Holds one static check, e, which returns false on every call.
 */
namespace sx200R
{
  static class SOk
  {
    public static bool e()
    {
      return false;
    }
  }
}
