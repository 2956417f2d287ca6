/*
 * Returns a random non-negative integer as text, kept below an upper bound from the first
 * parameter, with 100 passed to LBL.w as the fallback.
 */
namespace bs160q 
{ 
  using System;
  internal class LHH : LBr, Ze
  {
    /// <summary>
    /// Static, so every instance draws from one generator instead of creating a new one per call.
    /// </summary>
    private static Random random = new Random();

    public String fx() {
      String def = "<rsb:info title='[rss:attr | " + LBL.gV(this) + "([integer_value])]' desc='Returns a random integer between 0 and the " +
    "parameter value.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The optional value that limits the highest possible " +
    "random integer. Default is 100.' default='100' /><output desc='A random integer between 0 and the specified value.'/></rsb:info>";
      return def;
    }

    public override String sQ(String attr, String[] parms)
    {
      int to = 100;
      if(parms != null && parms.Length > 0) {
        to = LBL.w(parms[0], 100);
      }

      // Next excludes its upper bound. With 100 the result is 0 to 99, with 0 it is 0, and a
      // negative bound throws ArgumentOutOfRangeException.
      String retVal = LBL.BJ(random.Next(0, to));
      return retVal;
    }
  }
}
