/*
 * Returns a random integer from 0 up to, but not including, a limit taken from the first
 * parameter, with 100 used when no parameter is passed. One static Random is shared by every
 * instance and by the subclass UFU.
 */
using System;

namespace dorvaTor {
  class UFJ : UnP, Al {
    private static Random rand = new Random();
    
    public string YB() {
      return @"<rsb:info title='[rss:attr | " + Uni.fM(this) + @"([integer_value])]' desc='Returns a random integer between 0 and the parameter value.'><ns prefix=Math             name=http://formatters.example/math /><input name='value' desc='The optional value that limits the highest possible random integer. Default is 100.' default='100' /><output desc='A random integer between 0 and the specified value.'/></rsb:info>";
    }
    
    public override string Ge(string input, string[] parameters) {
      int value = 100;
      if ((parameters != null) && (parameters.Length > 0)) {
        value = Uni.u(parameters[0], 100);
      }
      return Uni.MT(rand.Next(0, value));
    }
  }
}
