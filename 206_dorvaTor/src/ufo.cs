using System;

namespace dorvaTor {
  class UFo : Unr, Al {
    public String YB() {
      String format = "<rsb:info title='[rss:attr | " + (Uni.fM(this)) + "()]' desc='Returns only the letters in a string.'>"
          + "<ns prefix=String         name=http://www.melmetro.com/formatters/string />"
          + "<output desc='A string of letters.'/>"
      + "</rsb:info>";

      return format;
    }


    public override String Ge(String value, String[] args) {
      String result = "";

      char[] chars = value.ToCharArray();

      for (int i = 0; i < chars.Length; i++) {
        char c = chars[i];
        // Only a to z and A to Z pass, so 'a1-é B' gives 'aB'. A null value throws at ToCharArray.
        if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z')) {
          result += c;
        }
      }

      return result;
    }
  }
}
