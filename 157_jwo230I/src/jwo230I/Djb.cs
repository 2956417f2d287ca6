/*
 * Date and date-time format patterns, plus error fragments that DjK maps to EvT.
 */
namespace jwo230I
{
  internal class Djb
  {
    public static string F = "yyyy-MM-dd";
    public static string g = "yyyy-MM-dd HH:mm:ssZ";
    public static string[] s = new string[2]
    {
      "Invalid Parameter Values for parameter: ",
      "cannot resolve instance "
    };
  }
}
