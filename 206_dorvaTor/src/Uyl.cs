/*
 * Joins all attribute values in order with a separator taken from the first parameter, a single
 * space by default.
 */
using dorvaTor;
using System;

namespace dorvaTor
{
  class Uyl : Al
  {
    public string YB()
    {
      string res = "<rsb:info title='[rss:attr | " + Uni.fM(this) + "([separator])]' desc='Implodes multiple values to a string separated by a separator.'>" +
           "<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
           "<input name='separator' desc='The optional separator.' default=' ' />" +
           "<output desc='All the values of the attribute concatenated using the separator.'/>.'" +
           "</rsb:info>";
      return res;
    }

    public String Ge(String[] a, String[] b)
    {
      String separator = " ";
      String res = "";
      // A null value array fails with UgQ, while an empty array returns an empty string.
      if (a == null) throw new UgQ(Uni.fM(this), "The attribute must exist for it to be exploded.");
      if (b != null && b.Length > 0)
      {
        separator = b[0];
      }

      for (int i = 0; i < a.Length; i++)
      {
        // The separator goes only between items: ["a","b","c"] with "," gives "a,b,c", and an
        // empty separator concatenates them directly.
        if (i != 0)
        {
          res = res + separator;
        }
        res = res + a[i];
      }
      return res;
    }
  }
}
