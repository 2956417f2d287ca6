using System;
using System.Globalization;

namespace dorvaTor {
  class UcB : Unr, Al {
    public String YB() {
      return "<rsb:info title='[rss:attr | toupper()]' desc='Returns the string represented by the attribute value with all characters converted to uppercase.'>"
          + "<ns prefix=String         name=http://www.melmetro.com/formatters/string />"
          + "<output desc='An uppercase version of the attribute value.'/>"
          + "</rsb:info>";
    }


    public override String Ge(String value, String[] args) {
      // Under tr-TR the invariant rules apply, so 'i' becomes 'I' rather than a dotted capital.
      // Other cultures use their own rules. A null value throws.
      if (CultureInfo.CurrentCulture.Equals(new CultureInfo("tr-TR"))) {
        return value.ToUpperInvariant();
      } else {
        return value.ToUpper();
      }
    }
  }
}
