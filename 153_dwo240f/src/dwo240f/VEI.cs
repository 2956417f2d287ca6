/*
 * Fills an item's request attributes from the settings of the kE object stored under "connection",
 * read through Wu. Each block writes an item attribute only when LA.Gh holds for the item's value
 * and fails for the connection's value, so values already accepted on the item are kept.
 */
using System;

using MelmeTro;

namespace dwo240f
{
  class VEI
  {
    public static void ApplyConnectionDefaults(MelmeTro.RSBContext stmt, MelmeTro.RSBItem itemTemp)
    {
      kE resource = (kE)stmt.GetObject("connection");
      if (LA.Gh(itemTemp.GetAttr("format")) && !LA.Gh(resource.Wu("format")))
      {
        itemTemp.SetAttr("format", resource.Wu("format"));
      }

      // format is handled first so that this block sees a format taken from the connection.
      // Without an includefiles setting, CSV gives "CSV,TXT,TAB", XML gives "XML", and JSON or a
      // format passing LA.Gh gives "JSON"; any other format leaves includefiles untouched.
      if (LA.Gh(itemTemp.GetAttr("includefiles")))
      {
        if (!LA.Gh(resource.Wu("includefiles")))
        {
          itemTemp.SetAttr("includefiles", resource.Wu("includefiles"));
        }
        else
        {
          String format = itemTemp.GetAttr("format");
          if (LA.NL(format, "CSV"))
          {
            itemTemp.SetAttr("includefiles", "CSV,TXT,TAB");
          }
          else if (LA.NL(format, "XML"))
          {
            itemTemp.SetAttr("includefiles", "XML");
          }
          else if (LA.NL(format, "JSON") || LA.Gh(format)) //default is also JSON
          {
            itemTemp.SetAttr("includefiles", "JSON");
          }
        }
      }

      if (LA.Gh(itemTemp.GetAttr("xpath")) && !LA.Gh(resource.Wu("xpath")))
      {
        itemTemp.SetAttr("xpath", resource.Wu("xpath"));
      }

      // Item and connection names differ from here on: custom_token_type comes from
      // AuthorizationHeaderPrefix, and method, data and contenttype come from the URIRequest
      // settings.
      if (LA.Gh(itemTemp.GetAttr("custom_token_type")) && !LA.Gh(resource.Wu("AuthorizationHeaderPrefix")))
      {
        itemTemp.SetAttr("custom_token_type", resource.Wu("AuthorizationHeaderPrefix"));
      }

      if (LA.Gh(itemTemp.GetAttr("method")) && !LA.Gh(resource.Wu("URIRequestMethod")))
      {
        string value = LA.LU(resource.Wu("URIRequestMethod"), "get");
        itemTemp.SetAttr("method", value);
      }

      if (LA.Gh(itemTemp.GetAttr("data")) && !LA.Gh(resource.Wu("URIRequestBody")))
      {
        itemTemp.SetAttr("data", resource.Wu("URIRequestBody"));
      }
      if (LA.Gh(itemTemp.GetAttr("contenttype")) && !LA.Gh(resource.Wu("URIRequestContentType")))
      {
        itemTemp.SetAttr("contenttype", resource.Wu("URIRequestContentType"));
      }
    }
  }
}
