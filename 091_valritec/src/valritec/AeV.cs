/*
 * Connects to a CRM service over HTTP and turns its XML replies into text and errors. F reads the
 * connection's properties into a settings object (cgq), a charset (S), a computed value (p) and a
 * flag (T), choosing per CRM version. h posts a request body with that kind of settings object,
 * logs the request and any error response when asked, and turns failures into exceptions. While a
 * reply is parsed, h and A maintain the element path in cgn, fV appends to cgo, and any of the
 * three keeps the first error in cgm. H then raises the message stored in cgm.
 */
using System;
using System.Runtime.InteropServices;
using System.Data.Common;
using System.Text.RegularExpressions;

using EvdeFen.ODBCm;

namespace valritec {
  /// <summary>
  /// Holds per-instance parse state (cgm, cgn, cgo, cgp) and connection state (cgq, S, p, T), plus
  /// static descriptor XML fragments and numeric settings shared by all instances.
  /// </summary>
  internal class AeV : VU {
    /// <summary>
    /// First parse error message; fV, A and h write it only while Any.Rx(cgm) is true, so the
    /// earliest failure is the one H reports.
    /// </summary>
    protected internal string cgm = "";
    protected internal Vk E = null;
    /// <summary>
    /// Element path built up by h (appends "/name") and cut back by A when that element ends.
    /// </summary>
    protected internal AUm cgn = new AUm();
    protected internal AUm cgo = new AUm();
    /// <summary>
    /// Prefix-free name of the most recent element passed to h or A.
    /// </summary>
    protected internal string cgp = "";
    protected internal static string X;
    protected internal static string g;
    protected internal static string cgf;
    protected internal static string cgg;
    protected internal static string cgh;
    protected internal static string cgi;
    protected internal static string r;
    protected internal static string f;
    protected internal static string w;
    protected internal static string b;
    protected internal static int M;
    public static int L;
    public static int P;
    public static int cgj;
    public static int i;
    public static int s;
    public static int cgk;
    public static int cgl;
    /// <summary>
    /// Charset used by fV to decode incoming bytes; F replaces it when the connection's AFi.H
    /// property passes the Any.Rx check.
    /// </summary>
    protected internal string S = "utf-8";
    protected internal Ayy cgq = null;
    protected internal string p = "";
    protected internal bool T = false;
    
    static AeV() {
      // X is the timestamp pattern U uses for both ends of its range, with milliseconds and a
      // literal T separator.
      X = "yyyy-MM-dd\'T\'HH:mm:ss.fff";
      g = "<input name=\'url\'            desc=\'Url to the Organization root or the Odata services file. For example, http://MySite/MyOrganiztion/XRMServices/2011/OrganizationData.svc.\' required=\'true\' source=\'mscrm2_url\' />";
      cgf = "<input name=\'devicecredentiallocation\'       desc=\'The file path which is stored device name and device password. This attribute only use in the Windows Live ID authentication in Dynamic CRM online.\' />";
      cgg = "<input name=\'devicecredentialPassword\'       desc=\'The password to encrypt device password. If the password is empty, the device password is not encrypted. This attribute only use in the Windows Live ID authentication in Dynamic CRM online.\' />";
      cgh = "<input name=sslcert             desc=\'The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.\' def=\'TRUSTED\'/><input name=\'kerberoskdc\'       desc=\'The KDC setting of Kerberos, available when authscheme is Negotiate. \'/><input name=\'kerberosrealm\'     desc=\'The Realm setting of Kerberos, available when authscheme is Negotiate. \'/><input name=\'logfile\'        desc=\'Specifies a file where the request and response is logged. Caution: The logfile can grow large. Use sparingly.\'/><input name=\'verbosity\'      desc=\'An integer describing the level of logging detail to use.\'/><input name=\'charset\'        desc=\'The character set if you want to explicitly set the character encoding when reading data. For example, UTF-8.\' default=\'UTF-8\'/><input name=\'crmversion\'     desc=\'The version of CRM which connection use for. Accepted entries are: [CRM Online,CRM 2011,CRM 2011IFD,CRM 4.0,CRM 4.0IFD,CRM2013]\' /><input name=\'usev4service\'   desc=\'Set this attribute to use v4 service if crm version is CRM 2011.\' values=\'true, false\' /><input name=\'organizationname\'           desc=\'organizationname\' />";
      cgi = "<input name=\'devicename\'     desc=\'The user-defined Windows Live Services Device ID. This attribute only use in the Windows Live ID authentication in Dynamic CRM online.\'/><input name=\'devicepassword\' desc=\'The user-defined Windows Live Services Device Password. This attribute only use in the Windows Live ID authentication in Dynamic CRM online.\'/>";
      // r combines cgh, cgi, cgf and g with the token-service, user, password and authscheme
      // inputs into one descriptor string.
      r = (cgh + (cgi + (cgf + (g + "<input name=\'stsaddress\'     desc=\'Url to security token service end point. The Dynamics CRM Online with windows live id authentication is https://login.live.com/extSTS.srf, and the Dynamics CRM Online with office 365 authentication is https://login.microsoftonline.com/RST2.srf\'/><input name=\'user\'           desc=\'Username to log in with.\' source=\'mscrm2_user\' /><input name=\'password\'       desc=\'Password to log in with.\' source=\'mscrm2_password\' /><input name=\'authscheme\'     desc=\'authscheme\'/>"))));
      // f reuses cgh and adds the token, caller and credential inputs.
      f = (cgh + "<input name=\'securitydata\'               desc=\'securitydata\' /><input name=\'assertionid\'                desc=\'assertionid\' /><input name=\'crmticket\'                  desc=\'crmticket\' /><input name=\'callerid\'                   desc=\'Set this attribute to impersonate a User\'/><input name=\'user\'                       desc=\'Username to log in with.\' source=\'mscrm2_user\' /><input name=\'password\'                   desc=\'Password to log in with.\' source=\'mscrm2_password\' />");
      w = "<output name=entityset        desc=\'The entity set that contains the entity.\' /><output name=key              desc=\'The id field of the table.\' /><output name=logicalname#     desc=\'A list of logical name of properties for the entity.\' /><output name=schemaname#      desc=\'A list of schema name of properties for the entity.\' /><output name=type#            desc=\'The type of property. In the same order as name#\' /><output name=description#     desc=\'The description of property. In the same order as name#\' /><output name=readonly#        desc=\'Whether the property is readonly. In the same order as name#\' /><output name=precision#       desc=\'The precision of property if the property is the numeric type. In the same order as name#\' /><output name=scale#           desc=\'The scale of property if the property is the numeric type. In the same order as name#\' /><output name=size#            desc=\'The size of property. In the same order as name#\' /><output name=values#          desc=\'The name value mapping for the property. In the same order as name#\' />";
      b = "<output name=*                         desc=\'Organziation may be returned with many values.\' />";
      M = 50;
      L = 0;
      P = 38;
      cgj = 60;
      i = 120;
      s = 1;
      cgk = 20;
      cgl = 1;
    }

    protected internal void H(string errorCode) {
      // Throws only when Any.Rx(cgm) is false, which is the same state in which fV, A and h stop
      // overwriting cgm, so the first recorded parse error is raised.
      bool noError = Any.Rx(cgm);
      if (!noError) {
        throw AWp.a(errorCode, cgm);
      }
    }

    protected internal void F(Amj connection) {
      cgq = connection.NO();
      // cgq is filled from connection.Nu() before any attribute is set, so the authscheme and
      // other SetAttr calls below take precedence over what the copy put there.
      Any.Z(connection.Nu(), cgq, false);
      // Every accepted version branch below sets authscheme again, so this first choice only
      // survives when the version is rejected and the method throws.
      bool check = !Any.Rx(connection.Vf(AFi.f));
      if (!check) {
        cgq.SetAttr("authscheme", "basic");
      }
      else {
        cgq.SetAttr("authscheme", connection.Vf(AFi.f));
      }
      check = Any.Rx(connection.Vf(AFi.H));
      if (!check) {
        this.S = connection.Vf(AFi.H);
      }
      string crmVersion = connection.Vf(AFi.s);
      // Versions rU, rq and rY force basic auth and build p from the AFi.r property alone, passing
      // null as AWB.k's first argument.
      check = (!crmVersion.Equals(AFi.rU) && !crmVersion.Equals(AFi.rq) && !crmVersion.Equals(AFi.rY));
      if (!check) {
        cgq.SetAttr("authscheme", "basic");
        this.p = AWB.k(null, connection.Vf(AFi.r));
      }
      else {
        // Yz and rJ also use basic auth, but p is built from AWB.l over AFi.r and AFi.O as well as
        // AFi.r.
        check = (!crmVersion.Equals(AFi.Yz) && !crmVersion.Equals(AFi.rJ));
        if (!check) {
          cgq.SetAttr("authscheme", "basic");
          this.p = AWB.k(AWB.l(connection.Vf(AFi.r), connection.Vf(AFi.O)), connection.Vf(AFi.r));
        }
        else {
          // YK is the only version that keeps a caller-chosen authscheme from AFi.f, falling back
          // to basic when Any.Rx(AFi.f) holds.
          check = !crmVersion.Equals(AFi.YK);
          if (!check) {
            check = !Any.Rx(connection.Vf(AFi.f));
            if (!check) {
              cgq.SetAttr("authscheme", "basic");
            }
            else {
              cgq.SetAttr("authscheme", connection.Vf(AFi.f));
            }
            this.p = AWB.k(null, connection.Vf(AFi.r));
          }
          else {
            check = !crmVersion.Equals(AFi.YL);
            if (!check) {
              cgq.SetAttr("authscheme", "basic");
              this.p = AWB.k(null, connection.Vf(AFi.r));
            }
            else {
              // YH and rr are the only versions that set T, and they build p the same way as Yz
              // and rJ.
              check = !crmVersion.Equals(AFi.YH);
              if (!check) {
                cgq.SetAttr("authscheme", "basic");
                this.T = true;
                this.p = AWB.k(AWB.l(connection.Vf(AFi.r), connection.Vf(AFi.O)), connection.Vf(AFi.r));
              }
              else {
                check = !crmVersion.Equals(AFi.rr);
                if (!check) {
                  cgq.SetAttr("authscheme", "basic");
                  this.T = true;
                  this.p = AWB.k(AWB.l(connection.Vf(AFi.r), connection.Vf(AFi.O)), connection.Vf(AFi.r));
                }
                else {
                  // Any version outside the seven checked above fails here, before p or T is set.
                  throw AWp.a("CoreException", "Set the \'{0}\' connection string property to one of the following values: CRM 4.0, CRM 4.0 IFD, CRM 2011, CRM 2011IFD, CRM Online.", new object[] {AFi.s});
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Builds an ordering clause from the comma-separated AFi.qg setting, producing one
    /// string.Format(format, field, direction) chunk per pair, concatenated in setting order; with
    /// no setting it returns "".
    /// </summary>
    protected internal static string t(Amj connection, string format) {
      string orderBy = "";
      string orderSetting = connection.Vf(AFi.qg);
      bool check;
      if (!Any.Rx(orderSetting)) {
        string[] parts = Any.km(orderSetting, ",");
        int index = 0;
        while ((index < parts.Length)) {
          // Each comma piece must split on a space into exactly two tokens. For example, pieces
          // "name asc" and "createdon DESC" yield format(name, Ascending) then format(createdon,
          // Descending), because the direction is compared case-insensitively.
          string[] tokens = Any.km(parts[index], " ");
          check = (tokens.Length == 2);
          if (!check) {
            throw AWp.a("CoreException", "Invalid ordertype format.");
          }
          check = !tokens[1].ToLower().Equals("asc");
          if (!check) {
            orderBy = (orderBy + string.Format(format, tokens[0], "Ascending"));
          }
          else {
            check = !tokens[1].ToLower().Equals("desc");
            if (!check) {
              orderBy = (orderBy + string.Format(format, tokens[0], "Descending"));
            }
            else {
              throw AWp.a("CoreException", "The order by string is invalid.");
            }
          }
          index = (index + 1);
        }
      }
      string result = orderBy;
      return result;
    }

    protected internal static string[] j(Amj connection, string column, AhD names, AhD values, string dataType) {
      // j is y with the value source fixed to AFi.qx.
      string[] result = y(connection, column, names, values, dataType, AFi.qx);
      return result;
    }

    /// <summary>
    /// Resolves a compound column into a two-element array by looking up column plus a suffix in
    /// names and taking connection.Mr(source, values.c(index)) at the matching position. Entries
    /// stay null when their suffix is absent or when dataType is none of the handled kinds.
    /// </summary>
    protected internal static string[] y(Amj connection, string column, AhD names, AhD values, string dataType, string source) {
      string[] parts = new string[2];
      int index = 0;
      // owner, lookup and customer read the YO and Yi suffixes; a missing one throws for owner and
      // customer but is tolerated for lookup.
      bool check = (!dataType.Equals("owner") && (!dataType.Equals("lookup") && !dataType.Equals("customer")));
      if (!check) {
        index = names.IndexOf((column + AFi.YO));
        check = index == -1;
        if (!check) {
          parts[0] = connection.Mr(source, ((int)(values.c(index))));
          // Each matched position is passed to names.o with "", and this also happens for the YP
          // and YM suffixes, which contribute no value.
          names.o(index, "");
        }
        else {
          check = (!dataType.Equals("owner") && !dataType.Equals("customer"));
          if (!check) {
            throw AWp.a("CoreException", "The {0}_LogicalName and {0}_Id are both required to set {0}.", new object[] {column});
          }
        }
        index = names.IndexOf((column + AFi.Yi));
        check = index == -1;
        if (!check) {
          parts[1] = connection.Mr(source, ((int)(values.c(index))));
          names.o(index, "");
        }
        else {
          check = (!dataType.Equals("owner") && !dataType.Equals("customer"));
          if (!check) {
            throw AWp.a("CoreException", "The {0}_LogicalName and {0}_Id are both required to set {0}.", new object[] {column});
          }
        }
        index = names.IndexOf((column + AFi.YP));
        check = index == -1;
        if (!check) {
          names.o(index, "");
        }
      }
      else {
        // partylist and calendarrules read the Yb and YW suffixes and never throw when they are
        // missing.
        check = (!dataType.Equals("partylist") && !dataType.Equals("calendarrules"));
        if (!check) {
          index = names.IndexOf((column + AFi.Yb));
          check = index == -1;
          if (!check) {
            parts[0] = connection.Mr(source, ((int)(values.c(index))));
            names.o(index, "");
          }
          index = names.IndexOf((column + AFi.YW));
          check = index == -1;
          if (!check) {
            parts[1] = connection.Mr(source, ((int)(values.c(index))));
            names.o(index, "");
          }
          index = names.IndexOf((column + AFi.YM));
          check = index == -1;
          if (!check) {
            names.o(index, "");
          }
        }
      }
      string[] result = parts;
      return result;
    }

    /// <summary>
    /// Runs the XML through a freshly configured Vk that is handed this instance via E.k. E is
    /// disposed before returning, but the field still refers to it.
    /// </summary>
    protected internal void t(string xml) {
      E = new Vk();
      E.k(this);
      E.G(false);
      E.Q(false);
      E.kG("CacheContent=false");
      E.kG("CheckPendingException=false");
      E.kb(xml);
      E.Dispose();
    }

    protected internal string j(Ayy settings, AFp decoder, string memberName, string password) {
      string clientName;
      // A new random GUID names the client on every call.
      clientName = System.Guid.NewGuid().ToString();
      string request = ("<DeviceAddRequest>" 
                  + ("  <ClientInfo name=\"" 
                  + (clientName 
                  + ("\" version=\"1.0\"/>" 
                  + ("  <Authentication>" 
                  + ("   <Membername>11" 
                  + (memberName 
                  + ("</Membername>" 
                  + ("   <Password>" 
                  + (password 
                  + ("</Password>" 
                  + "  </Authentication>" 
                  + "</DeviceAddRequest>")))))))))));
      // The request is posted with k, so it goes out as application/soap+xml and follows h's
      // logging and error rules.
      string response = k(settings, decoder, "https://login.live.com/ppsecure/DeviceAddCredential.srf", request);
      return response;
    }

    /// <summary>
    /// With a handler, only value4 and value6 reach it via handler.G. Otherwise every string is
    /// written to connection and Nb is called once at the end.
    /// </summary>
    internal static void O(Ahn handler, Amj connection, string value1, string value2, string value3, string value4, string value5, string value6, string value7, string value8, int number1, int number2, int number3, string extra) {
      bool check = handler == null;
      if (!check) {
        handler.G(value4, value6);
      }
      else {
        connection.Mu(AFi.v, value1);
        connection.Mu(AFi.qr, value2);
        connection.Mu(AFi.W, value3);
        connection.Mu(AFi.z, value4);
        connection.Mu(AFi.qU, value5);
        connection.Mu(AFi.qY, value6);
        connection.Mu(AFi.qE, value7);
        connection.Mu(AFi.qJ, value8);
        // -1 marks a number as not supplied, so that property is left unwritten rather than set to
        // "-1".
        check = number1 == -1;
        if (!check) {
          connection.Mu(AFi.qf, (number1 + ""));
        }
        check = number2 == -1;
        if (!check) {
          connection.Mu(AFi.qc, (number2 + ""));
        }
        check = number3 == -1;
        if (!check) {
          connection.Mu(AFi.qN, (number3 + ""));
        }
        check = Any.Rx(extra);
        if (!check) {
          connection.Mu(AFi.qO, extra);
        }
        connection.Nb();
      }
    }

    /// <summary>
    /// Extracts the SOAP fault reason text as "Server reported error: ..."; a reply without that
    /// node is returned whole, and any parse exception yields "".
    /// </summary>
    protected internal static string o(string responseXml) {
      string message;
      try {
        Vk parser = new Vk();
        parser.kG("ResolveXPathOnSet=true");
        parser.kb(responseXml);
        bool hasFault = parser.kN("/Envelope/Body/Fault/Reason/Text");
        if (hasFault) {
          parser.kk("/Envelope/Body/Fault/Reason/Text");
          message = ("Server reported error: " + parser.n());
        }
        else {
          message = responseXml;
        }
      }
      catch (Exception ) {
        message = "";
      }
      return message;
    }

    protected internal static string k(Ayy settings, AFp decoder, string url, string body) {
      string response = h(settings, decoder, url, body, null);
      return response;
    }

    /// <summary>
    /// Posts body to url and returns the decoded reply, or throws AWp.a("CoreException", ...) with
    /// the server's fault text, the raw error body or the exception text. client.e() runs on every
    /// path before returning or throwing.
    /// </summary>
    protected internal static string h(Ayy settings, AFp decoder, string url, string body, string contentType) {
      string response = "";
      string logFile = settings.GetAttr(AFi.qH);
      int verbosity = Any.kw(settings.GetAttr(AFi.qz), 0);
      // The request is logged only when there is no decoder, AFi.qH passes the check and verbosity
      // is at least 3.
      bool check = (Any.Rx(logFile) || (null != decoder));
      if (!check) {
        check = verbosity < 3;
        if (!check) {
          string logFormat = "Post Envelope [Request]{0}";
          Ack logger = Ack.m(logFile);
          int level = 3;
          string format = logFormat;
          // Password element contents are masked before logging. For example, <wsse:Password
          // Type='x'>abc</wsse:Password> becomes <wsse:Password Type='x'>***</wsse:Password>,
          // because the regex keeps the opening tag in $1 and replaces the text that follows.
          string[] args = new string[] {body == null ? body : Regex.Replace(body, "(<(?:\\w+:)?Password[^>]*>)[^<]*", "$1***", RegexOptions.IgnoreCase)};
          logger.I(level, Any.ky(format, args));
        }
      }
      Axp client = new Axp(settings);
      try {
        // This reads the literal "verbosity" attribute, not AFi.qz. Below 4 it calls client.t(0).
        check = Any.kw(settings.GetAttr("verbosity"), 0) >= 4;
        if (!check) {
          client.t(0);
        }
        client.s(body);
        client.H("utf-8");
        // When contentType fails the Any.Rx check it is sent as given; otherwise the SOAP 1.2 type
        // application/soap+xml is used, which is what k relies on.
        check = !Any.Rx(contentType);
        if (!check) {
          client.k("application/soap+xml");
        }
        else {
          client.k(contentType);
        }
        response = client.a(url);
      }
      catch (Exception ex) {
        // On failure the error body from client.U() is preferred over the exception. It passes
        // through the decoder when one is given, and then through o to find a fault reason.
        response = client.U();
        check = Any.Rx(response);
        if (!check) {
          check = decoder == null;
          if (!check) {
            response = decoder.a(response);
          }
          string errorMessage = o(response);
          // When o's result passes the Any.Rx check, the whole error body becomes the message
          // instead.
          check = !Any.Rx(errorMessage);
          if (!check) {
            errorMessage = response;
          }
          // Unlike the request log, the error response is logged even when a decoder is present.
          check = Any.Rx(logFile);
          if (!check) {
            check = verbosity < 3;
            if (!check) {
              string errorFormat = "Post Envelope [Response Error]{0}";
              Ack errorLogger = Ack.m(logFile);
              int errorLevel = 3;
              string errorLogFormat = errorFormat;
              string[] args = new string[] {response};
              errorLogger.I(errorLevel, Any.ky(errorLogFormat, args));
            }
          }
          client.e();
          throw AWp.a("CoreException", errorMessage);
        }
        client.e();
        throw AWp.a("CoreException", Any.Qa(ex));
      }
      // The successful reply is decoded with the connection charset attribute AFi.H rather than
      // the fixed "utf-8" sent with the request.
      response = Any.ko(client.n(), settings.GetAttr(AFi.H));
      client.e();
      string result = response;
      return result;
    }

    protected internal static string[] U() {
      string[] range = new string[2];
      AnB now = AnB.U();
      // The L suffix keeps the addition in long arithmetic, since 3000000000 exceeds int.MaxValue.
      // Both ends are then formatted with X.
      AnB later = new AnB((now.s() + 3000000000L));
      range[0] = now.d(X);
      range[1] = later.d(X);
      string[] result = range;
      return result;
    }

    protected internal static string v(string entitySet) {
      bool check = !Any.Rx(entitySet);
      if (!check) {
        throw AWp.a("CoreException", "The EntitySet attribute is null or empty");
      }
      // ToLower uses the current culture, so the result can differ between machine locales.
      string result = entitySet.ToLower();
      return result;
    }

    /// <summary>
    /// When separator occurs, the result comes from AUB.k over text between 0 and the first match;
    /// otherwise text is returned unchanged.
    /// </summary>
    protected internal static string c(string text, string separator) {
      string result;
      bool found = text.IndexOf(separator) != -1;
      if (!found) {
        result = text;
      }
      else {
        result = AUB.k(text, 0, text.IndexOf(separator));
      }
      return result;
    }

    protected internal static bool Q(Amj connection) {
      // True exactly when connection.Vw(AFi.b) is positive; zero or negative counts give false.
      int count = connection.Vw(AFi.b);
      bool result;
      bool check = count > 0;
      if (!check) {
        result = false;
      }
      else {
        result = true;
      }
      return result;
    }

    public void fV(byte[] data) {
      try {
        // Bytes are decoded with S, so F must run first if the connection sets a different
        // charset.
        cgo.gE(Any.Rl(Any.ko(data, this.S)));
      }
      catch (Exception ex) {
        bool check = !Any.Rx(cgm);
        if (!check) {
          cgm = Any.ky("The XML could not be parsed: {0}", new string[] {Any.Qa(ex)});
        }
      }
    }

    public void fg(string value) {
    }

    /// <summary>
    /// Closes the current element: if cgn ends with "/" plus its prefix-free name, that suffix is
    /// cut off. For example, with cgn text /Envelope/Body, cgn.I() returning 14 and name s:Body,
    /// the tail from index 14 - 5 = 9 is /Body.
    /// </summary>
    public virtual void A(string uri, string qualifiedName, string localName, bool flag) {
      try {
        cgp = x(qualifiedName);
        // If cgn is shorter than the name, Substring gets a negative start and throws
        // ArgumentOutOfRangeException, which is caught and recorded in cgm.
        string tail = cgn.ToString().Substring((cgn.I() - (cgp.Length + 1)));
        bool check = !tail.Equals(("/" + cgp));
        if (!check) {
          cgn.G((cgn.I() - (cgp.Length + 1)));
        }
        else {
          check = !Any.Rx(cgm);
          if (!check) {
            cgm = "The XML could not be parsed: The xpath could not be processed.";
          }
        }
      }
      catch (Exception ex) {
        bool check = !Any.Rx(cgm);
        if (!check) {
          cgm = Any.ky("The XML could not be parsed: {0}", new string[] {Any.Qa(ex)});
        }
      }
      // cgo.G(0) runs after every call, including after a mismatch or exception.
      cgo.G(0);
    }

    /// <summary>
    /// Like fg above and the other empty methods below, this ignores its arguments, so only fV, h
    /// and A change the parse state.
    /// </summary>
    public void fD(string value) {
    }

    public void Xy(int number, string text) {
    }

    public void XL(string name, string[] values) {
    }

    public void fr(string value) {
    }

    public void fu(string value) {
    }

    public void fP(string value) {
    }

    public void XC(string name, string text) {
    }

    /// <summary>
    /// Opens an element by appending "/" plus its prefix-free name to cgn; A expects that exact
    /// suffix when the element ends.
    /// </summary>
    public virtual void h(string uri, string qualifiedName, string localName, bool flag) {
      try {
        cgp = x(qualifiedName);
        cgn.gE(("/" + cgp));
      }
      catch (Exception ex) {
        bool check = !Any.Rx(cgm);
        if (!check) {
          cgm = Any.ky("The XML could not be parsed: {0}", new string[] {Any.Qa(ex)});
        }
      }
    }

    /// <summary>
    /// Names without a colon are returned unchanged; otherwise the result comes from AUB.v starting
    /// just after the first colon.
    /// </summary>
    public string x(string name) {
      int colon = name.IndexOf(':');
      string result;
      bool check = colon > -1;
      if (!check) {
        result = name;
      }
      else {
        result = AUB.v(name, (colon + 1));
      }
      return result;
    }

    public void Xz(string name, string text) {
    }
  }
  }
