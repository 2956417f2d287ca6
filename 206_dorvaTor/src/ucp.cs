/*
 * Builds the include markup for pages. H splits a comma-separated list with UlQ.j and, for each
 * entry, appends a script or stylesheet tag pointing at the YUI base URL plus a version segment
 * plus the entry. The types clearbody and jquery append a fixed block instead. Unknown types yield
 * an empty string.
 */
using System;
using System.Web;

namespace dorvaTor {
  class UcP {
    public static String H(String files, String type) {
      String[] items = UlQ.j(files, ",");
      String result = "";

      String version = "2.8.0r4";

      int found = -1;

      for (int i = 0; i < items.Length; i++) {
        String s = items[i];
        if (found < 0) {
          // type is matched case-insensitively, so the button formatter's 'clearBody' matches
          // 'clearbody'.
          type = type.ToLower();
          if (type.Equals("javascript")) {
            // Entries follow the version directly, so '/build/button/button-min.js' needs its
            // leading slash to form a valid path.
            result += "<script type='text/javascript' src='http://yui.yahooapis.com/" + version + s + "'></script>\r\n";
          } else if (type.Equals("css")) {
            result += "<link rel='stylesheet' type='text/css' href='http://yui.yahooapis.com/" + version + s + "'/>\r\n";
          } else if (type.Equals("clearbody")) {
            result += "<script>YAHOO.util.Event.onDOMReady(function(){  document.body.className = 'yui-skin-sam';});</script>" +
                  "<style type='text/css'>" +
                  "   body {" +
                  "    margin:0;" +
                  "    padding:0;" +
                  "  }" +
                  "  .yui-dt table { width:100%;}" +
                  "</style>";
          } else if (type.Equals("jquery")) {
            result += "<script type='text/javascript' src='http://ajax.googleapis.com/ajax/libs/jquery/1.4/jquery.min.js'></script>";
          }
        }
      }

      return result;
    }
  }
}
