/*
 * Converts one column's raw text into a requested type through the k and v objects that DEN.Y
 * takes from the connection.
 */
namespace ur190W
{
  sealed class DEN
    : DEg
  {
    public static DEN Y(DQy connection, rlD column)
    {
      Dsa formatter = DEg.X(connection);
      Dsa parser = DEg.I(connection);
      DEN data = new DEN();
      data.I(column, formatter, parser);
      return data;
    }

    public override object bM(string value, int type, int flags)
    {
      // For type 16, columns of type 1 or 16 return the text unchanged, and other columns go
      // through k.t and then v.vt.
      if (type == 16)
      {
        int columnType = dbm.g();
        if (columnType == 1)
        {
          return value;
        }
        if (columnType == 16)
        {
          return value;
        }
        object parsed = k.t(value, columnType, flags);
        return this.v.vt(parsed);
      }
      return k.t(value, type, flags);
    }
  }
}
