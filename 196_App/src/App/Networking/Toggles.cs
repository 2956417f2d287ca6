/*
 * Exposes one switch, IsActive, which as written always returns false.
 */
namespace App.Networking
{
  internal static class Toggles
  {
    public static bool IsActive()
    {
      return false;
    }
  }
}
