namespace oto220r
{
  /// Holds shared constants.
  internal class WRW
  {

    /// A byte array of size 0.
    public static byte[] c = new byte[0];

    /// Carriage Return (\r or Ascii 13) as a string
    public static string f = (char)13 + "";

    /// New Line (\n or Ascii 10) as a string
    public static string r = (char)10 + "";


  }
}
