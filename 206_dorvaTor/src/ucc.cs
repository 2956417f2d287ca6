using System;

namespace dorvaTor {
  class Ucc : Unr, Al {
    public String YB() {
      String format = "<rsb:info title='[rss:attr | " + (Uni.fM(this)) + "([inputformat])]' desc='Returns the year component of the date represented by the attribute value.'>"
          + "<ns prefix='Date'           name=http://www.melmetro.com/formatters/date />"
          + "<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/>"
          + "<output desc='The year.'/>"
      + "</rsb:info>";

      return format;
    }


    public override String Ge(String value, String[] args) {
      try {
        string inputFormat = null;
        // A null or empty args leaves inputFormat null, and that null is passed to Uni.b as is.
        if (args != null) {
          if (args.Length > 0) {
            inputFormat = args[0];
          }
        }

        Ung dt = Uni.b(value, Ung.l(), inputFormat);

        return Uni.MT(dt.W());
      } catch (Exception ex) {
        throw new UgQ(Uni.fM(this), Uni.lP(ex));
      }
    }
  }
}
