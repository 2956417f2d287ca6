/*
 * Builds a random string whose length comes from the first parameter, 8 by default. The characters
 * are digits, upper-case and lower-case ASCII letters, picked by position. The static Random is
 * shared by every instance.
 */
namespace bs160q 
{ 
  using System;
  internal class LHk : LBr, Ze
  {
    private static Random random = new Random();

    public String fx() {
      String val = "<rsb:info title='[ rss:attr | randomtext([integer_count])]' desc='Returns random text " +
    "for the specified amount of characters.'><ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc />" +
    "<input name='count' desc='The optional number of characters to return. The default is 8.' default='8'/>" +
    "<output desc='The random text.'/></rsb:info>";
      
      return val;
    }

    public override String sQ(String attr, String[] parms)
    {
      int count = 8;
      // A parameter is read only when there is exactly one. Any exception from LBL.w is swallowed,
      // so the count stays 8.
      if(parms.Length == 1)
      {
        try
        {
          count = LBL.w(parms[0], 8);
        }
        catch(Exception ex)
        {
          
        }
      }

      String retVal = "";
      for(int i = 0; i < count; i++)
      {
        // Even positions get a digit from '0' (48), odd multiples of 3 an upper-case letter from
        // 'A' (65), and other odd positions a lower-case letter from 'a' (97). Count 8 gives
        // digit, lower, digit, upper, digit, lower, digit, lower, and zero or a negative count
        // gives "".
        if(i % 2 == 0)
        {
          retVal += (char)(48 + random.Next(10));
        }
        else if(i % 3 == 0)
        {
          retVal += (char)(65 + random.Next(26));
        }
        else 
        {
          retVal += (char)(97 + random.Next(26)); 
        }
      }
      return retVal;
    }

  }
}
