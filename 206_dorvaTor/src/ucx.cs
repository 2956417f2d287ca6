using System;

namespace dorvaTor {
  class Ucx : Unr, Al {
    public string YB() {
      return "<rsb:info title='[rss:attr | tofiletime([inputformat])]' desc='Converts a valid datetime to a valid file time value.'>"
          + "<ns prefix='Date'           name=http://www.melmetro.com/formatters/date />"
          + "<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/>"
          + "<output desc='The datetime string converted to a valid file-time string.'/>"
          + "</rsb:info>";
    }

    public override String Ge(String value, String[] args) {
      try {
        string inputFormat = null;

        if (args != null) {
          if (args.Length > 0) {
            inputFormat = args[0];
          }
        }

        Ung date = Uni.b(value, Ung.l(), inputFormat);

        // 'file' is the specifier that the date descriptors list as Windows file time.
        return date.Ca("file");
      } catch (Exception ex) {
        // Any failure is rethrown as UgQ carrying Uni.lP(ex).
        throw new UgQ(Uni.fM(this), Uni.lP(ex));
      }
    }
  }
}
