/*
 * Produces a pseudo-random string of the requested length, eight characters by default, mixing
 * digits and letters drawn from one static Random.
 */
using System;

namespace dorvaTor {
  class UFx : UnP, Al {
    private static Random rand = new Random();
    
    public string YB() {
      return @"<rsb:info title='[ rss:attr | randomtext([integer_count])]' desc='Returns random text for the specified amount of characters.'><ns prefix=Miscellaneous    name=http://formatters.example/misc /><input name='count' desc='The optional number of characters to return. The default is 8.' default='8'/><output desc='The random text.'/></rsb:info>";
    }
    
    public override string Ge(string input, string[] parameters) {
      int valcount = 8;
      // The count is read only when exactly one parameter is given; a throw from Uni.u is
      // swallowed and the count stays 8.
      if (parameters.Length == 1) {
        try {
          valcount = Uni.u(parameters[0], 8);
        } catch (Exception e) {
        }
      }
      
      string ret = "";
      for (int i = 0; i < valcount; i++) {
        // Even positions get digits, odd positions divisible by 3 get uppercase letters and the
        // rest get lowercase, so six characters follow the pattern digit, lower, digit, upper,
        // digit, lower.
        if (i%2 == 0) {
          ret += (char)('0' + rand.Next(10));
        }
        else if (i%3 == 0) {
          ret += (char)('A' + rand.Next(26));
        }
        else {
          ret += (char)('a' + rand.Next(26));
        }
      }
      return ret;
    }
  }
}
