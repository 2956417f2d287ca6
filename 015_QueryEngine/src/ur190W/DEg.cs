/*
 * Base for per-column value converters: subclasses implement bM using the column in dbm and the
 * two connection-supplied objects in k and v.
 */
namespace ur190W
{
  abstract class DEg
  {
    protected internal Dsa k;
    protected internal Dsa v;
    protected internal rlD dbm;

    public abstract object bM(string value, int type, int flags);

    /// <summary>
    /// As the factories call it, v gets the connection's qR() object and k gets its qx() object,
    /// and a null connection gives Dsa.q for both.
    /// </summary>
    protected internal void I(rlD column, Dsa formatter, Dsa parser)
    {
      dbm = column;
      this.v = formatter;
      k = parser;
    }

    protected internal static Dsa I(DQy connection)
    {
      if (connection != null)
      {
        return connection.qx();
      }
      return Dsa.q;
    }

    protected internal static Dsa X(DQy connection)
    {
      if (connection != null)
      {
        return connection.qR();
      }
      return Dsa.q;
    }
  }
}
