/*
 * Defines small value holders (GGF, GGS, GGG, GGB), two operations and an abstract HTTP request
 * base. GGW.uQ returns an rsb:info XML description of its inputs and outputs. GGW.oC reads those
 * inputs from an SaO, applies them one by one to a pN object, calls its parameterless y(), and
 * writes a messageid output. GGO passes a connectionid input to GGh.D. GGD copies request settings
 * from an SaO into protected fields in v, which the SaO constructor calls. Its verb helpers then
 * set the method name (and optionally the url), call the abstract np and return Xb's result.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

using evdefen.core;
using System.Security.Authentication;
using System.Net.Mail;
using System.Threading;

#pragma warning disable 219

namespace dlo150T {
  // COMMON VALUES FOR THE DRIVER
  sealed class GGF {
    /// <summary>
    /// Both strings default to empty, so an instance made with the parameterless constructor never
    /// holds null here.
    /// </summary>
    public string F = "";
    public string S = "";
    internal GGF() {}
    internal GGF(string parameterName, string parameterType) {
      F = parameterName;
      S = parameterType;
    }
  }

  // COMMON VALUES FOR THE DRIVER
  sealed class GGS {
    public string T = "";
    public string c = "";
    public string A = "";
    public string n = "";
    public string d = "";
    public long g = 0;
    public string r = "";
    /// <summary>
    /// The constructor takes a timeouts object that replaces this default, so it is never left
    /// unset after the long constructor runs.
    /// </summary>
    public SJx cvm = new SJx();
    /// <summary>
    /// The constructor does not set this value; it keeps this empty GGB until f replaces it.
    /// </summary>
    public GGB cvn = new GGB("", "");
    public string cvo = "";
    public string L = "";
    public string o = "";
    public string F = "";
    public string s = "";
    public string k = "";
    public string m = "";
    public string U = "";
    public string P = "";
    public string W = "";
    internal GGS() {}
    /// <summary>
    /// Each argument is copied into one field in parameter order, and every field except cvn is
    /// covered. The names of the fields do not match the parameter names, so the body is the only
    /// guide to which field holds which setting.
    /// </summary>
    internal GGS(string server, string port, string user, string password, string database, long pagesize, string integratedSecurity, SJx timeouts, string authscheme, string domain, string providername, string locale, string cacheconnection, string cacheprovider, string cachetolerance, string cachelocation, string cachestorage, string cachemetadata) {
      T = server;
      c = port;
      A = user;
      n = password;
      d = database;
      g = pagesize;
      r = integratedSecurity;
      cvm = timeouts;
      cvo = authscheme;
      L = domain;
      o = providername;
      F = locale;
      s = cacheconnection;
      k = cacheprovider;
      m = cachetolerance;
      U = cachelocation;
      P = cachestorage;
      W = cachemetadata;
    }
    /// <summary>
    /// This is the only member that sets cvn after construction.
    /// </summary>
    public void f(GGB value) {
      cvn = value;
    }
  }

  /// <summary>
  /// N is not a constructor argument and stays null until m is called.
  /// </summary>
  sealed class GGG {
    public string A;
    public long a;
    public string w;
    public string R;
    public string N;
    public GGG() {}
    internal GGG(string name, long size, string type, string remarks) {
      A = name;
      this.a = size;
      w = type;
      R = remarks;
    }
    /// <summary>
    /// m is the only member that sets N.
    /// </summary>
    internal void m(string value) {
      N = value;
    }
  }
    
  sealed class GGB {
    public string Y;
    public string t;
    public GGB() {}
    public GGB(string name, string value) {
      Y = name;
      t = value;
    }
  }

  class GGR : SLy {
    public GGR() {}
  }

  class GGW : GGR,yU,pL {
    /// <summary>
    /// The description is built by appending fragments to an SID and ending with the closing
    /// rsb:info tag. Shared inputs come from SML.y("smtp"), followed by the connection, message and
    /// output entries. The text only describes inputs; oC reads each value itself and does not use
    /// this string.
    /// </summary>
    public string uQ() {
      SID vmldoc = new SID();
      vmldoc.Xp("<rsb:info desc='Sends an email message.'>");
      // Inserts a block of shared input descriptions obtained for the "smtp" key between the info
      // header and the local entries.
      vmldoc.Xp(SML.y("smtp"));
      vmldoc.Xp("<input name=keepalive desc='Indicates whether the underlying IMAP connection should be reused.' values='FALSE,TRUE' def='FALSE'/>" +
      "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +
      "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
      "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
      "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +
      "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +
      "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" +
      "<input name=sslmode              desc='The SSL mode to use while connecting to your server.' default='NONE' values='NONE,IMPLICIT,EXPLICIT,AUTO' />" +
      "<input name=showlog             desc='Whether to return the list of log messages generated during the operation.' value='FALSE,TRUE' default='FALSE'/>" +
      "<output name=log#                desc='The log for all the communication between the client and the server. Only returned if &apos;showlog&apos; is TRUE.'/>" +
      "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
      "<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" +
      "<output name=ssl:issuer          desc='The issuer of the SSL certificate.' />" +
      "<output name=ssl:subject         desc='The subject of the SSL certificate.' />" +
      "<output name=ssl:effectivedate    desc='A date before which the certificate is not valid.'/>" +
      "<output name=ssl:expirationdate   desc='A date after which the certificate is not valid.'/>" +
      "<output name=ssl:issuer           desc='The issuer of the SSL certificate.' />" +
      "<output name=ssl:publickey        desc='The public key of the certificate.'/>" +
      "<output name=ssl:serialnum        desc='The serial number of the certificate encoded as a String.'/>" +
      "<output name=ssl:status#          desc='Shows the progress of the secure connection. Only returned if &apos;showsslstatus&apos; is TRUE.'/>" +
      "<output name=ssl:subject          desc='The subject of the SSL certificate.' />");

      // General Pop Settings.
      vmldoc.Xp("<input name=smtpserver source=pop_server desc='Host name or IP address of the POP server.' required=true/>");
      vmldoc.Xp("<input name=smtpport   source=pop_port desc='The port number that the server is listening on.' default='110'/>");
      vmldoc.Xp("<input name=user       source=pop_user desc='The username to present during authentication.' required=true/>");
      vmldoc.Xp("<input name=password   source=pop_password desc='The password to present during authentication.' required=true/>");

      vmldoc.Xp("<input name=uidmode         desc='If true, will return the unique server ID for the email message.  If false, returns the id of the message over the lifetime of the connection.' default='FALSE' />");

      // params for sendmessage
      vmldoc.Xp("<input name=from            desc='The email address of the sender.' />");
      vmldoc.Xp("<input name=to              desc='A comma separated list of addresses for destinations.' required=true/>");
      vmldoc.Xp("<input name=subject         desc='The subject of the mail message.' required=true/>");
      vmldoc.Xp("<input name=text            desc='The text body of the message to be sent (automatically set if html input is specified).' default=''/>");
      vmldoc.Xp("<input name=html            desc='The HTML body of the message to be sent.' default=''/>");
      vmldoc.Xp("<input name=attachment#     desc='File(s) to attach to the message.' default=''/>");
      vmldoc.Xp("<input name=attachmentData# desc='Base64 encoded file data to attach to the message. (Must specify filename in attachment.)' default=''/>");
	    vmldoc.Xp("<input name=cc              desc='A comma separated list of addresses for the cc field.' />");
      vmldoc.Xp("<input name=bcc             desc='A comma separated list of addresses for the bcc field.' />");
      vmldoc.Xp("<input name=importance      desc='Importance of the mail message.' values='UNSPECIFIED,LOW,NORMAL,HIGH' default='UNSPECIFIED' />");
      vmldoc.Xp("<input name=priority        desc='Priority of the mail message.' values='UNSPECIFIED,NONURGENT,NORMAL,URGENT' default='UNSPECIFIED' />");
      vmldoc.Xp("<input name=sensitivity     desc='Sensitivity of the mail message.' values='UNSPECIFIED,PERSONAL,PRIVATE,COMPANYCONFIDENTIAL' default='UNSPECIFIED' />");
      vmldoc.Xp("<input name=deliverynotification    desc='Email address to send a delivery notification to.' />");
      vmldoc.Xp("<input name=readreceipt             desc='Email address to send a read receipt to.' />");
      vmldoc.Xp("<input name=localhost       desc='The name of the local host or user-assigned IP interface through which connections are initiated or accepted. Potentially useful on servers with multiple network interfaces.' />");
      vmldoc.Xp("<input name=useipv6         desc='Whether or not to use IPv6.' values='FALSE,TRUE' default='FALSE' />");
      vmldoc.Xp("<input name=charset         desc='The charset of this message to send.' default='UTF-8' />");

      // params for message ref
      vmldoc.Xp("<output name=messageid      desc='The ID for the message as returned from the server.' />");

      // wrap up the text
      vmldoc.Xp("</rsb:info>");
      string xml = vmldoc.ToString();
      return xml;
    }

    // PUBLIC METHODS
    public void oC(SaO xlat) {
      // This is stored before U() runs because U reads sslmode through C rather than through the
      // xlat parameter.
      C = xlat;
      pN iconn = null;
      try {
        iconn = new pN((pL) this);
        // U() picks the numeric mode from the sslmode input and the port value it checks; see U
        // for the mapping.
        iconn.uZ(U());
        iconn.ut(C.ph(""));
        iconn.ug((int) GBa.B(xlat.ph("")));
		
        string localhost = xlat.ph("localhost");
        if (!SKh.KO(localhost)) {
          iconn.ui(localhost);
        }
        string connectTimeout = xlat.ph("timeout");
        if (!SKh.KO(connectTimeout)) {
          // int.Parse throws on non-numeric text, so a value such as "60s" aborts the operation
          // before anything is sent.
          iconn.Au(int.Parse(connectTimeout));
        }

        // This is always applied; recordtofile adds a second setting only when it is non-empty,
        // and the path is wrapped in double quotes.
        iconn.Ab("UseTempFile=false");
        string toFile = xlat.ph("recordtofile");
        if (!SKh.KO(toFile)) {
          iconn.Ab("RecordToFile=\"" + toFile + "\"");
        }

        // more firewall stuff
        if (!SKh.KO(xlat.ph("firewall_server"))) {
          iconn.q();
          iconn.D(xlat.ph("firewall_server"));
          string firewall_port = xlat.ph("firewall_port");
          if (!SKh.KO(firewall_port)) {
            iconn.l(int.Parse(firewall_port));
          }
          if (!SKh.KO(xlat.ph("firewall_user"))) {
            iconn.m(xlat.ph("firewall_user"));
            string firewall_password = xlat.ph("firewall_password");
            if (!SKh.KO(firewall_password)) {
              iconn.H(firewall_password);
            }
          }
          // The match ignores case. Only none, tunnel, socks4 and socks5 map to 0 through 3, and
          // any other text leaves w uncalled.
          string firewall_type = xlat.ph("firewall_type").ToLower();
          if (firewall_type.Equals("none")) {
            iconn.w(0);
          } else if (firewall_type.Equals("tunnel")) {
            iconn.w(1);
          } else if (firewall_type.Equals("socks4")) {
            iconn.w(2);
          } else if (firewall_type.Equals("socks5")) {
            iconn.w(3);
          }
        }
		
		// This is applied on every call, whether or not useipv6 was given. The text is converted
		// by GBa.U before being appended.
		iconn.Ab("UseIPv6=" + GBa.U(xlat.ph("useipv6")));
        //Set up processing flags
        if (xlat.ph("importance").ToLower().Equals("unspecified")) {
          iconn.Z(0);
        } else if (xlat.ph("importance").ToLower().Equals("high")) {
          iconn.Z(1);
        } else if (xlat.ph("importance").ToLower().Equals("normal")) {
          iconn.Z(2);
        } else if (xlat.ph("importance").ToLower().Equals("low")) {
          iconn.Z(3);
		}

        // The codes follow unspecified=0, normal=1, urgent=2, nonurgent=3, which again differs
        // from the documented order. Any other text leaves uH uncalled.
        if (xlat.ph("priority").ToLower().Equals("unspecified")) {
          iconn.uH(0);
        } else if (xlat.ph("priority").ToLower().Equals("normal")) {
          iconn.uH(1);
        } else if (xlat.ph("priority").ToLower().Equals("urgent")) {
          iconn.uH(2);
        } else if (xlat.ph("priority").ToLower().Equals("nonurgent")) {
          iconn.uH(3);
		}

        // Sensitivity maps in the documented order, from unspecified=0 to companyconfidential=3.
        // Unrecognised text sets nothing.
        if (xlat.ph("sensitivity").ToLower().Equals("unspecified")) {
          iconn.uy(0);
        } else if (xlat.ph("sensitivity").ToLower().Equals("personal")) {
          iconn.uy(1);
        } else if (xlat.ph("sensitivity").ToLower().Equals("private")) {
          iconn.uy(2);
        } else if (xlat.ph("sensitivity").ToLower().Equals("companyconfidential")) {
          iconn.uy(3);
        }
		
        string dptr = xlat.ph("deliverynotification");
        if (!SKh.KO(dptr)) {
          iconn.c(dptr);
        }

        // Unlike deliverynotification, readreceipt is passed on even when empty, with no check.
        iconn.ul(xlat.ph("readreceipt"));
 
 		// get the username and password
        if (!SKh.KO(xlat.ph("user"))) {
          iconn.AA(xlat.ph("user"));
          string password = xlat.ph("password");
          if (!SKh.KO(password)) {
            iconn.uD(password);
          }
        }
		
		string cc = xlat.ph("cc");
		if (!SKh.KO(cc)) {
		  iconn.t(cc);
		}
		
		string bcc = xlat.ph("bcc");
		if (!SKh.KO(bcc)) {
		  iconn.g(bcc);
		}

        // get the from field
        if (SKh.KO(xlat.ph("from"))) {
          iconn.y(xlat.ph("user"));
        } else {
          iconn.y(xlat.ph("from"));
        }
		
		string to = xlat.ph("to");
		if (!SKh.KO(to)) {
		  iconn.um(to);
		}
        
		string subject = xlat.ph("subject");
		if (!SKh.KO(subject)) {
          iconn.Ap(subject);
        }

        string charset = xlat.ph("charset");
        if (!SKh.KO(charset)) {
          iconn.Ab("Charset=" + charset);
        }

        // get body text.
        string body = xlat.ph("text");

        // get html body
        string htmlBody = xlat.ph("html");
        // An HTML body takes precedence, and the text body is used only when html is empty. If
        // both are empty, SKO is thrown before any attachment is read or anything is sent.
        if (!SKh.KO(htmlBody)) {
          iconn.uc(htmlBody);
        } else if (!SKh.KO(body)) {
          iconn.uw(body);
        } else {
          throw new SKO("either html or text must be specified.");
        }

        // add attachments to the list
        // loop over the fields, attaching each one.
        for (int x = 0; x < xlat.pW("attachment"); ++x) {
          Stream stream = null;
          bool isfile = true;
          string data = "";
          string filename = xlat.EI("attachment", x);
          if (!SKh.KO(xlat.EI("attachmentdata", x))) {
              data = xlat.EI("attachmentdata", x);
              isfile = false;
          }
          try {
            if (isfile) {
              // A file attachment path is first resolved through xlat.pJ before being handed to
              // iconn.i.
              iconn.i(xlat.pJ(filename));
            } else {
              // The attachment data is decoded by SKh.xC and wrapped in an SIh stream. The input
              // description says this data is Base64.
              stream = new SIh(SKh.xC(data));
              iconn.a(filename, stream);
            }
          } catch (System.Exception ex) {
            // Any failure while loading one attachment aborts the whole operation. The failure is
            // rethrown as Sah carrying the full text of the original exception.
            throw new Sah("Error loading attachment", ex.ToString());
          }
        }
		
		
        iconn.y();
        // The ?? operator makes the messageid output an empty string rather than null when P()
        // returns null.
        xlat.EA("messageid", iconn.P() ?? "");
        // The success message is logged only after y() returns without throwing.
        this.O("Email to " + xlat.ph("to") + " with subject '" + xlat.ph("subject") + "' sent successfully.", null);
        return;
      } finally {
        // B() runs only when the pN object was created and l() reports true. If the constructor
        // itself throws, iconn stays null and nothing is cleaned up.
        if (iconn != null && iconn.l()) {
          iconn.B();
        }
      }
    }

    /// <summary>
    /// A portToCheck value of 465 or 587 returns 2 regardless of sslmode. Otherwise sslmode
    /// decides, ignoring case: explicit=2, implicit=1, none=3, and any other non-null text=0. A
    /// null sslmode gives 3. For example, sslmode=IMPLICIT with portToCheck 25 gives 1, while
    /// sslmode=NONE with portToCheck 587 still gives 2.
    /// </summary>
    private int U() {
      string sslMode = C.ph("sslmode");
      string portToCheck = C.ph("");
      if (portToCheck != null && !portToCheck.Equals("") && (portToCheck.Equals("465") || portToCheck.Equals("587"))) {
        return 2;
      } else if (sslMode != null) {
        if (sslMode.ToLower().Equals("explicit")) {
          return 2;
        } else if (sslMode.ToLower().Equals("implicit")) {
          return 1;
        } else if (sslMode.ToLower().Equals("none")) {
          return 3;
        } else {
          return 0;
        }
      } else {
        return 3;
      }
    }
  }
  
  class GGO : yU {
    /// <summary>
    /// The description lists a single required connectionid input and no outputs.
    /// </summary>
    public string uQ() {
      string vmldoc = "<rsb:info desc='Close the alive http connections.'>" +
        "<input name='connectionid' desc='The connection id.' required='true' /></rsb:info>";
      return vmldoc;
    }

    public void oC(SaO xlat) {
      // The value is passed through unchecked, so an empty connectionid reaches GGH.D as it is.
      GGh.D(xlat.ph("connectionid"));
    }
  }

  /// <summary>
  /// Subclasses supply np, which performs the request using the fields below, and the abstract
  /// accessors such as Xb, which returns the result text. Fields hold both the settings copied in v
  /// and the results exposed by getters such as XE, Xu, Xo and Xd.
  /// </summary>
  abstract class GGD : GGa {
    protected internal SaO a;
    protected internal string C = null;
    protected internal SJC P = new SJC();
    protected internal string[] e = null;
    protected internal string[] c = null;
    protected internal string[] O = null;
    protected internal string M = null;
    protected internal string w = null;
    protected internal string t = "";
    protected internal string y = "";
    protected internal string cvp = "";
    protected internal string I = "";
    protected internal string k = null;
    protected internal string u = "false";
    /// <summary>
    /// -1 means no proxy port has been read. v assigns it only when a proxy server is set and
    /// proxy_auto is not "true".
    /// </summary>
    protected internal int q = -1;
    protected internal string x = null;
    protected internal string S = null;
    protected internal string h = null;
    protected internal string l = null;
    /// <summary>
    /// This stays "auto" unless proxy_ssltype is non-null in the same proxy branch of v.
    /// </summary>
    protected internal string f = "auto";
    protected internal string J = null;
    /// <summary>
    /// -1 is kept unless firewall_server is non-empty when v runs.
    /// </summary>
    protected internal int Y = -1;
    protected internal string cvq = null;
    protected internal string B = null;
    protected internal string G = null;
    protected internal SJC o = new SJC();
    /// <summary>
    /// This is the timeout used when the timeout input is empty. v replaces it only when a value is
    /// given.
    /// </summary>
    protected internal int n = 60;
    protected internal string d = null;
    protected internal string Q = null;
    protected internal string cvr = null;
    protected internal string N = null;
    protected internal string cvs = null;
    protected internal byte[] cvt = null;
    /// <summary>
    /// When true, redirects are followed; v keeps this default when followredirects is blank.
    /// </summary>
    protected internal bool cvu = true;
    protected internal SJC cvv = new SJC();
    protected internal SJC m = new SJC();
    protected internal byte[] V = new byte[0];
    protected internal byte[] b = new byte[0];
    protected internal SJC cvw = new SJC();
    protected internal string A = null;
    protected internal byte[] cvx = null;
    /// <summary>
    /// Xz accepts only 1.0 or 1.1 for this field.
    /// </summary>
    protected internal string cvy = "1.1";
    /// <summary>
    /// v restores this default whenever the enctype input is empty.
    /// </summary>
    protected internal string Z = "URL";
    protected internal string MC = null;
    protected internal bool cvz = true;
    protected internal string MM = "utf-8";
    protected internal string Mw = null;
    protected internal string Mt = "";
    protected internal string My = "";
    protected internal string MP = null;
    protected internal pZ T = null;
    protected internal string MI = null;
    /// <summary>
    /// This verbosity level applies when verbosity is given but SKh.N cannot produce another value.
    /// </summary>
    protected internal int cwa = 1;
    protected internal string Mk = null;
    protected internal string Mu = null;
    protected internal bool cwb = false;

    protected internal abstract void np();
    public abstract void uQ(string name, string value);
    public abstract string pk();
    public abstract string pM();
    public abstract int pL();
    public abstract string pz();
    public abstract string Xb();
    public abstract byte[] XG();
    public abstract Stream Xr();
    public GGD() { }
    /// <summary>
    /// This runs v immediately, so a url that fails the scheme check makes construction throw.
    /// </summary>
    public GGD(SaO xlat) {
      a = xlat;
      v(xlat);
    }
    /// <summary>
    /// Builds name=value pairs joined by "&amp;", with each value passed through SKh.Kg and each
    /// name added as it is. For example, {a:"1", b:"2"} gives "a=1&amp;b=2", in the order the SJE
    /// enumerator yields names. An empty collection gives an empty string.
    /// </summary>
    protected internal string R(SJC parameters) {
      SID sid = new SID();
      SJE ojce = parameters.D();
      while (ojce.ph()) {
        string name = (string)ojce.pW();
        // A separator is written only once the builder already has content, so no leading "&"
        // appears.
        if (sid.a() > 0) {
          sid.Xp("&");
        }
        sid.Xp(name);
        sid.Xp("=");
        sid.Xp(SKh.Kg((string)parameters.i(name)));
      }
      string toReturn = sid.ToString();
      return toReturn;
    }
    /// <summary>
    /// Copies request settings from xlat into the fields. Some later steps can throw: a bad url
    /// scheme, mismatched header counts, or an unknown protocol version. When that happens, the
    /// fields read before the failure keep their new values.
    /// </summary>
    protected internal void v(SaO xlat) {
      this.a = xlat;
      C = xlat.ph("url");
      if (!(C == null || C.ToLower().StartsWith("http://") || C.ToLower().StartsWith("https://")))
        throw GGJ.K("HttpException", "The url must begin with http:// or https://", new object[] {});
      M = xlat.ph("user");
      w = xlat.ph("password");
      this.t = xlat.ph("");
      y = xlat.ph("kerberosspn");
      cvp = xlat.ph("kerberosrealm");
      I = xlat.ph("kerberoskdc");
      string[] cookieAttrs = this.a.dL().ListAttrs("cookie:*");
      if (cookieAttrs != null) {
        for (int index = 0; index < cookieAttrs.Length; index++) {
          string cookieName = cookieAttrs[index];
          // 7 is the length of the "cookie:" prefix. An attribute named cookie:sid is therefore
          // stored in o under the remainder of its name.
          o.e(SIR.t(cookieName, 7), this.a.ph(cookieName));
        }
      }
      if (xlat.pW("internalconfig") > 0) {
        int hdrcount = xlat.dL().GetAttrCount("internalconfig");
        O = new string[hdrcount];
        for (int i = 0; i < hdrcount; i++) {
          O[i] = xlat.EI("internalconfig", i);
        }
      }

      MC = xlat.ph("recordtofile");

      // set up headers if there are any
      if (xlat.pW("header:name") > 0) {
        int count = xlat.dL().GetAttrCount("header:name");
        int count2 = xlat.pW("header:value");
        if (count != count2) {
          throw new SKO("Mismatch between header:name and header:value parameters");
        }
        e = new string[count];
        c = new string[count2];
        for (int i = 0; i < count; i++) {
          string name = xlat.EI("header:name", i);
          string value = xlat.EI("header:value", i);
          e[i] = name;
          c[i] = value;
          P.e(name, value);
        }
      }
      string to = xlat.ph("timeout");
      if (!SKh.KO(to)) {
        n = SKh.m(xlat, "timeout", "http");
      }

      // get proxy stuff
      k = xlat.ph("proxy_server");
      u = xlat.ph("proxy_auto");
      // The value is normalised to lower case with "false" as the default, so the later
      // Equals("true") test ignores case.
      if (SKh.KO(u)) {
        u = "false";
      } else {
        u = u.ToLower();
      }
      // the settings are only used if the server is set and it is not set to auto
      if (!SKh.KO(k) && !u.Equals("true")) {
        q = SKh.m(xlat, "proxy_port", "http");
        x = xlat.ph("proxy_user");
        S = xlat.ph("proxy_password");
        l = xlat.ph("proxy_authtoken");
        this.h = xlat.ph("");
        string ssltype = xlat.ph("proxy_ssltype");
        if (ssltype != null) {
          f = ssltype;
        }
      }


      // get firewall stuff
      J = xlat.ph("firewall_server");
      // J is stored even when empty. The firewall port, user, password and type are read only when
      // it is non-empty.
      nh(J);
      if (!SKh.KO(J)) {
        nT(SKh.m(xlat, "firewall_port", "http"));
        nJ(xlat.ph("firewall_user"));
        nF(xlat.ph("firewall_password"));
        nS(xlat.ph("firewall_type"));
      }

      N = xlat.ph("method");
      string follow = xlat.ph("followredirects");
      if (SKh.KO(follow)) {
        cvu = true;
      } else {
        cvu = GBa.U(xlat.ph("followredirects"));
      }
      cvr = xlat.ph("ifmodifiedsince");

      d = xlat.ph("contenttype");
      // nC leaves Q unchanged when data is empty, so an earlier value survives.
      nC(xlat.ph("data"));

      Xz(xlat.ph(""));
      Z = xlat.ph("enctype");
      if (SKh.KO(Z)) {
        Z = "URL";
      }
      string _referer = xlat.ph("referer");
      if (!SKh.KO(_referer)) {
        Mw = _referer;
      }

      string _charset = xlat.ph("charset");
      if (!SKh.KO(_charset)) {
        MM = _charset;
      }

      // The logfile, verbosity level and connectionid inputs are read only when verbosity is
      // given. Without it, MI and Mk stay null and cwa stays 1.
      if (!SKh.KO(xlat.ph("verbosity"))) {
        MI = xlat.ph("logfile");
        cwa = SKh.N(xlat.ph("verbosity"), 1);
        Mk = xlat.ph("connectionid");
      }
      // UseManagedSecurityAPI is read as a boolean, and false is the default when it is missing.
      cwb = SKh.P(xlat.ph("UseManagedSecurityAPI"), false);
    }

    /// <summary>
    /// Pairs added here are used by nE only when Q is empty.
    /// </summary>
    public void uC(string name, string value) {
      cvw.e(name, value);
    }
    public void XI(pZ handler) {
      T = handler;
    }
    /// <summary>
    /// This adds to P only, so the e and c arrays filled by v do not include headers added here.
    /// </summary>
    public void uk(string name, string value) {
      P.e(name, value);
    }
    /// <summary>
    /// Every verb helper follows the same sequence: set N to the lowercase method name, optionally
    /// replace C, call np, then return Xb. The method name must be set before np, because np runs
    /// the request from the current fields.
    /// </summary>
    public string pS() {
      N = "get";
      np();
      string toReturn = Xb();
      return toReturn;
    }
    public string XA(string url) {
      C = url;
      N = "get";
      np();
      string toReturn = Xb();
      return toReturn;
    }
    public string pV() {
      N = "post";
      np();
      string toReturn = Xb();
      return toReturn;
    }
    public string XC(string url) {
      C = url;
      N = "post";
      np();
      string toReturn = Xb();
      return toReturn;
    }
    public string pI() {
      N = "put";
      np();
      string toReturn = Xb();
      return toReturn;
    }
    public string XQ(string url) {
      C = url;
      N = "put";
      np();
      string toReturn = Xb();
      return toReturn;
    }
    public string pA() {
      N = "delete";
      np();
      string toReturn = Xb();
      return toReturn;
    }
    public string Xk(string url) {
      C = url;
      N = "delete";
      np();
      string toReturn = Xb();
      return toReturn;
    }
    public string pC() {
      N = "head";
      np();
      string toReturn = Xb();
      return toReturn;
    }
    public string XL(string url) {
      C = url;
      N = "head";
      np();
      string toReturn = Xb();
      return toReturn;
    }
    /// <summary>
    /// Unlike the other verbs, upload has only a form that takes a url.
    /// </summary>
    public string XM(string url) {
      C = url;
      N = "upload";
      np();
      string toReturn = Xb();
      return toReturn;
    }
    /// <summary>
    /// Clears the headers, cookies, data and form pairs between requests. The url, credentials,
    /// proxy, firewall and timeout settings are kept.
    /// </summary>
    public void pQ() {
      P = new SJC();
      e = null;
      c = null;
      o = new SJC();
      Q = null;
      cvw = new SJC();
    }
    public SJC XE() {
      SJC toReturn = cvv;
      return toReturn;
    }
    public SJC Xu() {
      SJC toReturn = m;
      return toReturn;
    }
    public string Xo() {
      string toReturn = Mt;
      return toReturn;
    }
    public string Xd() {
      string toReturn = My;
      return toReturn;
    }
    public string Xp() {
      string toReturn = cvy;
      return toReturn;
    }
    /// <summary>
    /// A null version gives 1.1, "1.0" or "1" gives 1.0, and "1.1" gives 1.1. Anything else, such
    /// as "2", throws SKO and leaves cvy unchanged.
    /// </summary>
    public void Xz(string version) {
      if (version == null) {
        cvy = "1.1";
        return;
      }
      if (version.Equals("1.0") || version.Equals("1")) {
        cvy = "1.0";
        return;
      }
      if (version.Equals("1.1")) {
        cvy = "1.1";
        return;
      }
      throw new SKO("Unknown HTTP Protocol version: " + version);
    }
    public string XX() {
      string toReturn = C;
      return toReturn;
    }
    public void nb(string value) {
      C = value;
    }
    public void nG(SJC value) {
      P = value;
    }
    public SJC Xn() {
      SJC toReturn = P;
      return toReturn;
    }
    public string XY() {
      string toReturn = M;
      return toReturn;
    }
    public void nr(string value) {
      M = value;
    }
    public string XW() {
      string toReturn = w;
      return toReturn;
    }
    public void nE(string value) {
      w = value;
    }
    public string Xh() {
      string toReturn = t;
      return toReturn;
    }
    public void nu(string value) {
      t = value;
    }
    public string XT() {
      string toReturn = k;
      return toReturn;
    }
    public void no(string value) {
      k = value;
    }
    public void nd(int value) {
      q = value;
    }
    public int XJ() {
      int toReturn = q;
      return toReturn;
    }
    public void np(string value) {
      x = value;
    }
    public string XF() {
      string toReturn = x;
      return toReturn;
    }
    public void nX(string value) {
      S = value;
    }
    public string XS() {
      string toReturn = S;
      return toReturn;
    }
    public void nn(string value) {
      h = value;
    }
    public string XV() {
      string toReturn = h;
      return toReturn;
    }
    public void nY(string value) {
      l = value;
    }
    public string XI() {
      string toReturn = l;
      return toReturn;
    }
    public void nW(string value) {
      f = value;
    }
    public string XA() {
      string toReturn = f;
      return toReturn;
    }
    public void nh(string value) {
      J = value;
    }
    public string XC() {
      string toReturn = J;
      return toReturn;
    }
    public void nT(int value) {
      Y = value;
    }
    public int XQ() {
      int toReturn = Y;
      return toReturn;
    }
    public void nJ(string value) {
      cvq = value;
    }
    public string Xk() {
      string toReturn = cvq;
      return toReturn;
    }
    public void nF(string value) {
      B = value;
    }
    public string XL() {
      string toReturn = B;
      return toReturn;
    }
    public string XM() {
      string toReturn = G;
      return toReturn;
    }
    public void nS(string value) {
      G = value;
    }
    public SJC Xz() {
      SJC toReturn = o;
      return toReturn;
    }
    public void nV(SJC value) {
      o = value;
    }
    public void uL(string name, string value) {
      o.e(name, value);
    }
    public int nb() {
      int toReturn = n;
      return toReturn;
    }
    public void nI(int value) {
      n = value;
    }
    public string nG() {
      string toReturn = d;
      return toReturn;
    }
    public string nr() {
      string toReturn = Q;
      return toReturn;
    }
    public void nA(string value) {
      nC(value);
    }
    /// <summary>
    /// Q is returned when it is non-empty or when no form pairs exist; otherwise the cvw pairs are
    /// encoded through R. For example, with Q null and cvw holding q=1, the result is "q=1". With Q
    /// null and cvw empty, the result is null.
    /// </summary>
    public string nE() {
      string toReturn;
      if (Q != null && !Q.Equals("") || !(cvw.y() > 0)) {
        toReturn = Q;
        return toReturn;
      }
      toReturn = R(cvw);
      return toReturn;
    }
    public void nC(string value) {
      if (!SKh.KO(value)) {
        if (value.StartsWith("file://")) {
          Q = SKh.g(SIR.t(value, "file://".Length));
        } else {
          Q = value;
        }
      }
    }
    public void nQ(string value) {
      cvr = value;
    }
    public string nu() {
      string toReturn = cvr;
      return toReturn;
    }
    public bool no() {
      bool toReturn = cvu;
      return toReturn;
    }
    public void nk(bool value) {
      cvu = value;
    }
    public string nd() {
      string toReturn = Mw;
      return toReturn;
    }
    public void nL(string value) {
      Mw = value;
    }

  }
}
