using MelmeTro;
using System;

namespace dwo230R {

  class QQI {
    public static void o(RSBContext context, RSBItem requestItem) {

      cN connection = (cN)context.GetObject("connection");

      // connection properties can be interpreted by operations as well
      // as commands, so I use a three way structure here.
      // if the request item has a value then use that setting, otherwise look at the connection
      // setting, and lastly fall back to the default which is json.
      // the same for include files, but the defaults are csv|txt|tab.
      if (!KK.aG(requestItem.GetAttr("format")) || KK.aG(connection.OP("format"))) {
        // nothing to do as no format set..
      } else {
        requestItem.SetAttr("format", connection.OP("format"));
      }

      if (KK.aG(requestItem.GetAttr("includefiles"))) {
        if (!KK.aG(connection.OP("includefiles"))) {
          requestItem.SetAttr("includefiles", connection.OP("includefiles"));
        } else {
          String format = requestItem.GetAttr("format");

          if (KK.Rd(format, "CSV")) {
            requestItem.SetAttr("includefiles", "CSV,TXT,TAB");
          } else if (KK.Rd(format, "XML")) {
            requestItem.SetAttr("includefiles", "XML");
          } else if (KK.Rd(format, "JSON") || KK.aG(format)) {
            requestItem.SetAttr("includefiles", "JSON");
          }
        }
      }

      if (!KK.aG(requestItem.GetAttr("xpath")) || KK.aG(connection.OP("xpath"))) {
        // nothing to do as no xpath set..
      } else {
        requestItem.SetAttr("xpath", connection.OP("xpath"));
      }
    }

  }
}
