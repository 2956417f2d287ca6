/*
 * Date and time column converters: DEt.t sets up the connection's objects according to the column
 * type (6, 5 or 17, with 17 using DEx). It also decides what empty text becomes, either null or a
 * fixed minimum value built from (1,1,1,0,0,0,0).
 */
namespace ur190W
{
  class DEt
    : DEg
  {
    private DcE emptyValue;

    public static DEt t(DQy connection, rlD column)
    {
      Dsa formatter = DEg.X(connection);
      Dsa parser = DEg.I(connection);
      bool useMinimum = connection != null && connection.av("MinimumDateTime", false);
      DEt data = null;
      switch (column.g())
      {
        case 6:
          data = new DEt();
          // With useIndependentTime, the parser is replaced by parser.I() and S(false) is applied
          // to it.
          if (Drr.Dl(column.hf("useIndependentTime"), false))
          {
            parser = parser.I();
            parser.S(false);
          }
          break;
        case 5:
          data = new DEt();
          formatter = formatter.I();
          formatter.B("yyyy-MM-dd");
          formatter.d("yyyy-MM-dd");
          break;
        case 17:
          data = new DEx();
          formatter = formatter.I();
          formatter.B("HH:mm:ss.fff");
          formatter.X("HH:mm:ss.fff");
          break;
      }
      data.I(column, formatter, parser);
      // The MinimumDateTime connection setting forces the minimum value; otherwise a column whose
      // ud() is true gets null for empty text.
      if (useMinimum)
      {
        data.emptyValue = MinimumValue;
      }
      else if (column != null)
      {
        data.emptyValue = column.ud() ? null : MinimumValue;
      }
      return data;
    }

    public override object bM(string value, int type, int flags)
    {
      int columnType = dbm.g();
      if (type == 16)
      {
        object parsed = base.k.t(value, columnType, flags);
        return base.v.vt(parsed);
      }
      // Empty text maps to emptyValue only outside type 16; for example, empty text in a column
      // whose ud() is false becomes MinimumValue.
      if (Drr.ex(value))
      {
        return emptyValue;
      }
      return base.k.t(value, type, flags);
    }

    private static DcE MinimumValue = new DcE(1, 1, 1, 0, 0, 0, 0);
  }

  sealed class DEx
    : DEt
  {
    public override object bM(string value, int type, int flags)
    {
      if (type == 16)
      {
        DcE time = (DcE)k.t(value, dbm.g(), flags);
        string format;
        // Type 16 output includes milliseconds only when the parsed value's KR() is positive, so
        // 250 gives HH:mm:ss.fff and 0 gives HH:mm:ss.
        if (time != null && time.KR() > 0)
        {
          format = "HH:mm:ss.fff";
        }
        else
        {
          format = "HH:mm:ss";
        }
        return this.v.k((object)time, format);
      }
      return base.bM(value, type, flags);
    }
  }
}
