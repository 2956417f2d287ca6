/*
 * Returns the square root of the attribute value, read as a number through Uni.W with fallback 0;
 * Math.Sqrt yields NaN for negative values before Uni.MV formats the result.
 */
using System;

namespace dorvaTor {
  class UFc : Unr, Al {
    public string YB() {
      return @"<rsb:info title='[rss:attr | " + Uni.fM(this) + @"()]' desc='Returns the square root of the numeric attribute value.'><ns prefix=Math             name=http://formatters.example/math /><output desc='The square root of the attribute value.'/></rsb:info>";
    }

    public override string Ge(string input, string[] parameters) {
      string sqrt = Uni.MV(Math.Sqrt(Uni.W(input, 0)));
      return sqrt;
    }
  }
}
