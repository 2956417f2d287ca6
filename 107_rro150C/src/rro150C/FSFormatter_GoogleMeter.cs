/*
 * Builds one HTML img tag per attribute value, each pointing at a Google chart gauge whose needle
 * shows that value. Parameters are positional: label, then width, then height.
 */
using System;
using System.Management;

namespace rro150C {
  class FSFormatter_GoogleMeter: iRIFormatterInformation  {

    public string Get() {
      return "<rsb:info title='[rss:attr | googlemeter(" + "[label]"
        + "[, integer_width]"
        + "[, integer_height])]"
        + "' desc='Returns a Google-o-meter chart pointing to the specified attribute value.'><ns prefix='Graphic'    name='http://www.melmetro.com/formatters/graphics' />"
        + "<input name='label'  desc='The optional chart label.' default='' />"
        + "<input name='width'  desc='The optional width of the chart. Default is 400.' default='400' />"
        + "<input name='height' desc='The optional height of the chart. Default is 600.' default='600' />"
        + "<output desc='Google-o-meter chart pointing to the specified attr value.'/></rsb:info>";
    }

    public string Save(string[] vals, string[] parameters) {

      string returnValue = "";

      // These sizes apply whenever the matching positional parameter is absent.
      string width = "225";
      string height = "125";


      // The parameter array is checked only by length, so callers must pass a non-null array,
      // which may be empty.
      if (parameters.Length > 1) {
        width = parameters[1];
      }
      if (parameters.Length > 2) {
        height = parameters[2];
      }

      for (int i = 0; i < vals.Length; i++) {

        // Without a label parameter, each gauge is labeled with its own value plus a percent sign,
        // so "70" is labeled "70%"; a supplied label replaces this for every value.
        string label = vals[i] + "%";
        if (parameters.Length > 0) {
          label = parameters[0];
        }

        returnValue += "<img src='";
         // Each piece is percent-escaped with Uri.EscapeDataString and null becomes empty, so the
         // label "70%" is sent as "70%25".
         returnValue +=  "http://chart.apis.google.com/chart?chs="
          + Uri.EscapeDataString(width ?? "") + "x"
          + Uri.EscapeDataString(height ?? "") + "&cht=gom&chd=t:"
          + Uri.EscapeDataString(vals[i] ?? "") + "&chl=" + Uri.EscapeDataString(label ?? "");
        returnValue += "'>";
      }
      return returnValue;
    }
  }
}
