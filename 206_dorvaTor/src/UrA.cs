/*
 * Builds HTML img tags whose src is a gauge chart URL, one tag per attribute value, with an
 * optional label and size taken from the parameters. YB returns the rsb:info metadata block. Ge
 * concatenates the tags into one string, so an empty value array gives an empty string.
 */
using dorvaTor;
using System;

namespace dorvaTor
{
  class UrA : Al
  {
    public string YB()
    {
      string res = "<rsb:info title='[rss:attr | googlemeter([label][, integer_width][, integer_height])]' desc='Returns a Google-o-meter chart pointing to the specified attribute value.'>" +
           "<ns prefix='Graphic'    name='http://www.formatters.example/formatters/graphics' />" +
           "<input name='label'  desc='The optional chart label.' default='' />" +
           "<input name='width'  desc='The optional width of the chart. Default is 400.' default='400' />" +
           "<input name='height' desc='The optional height of the chart. Default is 600.' default='600' />" +
           "<output desc='Google-o-meter chart pointing to the specified attr value.'/>" +
           "</rsb:info>";
      return res;
    }

    /// <summary>
    /// Parameters are positional: b[0] is the label, b[1] the width and b[2] the height. Width and
    /// height default to 225 and 125 when absent.
    /// </summary>
    public String Ge(String[] a, String[] b)
    {
      String res = "";
      String width = "225";
      String height = "125";
      if (b.Length > 1)
        width = b[1];
      if (b.Length > 2)
        height = b[2];

      for (int i = 0; i < a.Length; i++)
      {
        String label = a[i] + "%";
        // A b[0] label replaces the default for every value, so several values all show the same
        // label. Without it, the value 42 is labelled "42%".
        if (b.Length > 0)
          label = b[0];

        // Apostrophes are turned into %27 because the URL sits inside a single-quoted src
        // attribute, where a raw ' would end the attribute early.
        res += "<img src='";
        // Values, label and size are URL-encoded into the query string.
        res += "http://chart.apis.google.com/chart?chs=" +
          System.Uri.EscapeDataString(width ?? "").Replace("'", "%27") + "x" +
          System.Uri.EscapeDataString(height ?? "").Replace("'", "%27") + "&cht=gom&chd=t:" +
          System.Uri.EscapeDataString(a[i] ?? "").Replace("'", "%27") + "&chl=" +
          System.Uri.EscapeDataString(label ?? "").Replace("'", "%27");
        res += "'>";
      }
      return res;
    }
  }
}
