using System;

namespace dorvaTor {
  class UcF : Unr, Al {
    public String YB() {
      String format = "<rsb:info title='[rss:attr | " + (Uni.fM(this)) + "([inputformat])]' desc='Returns the day of the week as an integer where Monday is 0 and Sunday is 6.'>"
          + "<ns prefix='Date'           name=http://www.melmetro.com/formatters/date />"
          + "<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/>"
          + "<output desc='The day of the week as an integer.' />"
      + "</rsb:info>";

      return format;
    }


    public override String Ge(String value, String[] args) {
      try {
        string inputFormat = null;

        if (args != null) {
          if (args.Length > 0) {
            inputFormat = args[0];
          }
        }

        Ung dt = Uni.b(value, Ung.l(), inputFormat);
        // The result of A is shifted down by one, and -1 wraps to 6. So A returning 0 gives 6, 1
        // gives 0, and 6 gives 5.
        int i = dt.A() - 1;
        if (i < 0) {
          i = 6;
        }
        return Uni.MT(i);
      } catch (Exception ex) {
        throw new UgQ(Uni.fM(this), Uni.lP(ex));
      }
    }
  }
}
