/*
 * Provides the base for OData response writers that build Atom XML or JSON text in the shared
 * buffer _xml and flush it to an output stream. SJ prepares a response: it first calls G to settle
 * the OData version from configuration and request headers, then sets the response headers, reads
 * the title and container, and resolves _function. Subclasses then receive one ES call per row and
 * a closing Sp. On failure, tx sets an error status and writes an error document. The version
 * constants from 1.0 to 4.0, compared with _odataversion, decide the namespaces, element names,
 * error layout and date formats.
 */
using System;

namespace rys250J 
{ 
   internal abstract class irZ : irc, QoU
   {
   public abstract void Sp(iXk _request);
   
   public abstract void ES(iXk _request, ihV _resource);
   
   public virtual void SJ(iXk _request)
   {
      // G must run first, because the header block below reads _dataserviceversion, which G
      // assigns.
      G(_request);
      ihV _request_params = _request.k();
      
      // The configured date format replaces the field's default pattern only when tQ.nd returns
      // false for it.
      if (!tQ.nd(_request_params.vn("odata:datetimeformat", true)))
      {
         _datetimeformat = _request_params.vn("odata:datetimeformat", true);
      }
      
      if (_request.h("") != null)
      {
         if (_request.c(PXV.yw))
         {
            // X-Powered-By is a fixed free-license text when the free-license flag is set.
            // Otherwise it is a fixed server name when tQ.EU matches the configured appname
            // against that name, and the appname itself in any other case.
            if (tQ.Ed(
               _request_params.vn("odata:isfreelicense", true), true))
            {
               _request.h("").vE("X-Powered-By", "EvdeFen API Server - Free License");
            }
            else
            {
               string appname = _request_params.vn("odata:appname", true);
               
               if (tQ.EU("EvdeFen APIServer", appname))
               {
                  _request.h("").vE("X-Powered-By", "EvdeFen API Server");
               }
               else
               {
                  _request.h("").vE("X-Powered-By", appname);
               }
            }
         }
         
         _request.h("").vE("Content-Type", GetContentType(_request));
         _request.h("").vE("X-DateTime-Format", _datetimeformat);
         
         // The header name follows the version: "4.0", or a value tQ.nd accepts, goes out as
         // OData-Version, and anything else as DataServiceVersion. A trailing ";" is appended, so
         // version 3.0 is sent as "DataServiceVersion: 3.0;", a form ParseVersion recognizes.
         if (tQ.nd(_dataserviceversion) || _dataserviceversion.Equals("4.0"))
         {
            _request.h("").vE("OData-Version", _dataserviceversion + ";");
         }
         else
         {
            _request.h("").vE("DataServiceVersion", _dataserviceversion + ";");
         }
      }
      
      _title = _request_params.pu("odata:title");
      _container = _request_params.pu("odata:container");
      
      // The function comes from the first entry of dfh.X when that list has items, otherwise from
      // a lookup of the _opname parameter in dfh.F. If neither path yields one, _function stays
      // null and Sp answers 204.
      if (_request.dfh.X.V() > 0)
      {
         idi _ei = ((idi)_request.dfh.X.s());
         if (_ei != null)
         {
            _function = _ei.k();
         }
      }
      else
      {
         string opname = _request_params.vn("_opname", false);
         if (opname != null)
         {
            _function = ((iXW)_request.dfh.F.e(
               opname));
         }
      }
   }
   
   // Default implementation.
   public virtual void tx(iXk _request, de _exception)
   {
      // The status is set only if no status of 400 or above exists. It defaults to 500 when
      // _erroroutput is set and to 400 otherwise, and error:statusCode can override it through
      // tQ.Ev. Any exception here is swallowed so that the error body is still written.
      iXe server = idL.c();
      
      if (server != null)
      {
         try
         {
            if (server.r().C() < 400)
            {
               int status = _erroroutput ? 500 : 400;
               status = tQ.Ev(
                  _request.k().pu("error:statusCode"), status);
               server.r().d(status);
            }
         }
         catch (Exception)
         {
         }
      }
      
      WriteError(_request, _exception);
   }
   
   protected internal virtual bool IsJson() { return false; }
   
   protected internal virtual string GetContentType(iXk _request)
   {
      // IsJson returns false in this class, so the Atom type is used unless a subclass overrides
      // IsJson.
      string _contenttype = IsJson() ?
         "application/json;charset=utf-8" :
         "application/atom+xml;charset=utf-8";
      return _contenttype;
   }
   
   protected internal string GetMetadataNamespace()
   {
      // Versions up to 3.0 use the older dataservices namespace, and 4.0 uses the OASIS namespace;
      // the next two methods split on versions the same way.
      string metadata_namespace = _odataversion <= cwx ? 
         "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata" :
         "http://docs.oasis-open.org/odata/ns/metadata";
      return metadata_namespace;
   }
   
   protected internal string GetDataNamespace()
   {
      string data_namespace = _odataversion <= cwx ? 
         "http://schemas.microsoft.com/ado/2007/08/dataservices" :
         "http://docs.oasis-open.org/odata/ns/data";
      return data_namespace;
   }
   
   protected internal string GetSchemeNamespace()
   {
      string scheme_namespace = _odataversion <= cwx ? 
         "http://schemas.microsoft.com/ado/2007/08/dataservices/scheme" :
         "http://docs.oasis-open.org/odata/ns/scheme";
      return scheme_namespace;
   }
   
   protected internal string GetFunctionImportName()
   {
      string functionimport = _odataversion <= cwx ? "FunctionImport" : "ActionImport";
      return functionimport;
   }
   
   protected internal string GetDateTimeFormat()
   {
      string defaultdatetimeformat = _datetimeformat;
      return defaultdatetimeformat;
   }
   
   protected internal virtual void WriteResponse(iXk _request)
   {
      try
      {
         // The stream in field T takes priority, and the request's own stream Y is used only when
         // T is null.
         iim output_stream = T;
         byte[] buffer = ihX.k(_xml.ToString());
         
         if (output_stream == null && _request.Y != null)
         {
            output_stream = _request.Y;
         }
      
         if (output_stream != null)
         {
            // An empty buffer is not written, but oQ still runs whenever a stream exists.
            if (buffer != null && buffer.Length > 0)
            {
               output_stream.Rx(buffer);
            }
            
            output_stream.oQ();
         }
         
         // This call runs even when no stream was found.
         _xml.i(0);
      }
      catch (Exception ex)
      {
         // Any failure is rethrown as a de with code "rsb:ds_response", and the text from
         // ieA.V(ex) is appended to the message.
         throw new de("rsb:ds_response", 
            "Unable to write an ATOM feed to the response stream." +
            "The write failed because of the following error." +
            ieA.V(ex));
      }
   }
   
   protected internal virtual void WriteError(iXk _request, de _exception)
   {
      try
      {
         // In JSON the wrapper key is "odata.error" only at exactly 3.0, and "error" otherwise. At
         // 4.0 the message is a plain string, for example {"error": {"code": "...", "message":
         // "..."}}; earlier versions nest it as an object with lang and value.
         if (IsJson())
         {
            string _error_description = iiP.T(_exception.P());
            string _error_details = iiP.T(_exception.b());
            
            _xml.pI("{\r\n");
            
            if (_odataversion == cwx)
            {
               _xml.pI("\"odata.error\": {\r\n");
            }
            else
            {
               _xml.pI("\"error\": {\r\n");
            }
            
            WriteProperty("code", _error_description);
            WriteSeparator();
            
            if (_odataversion >= t)
            {
               WriteProperty("message", _error_details);
            }
            else
            {
               _xml.pI("\"message\": {\r\n");
               WriteProperty("lang", "en-US");
               WriteSeparator();
               WriteProperty("value", _error_details);
               _xml.pI("\r\n}");
            }
            
            _xml.pI("\r\n}");
            _xml.pI("\r\n}");
         }
         else
         {
            // Content-Type is reset to application/xml unless irB.s(0) returns true.
            if (!irB.s(0))
            {
               _request.h("").vE("Content-Type", "application/xml");
            }
            
            _xml.pI("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
            _xml.pI("<error xmlns=\"" + GetMetadataNamespace() + "\">\r\n");
            _xml.pI("<code>").pI(iQL.O(_exception.P())).pI("</code>\r\n");
            _xml.pI("<message");
            
            // The xml:lang attribute is added only for versions up to 3.0.
            if (_odataversion <= cwx)
            {
               _xml.pI(" xml:lang=\"en-US\"");
            }
            
            _xml.pI(">").pI(iQL.O(_exception.b())).pI("</message>\r\n");
            _xml.pI("</error>");
         }
         
         // All exceptions are swallowed, because this method runs while an error is already being
         // reported.
         WriteResponse(_request);
      }
      catch (Exception)
      {
      }
   }
   
   protected internal void WriteSeparator(iVA output)
   {
      output.pI(", ");
   }
   
   protected internal void WriteSeparator()
   {
      WriteSeparator(_xml);
   }
   
   protected internal void WriteProperty(string key, string value)
   {
      this.WriteProperty(key, "string", value);
   }
   
   protected internal void WriteProperty(string key, string type, string value)
   {
      this.WriteProperty(key, type, value, _xml);
   }
   
   protected internal void WriteProperty(string key, string type, string value, iVA output)
   {
      // An empty type becomes "string", and tQ.HS is applied before the type is compared with the
      // lowercase names below.
      if (iQL.e(type)) type = "string";
      type = tQ.HS(type);
         
      // A null key writes nothing at all, not even a separator.
      if (key != null)
      {
         output.pI("\"").pI(key).pI("\": ");

         // An empty value counts as null for every type except string, so ("count", "int", "")
         // yields "count": null, while ("count", "int", "5") yields "count": 5.
         if ("".Equals(value) && !type.Equals("string"))
         {
            value = null;
         }

         if (value == null)
         {
            output.pI("null");
         }
         else if (type.Equals("datetime") || type.Equals("date"))
         {
            output.pI("\"")
               .pI(V(value, type, _odataversion, GetDateTimeFormat()))
               .pI("\"");
         }
         else if (type.Equals("int") || type.Equals("int16")
            || type.Equals("int32") || type.Equals("int64") 
            || type.Equals("integer") || type.Equals("long"))
         {
            output.pI(value);
         }
         else if (type.Equals("bool") || type.Equals("boolean"))
         {
            // Boolean text is rewritten through tQ.ES with default false, so only "true" or
            // "false" is emitted.
            value = tQ.ES(value, false) ? "true" : "false";
            output.pI(value);
         }
         else if (type.Equals("decimal") || type.Equals("double"))
         {
            // Decimal and double values go through iiP.V without quotes, while the final branch
            // wraps iiP.V output in quotes.
            iiP.V(value, output);
         }
         else if (type.Equals("binary") || type.Equals("base64binary")
            || type.Equals("hexbinary"))
         {
            output.pI("\"").pI(value).pI("\"");
         }
         else
         {
            output.pI("\"");
            iiP.V(value, output);
            output.pI("\"");
         }
      }
   }
   
   public void G(iXk _request)
   {
      ihV __http_params = _request.h("");
      
      // The configured default version is applied first, and a request header then overrides it.
      if (!tQ.nd(
         _request.k().vn("odata:defaultversion", true)))
      {
         _odataversion = ParseVersion(
            _request.k().vn("odata:defaultversion", true), 
               t);
      }
         
      // Determine OData version from request.
      if (__http_params != null)
      {
         if (!tQ.nd(__http_params.pu("OData-MaxVersion")))
         {
            _odataversion = ParseVersion(
               __http_params.pu("OData-MaxVersion"), _odataversion);
         }
         else if (!tQ.nd(__http_params.pu("MaxDataServiceVersion")))
         {
            _odataversion = ParseVersion(
               __http_params.pu("MaxDataServiceVersion"), _odataversion);
         }
         else if (!tQ.nd(__http_params.pu("OData-Version")))
         {
            _odataversion = ParseVersion(
               __http_params.pu("OData-Version"), _odataversion);
         }
         else if (!tQ.nd(__http_params.pu("DataServiceVersion")))
         {
            _odataversion = ParseVersion(
               __http_params.pu("DataServiceVersion"), _odataversion);
         }
      }

      // Thresholds are lower bounds, so a parsed 3.5 maps to "3.0" and anything below 2.0 maps to
      // "1.0".
      if (_odataversion >= t)
      {
         _dataserviceversion = "4.0";
      }
      else if (_odataversion >= cwx)
      {
         _dataserviceversion = "3.0";
      }
      else if (_odataversion >= cww)
      {
         _dataserviceversion = "2.0";
      }
      else 
      {
         _dataserviceversion = "1.0";
      }
   }
   
   /// <summary>
   /// Returns true only when some property is named exactly "*"; a null function gives false.
   /// </summary>
   public static bool F(iXW _function)
   {
      if (_function == null)
      {
         return false;
      }
   
      for (int i = 0; i < _function.deq.T(); i++)
      {
         iQg fpr = ((iQg)
            _function.deq.d(i));
      
         if (fpr.N.Equals("*"))
         {
            return true;
         }
      }
      
      return false;
   }
   
   public static string V(string value, string type, 
      double odataversion, string datetimeformat)
   {
      // Versions up to 2.0 emit the "\/Date(ms)\/" form. If parsing fails, the milliseconds stay 0
      // and the result is "\/Date(0)\/". A time one second after 1970-01-01 gives 10,000,000
      // ticks, divided by 10,000, which is "\/Date(1000)\/".
      if (odataversion <= cww)
      {
         long milliseconds = 0;
         try
         {
            dX datetime = dX.q(value);
            
            // Ticks count from 0001/01/01; subtract the ticks up to
            // 1970/01/01 and convert the rest to milliseconds.
            milliseconds = (datetime.P() - EpochTicks) / 10000;
         }
         catch (Exception) {}
         
         // Return a DateTime string of the form: /Date(12345)/
         return "\\/Date(" + milliseconds + ")\\/";
      }
      else if (odataversion >= cwx)
      {
         try
         {
            // If we're running a non-standard datetime format make sure
            // to convert it to standardized form.
            dX datetime = dX.T(value, false, 
               System.Globalization.CultureInfo.InvariantCulture);  // Ignore locale.
            
            // At 4.0, a "date" type is cut to yyyy-MM-dd; every other case uses the configured
            // pattern. A value that fails to parse is returned unchanged.
            string format = odataversion >= t && type.Equals("date") ? 
               "yyyy-MM-dd" : datetimeformat;
            
            return datetime.xw(format);
         }
         catch (Exception)
         {
            return value;
         }
      }
      else
      {
         // Versions strictly between 2.0 and 3.0 reach this branch and are returned as given.
         return value;
      }
   }
   
   private double ParseVersion(string value, double defval)
   {
      // Every "x.0;NetFx" form, including 1.0, maps to 3.0. "4.0;", "3.0;" and "2.0;" map to their
      // own constants, and any other text goes to tQ.k with defval as the fallback.
      if ("1.0;NetFx".Equals(value)
         || "2.0;NetFx".Equals(value)
         || "3.0;NetFx".Equals(value))
      {
         return cwx;
      }
      else if ("4.0;".Equals(value))
      {
         return t;
      }
      else if ("3.0;".Equals(value))
      {
         return cwx;
      }
      else if ("2.0;".Equals(value))
      {
         return cww;
      }
      else
      {
         return tQ.k(value, defval, tQ.axl);
      }
   }
   
   public iim T = null;
   /// <summary>
   /// Starts at 4.0 until G reads configuration or headers.
   /// </summary>
   protected internal double _odataversion = t;
   protected internal string _dataserviceversion = "";
   protected internal iVA _xml = new iVA();
   protected internal bool _cansort = false;
   /// <summary>
   /// Chooses the default error status in tx: 500 when set, 400 otherwise.
   /// </summary>
   protected internal bool _erroroutput = false;
   protected internal string _container = "MelmeTroDB";
   protected internal string _title = "";
   protected internal iXW _function = null;
   private string _datetimeformat = "yyyy-MM-dd'T'HH:mm:ss.ffffzzz";
   
   protected irZ() {}
   
   /// <summary>
   /// Version thresholds are compared against _odataversion throughout; they are public and
   /// non-readonly, so assigning them changes every comparison.
   /// </summary>
   public static double Y = 1.0;
   public static double cww = 2.0;
   public static double cwx = 3.0;
   public static double t = 4.0;
   
   protected internal static string EdmString = "Edm.String";
   protected internal static string EdmDateTime = "Edm.DateTime";
   protected internal static string EdmInt32 = "Edm.Int32";
   protected internal static string EdmBoolean = "Edm.Boolean";
   protected internal static string EdmDouble = "Edm.Double";
   protected internal static string EdmDecimal = "Edm.Decimal";
   protected internal static string EdmBinary = "Edm.Binary";
   protected internal static string EdmGuid = "Edm.Guid";
   
   protected internal static string TypeString = "String";
   protected internal static string TypeDateTimeOffset = "DateTimeOffset";
   protected internal static string TypeDate = "Date";
   protected internal static string TypeInt32 = "Int32";
   protected internal static string TypeBoolean = "Boolean";
   protected internal static string TypeDouble = "Double";
   protected internal static string TypeDecimal = "Decimal";
   protected internal static string TypeBinary = "Binary";
   protected internal static string TypeGuid = "Guid";
   
   /// <summary>
   /// Each indent level adds two spaces, so Indent2 is four spaces and Indent5 is ten.
   /// </summary>
   protected internal static string Indent1 = "  ";
   protected internal static string Indent2 = Indent1 + Indent1;
   protected internal static string Indent3 = Indent2 + Indent1;
   protected internal static string Indent4 = Indent3 + Indent1;
   protected internal static string Indent5 = Indent4 + Indent1;
   
   private static long EpochTicks = 621355968000000000L;
   }
}
