using System;
using System.Globalization;

namespace dorvaTor {
  class UcW : Unr, Al {
    public String YB() {
      return "<rsb:info title='[rss:attr | tolower()]' desc='Returns the string represented by the attribute value with all characters converted to lowercase.'>"
          + "<ns prefix=String         name=http://www.melmetro.com/formatters/string />"
          + "<output desc='A lowercase version of the attribute value.'/>"
          + "</rsb:info>";
    }


    public override String Ge(String value, String[] args) {
      // Under tr-TR the invariant rules apply, so 'I' becomes 'i' rather than a dotless i. Other
      // cultures use their own rules. A null value throws.
      if (CultureInfo.CurrentCulture.Equals(new CultureInfo("tr-TR"))) {
        return value.ToLowerInvariant();
      } else {
        return value.ToLower();
      }
    }
  }
}
