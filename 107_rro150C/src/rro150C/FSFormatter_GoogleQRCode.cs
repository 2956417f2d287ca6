/*
 * Emits one HTML img tag per attribute value, each requesting a QR code of that value from the
 * Google chart service. Optional positional parameters set the width, height and character
 * encoding. The tags are concatenated with no separator.
 */
using System;
using System.Management;

namespace rro150C {
  class FSFormatter_GoogleQRCode : iRIFormatterInformation  {

    public string Get() {
      return "<rsb:info title='[rss:attr | googleqrcode(" + "[integer_width]"
        + "[, integer_height]"
        + "[, encoding])]"
        + "' desc='Returns a QR code that encodes the attribute value.'><ns prefix='Graphic'    name='http://www.melmetro.com/formatters/graphics' />"
        + "<input name='width'  desc='The optional width of the output. Default is 400.' default='400' />"
        + "<input name='height' desc='The optional height of the output. Default is 600.' default='600' />"
        + "<input name='encoding' desc='The optional encoding of the output. Available encodings are Shift_JIS, UTF-8, or ISO-8859-1. Default is UTF-8.' />"
        + "<output desc='Google-o-meter chart pointing to the specified attr value.'/></rsb:info>";
    }

    public string Save(string[] vals, string[] parameters) {

      string returnValue = "";
      // These defaults apply when the matching parameter is missing: a 150 by 150 image in UTF-8.
      string encoding = "UTF-8";
      string width = "150";
      string height = "150";

      // The parameter array is only length-checked, so it has to be non-null, though it may be
      // empty.
      if (parameters.Length > 0) {
        width = parameters[0];
      }
      if (parameters.Length > 1) {
        height = parameters[1];
      }
      if (parameters.Length > 2) {
        encoding = parameters[2];
      }


      for (int i = 0; i < vals.Length; i++) {

        returnValue += "<img src='";


        // Every component is escaped with Uri.EscapeDataString and null becomes empty, so a value
        // such as "a&b" stays one query field and does not split the query.
        returnValue += "http://chart.apis.google.com/chart?chs="
         + Uri.EscapeDataString(width ?? "") + "x"
         + Uri.EscapeDataString(height ?? "") + "&cht=qr&chl="
         + Uri.EscapeDataString(vals[i] ?? "") + "&choe=" + Uri.EscapeDataString(encoding ?? "");
        returnValue += "'>";
      }
      return returnValue;
    }
  }
}
