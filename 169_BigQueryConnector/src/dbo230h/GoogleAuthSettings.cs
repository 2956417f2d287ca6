/*
 * Get returns the static Kfu held in instance.
 */
namespace dbo230h
{
  internal static class GoogleAuthSettings
  {
    public static Kfu Get()
    {
      Kfu result = instance;
      return result;
    }
    private static Kfu instance;
  }

}
