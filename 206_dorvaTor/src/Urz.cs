/*
 * Builds HTML img tags whose src is a QR code chart URL, one tag per attribute value, each
 * encoding its value with optional size and character set parameters. An empty value array
 * produces an empty string.
 */
using dorvaTor;
using System;

namespace dorvaTor
{
  class Urz : Al
  {
    public string YB()
    {
      string res = "<rsb:info title='[rss:attr | googleqrcode([integer_width][, integer_height][, encoding])]' desc='Returns a QR code that encodes the attribute value.'>" +
           "<ns prefix='Graphic'    name='http://www.formatters.example/formatters/graphics' />" +
           "<input name='width'  desc='The optional width of the output. Default is 400.' default='400' />" +
           "<input name='height' desc='The optional height of the output. Default is 600.' default='600' />" +
           "<input name='encoding' desc='The optional encoding of the output. Available encodings are Shift_JIS, UTF-8, or ISO-8859-1. Default is UTF-8.' />" +
           "<output desc='Google-o-meter chart pointing to the specified attr value.'/>" +
           "</rsb:info>";
      return res;
    }

    public String Ge(String[] a, String[] b)
    {
      String res = "";
      String charset = "UTF-8";
      String width = "150";
      String height = "150";
      // Parameters are positional: b[0] is the width, b[1] the height and b[2] the charset. They
      // default to 150, 150 and UTF-8.
      if (b.Length > 0)
        width = b[0];
      if (b.Length > 1)
        height = b[1];
      if (b.Length > 2)
        charset = b[2];

      for (int i = 0; i < a.Length; i++)
      {
        // Each piece goes through EscapeDataString and apostrophes become %27, so no part can
        // close the single-quoted src attribute. A value "a b" is sent as chl=a%20b.
        res += "<img src='";
        // The value and the parameters are URL-encoded into the query string.
        res += "http://chart.apis.google.com/chart?chs=" +
          System.Uri.EscapeDataString(width ?? "").Replace("'", "%27") + "x" +
          System.Uri.EscapeDataString(height ?? "").Replace("'", "%27") + "&cht=qr&chl=" +
          System.Uri.EscapeDataString(a[i] ?? "").Replace("'", "%27") + "&choe=" +
          System.Uri.EscapeDataString(charset ?? "").Replace("'", "%27");
        res += "'>";
      }
      return res;
    }
  }
}
