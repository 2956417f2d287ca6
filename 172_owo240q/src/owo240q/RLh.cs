/*
 * Posts JSON requests over HTTP and collects the replies, and also builds JSON text and column
 * descriptions. w must run first, since it stores the host, properties, connection, logger and
 * verbosity that q reads. Y and D fill defaults and call q, which sends the body, registers this
 * object as the response handler, and returns the text that W gathered in r.
 */
using System;
using EvdeFen.Core;
using EvdeFen.Core.Data;
using EvdeFen.Core.Data.Design;
using EvdeFen.Core.Drawing;
using EvdeFen.Core.Drawing.Design;
using EvdeFen.Core.Drawing.Drawing2D;
using EvdeFen.Core.Drawing.Text;
using EvdeFen.Core.IO;
using EvdeFen.Core.ServiceProcess;
using EvdeFen.Core.Net;
using EvdeFen.Core.Security;
using EvdeFen.Core.Security.Cryptography;
using EvdeFen.Core.Text;
using EvdeFen.Core.Text.RegularExpressions;
using EvdeFen.Core.Threading;
using EvdeFen.Core.Transactions;
using EvdeFen.Core.Web;
using EvdeFen.Core.Web.Security;
using EvdeFen.Core.Web.UI;
using EvdeFen.Core.Windows.Forms;
using EvdeFen.Core.Windows.Forms.Layout;
using EvdeFen.Core.Xml;
using EvdeFen.Core.Xml.XPath;
using EvdeFen.Core.Xml.Serialization;

namespace owo240q {
  internal class RLh : Rv, Na {
    /// <summary>
    /// When either builder is set, W sends incoming bytes to secureInputStream instead of r.
    /// </summary>
    private Rze socketRowsetBuilder;
    private RzL auxiliaryRowsetBuilder;
    private int verbosity;
    private Jp secureInputStream;
    /// <summary>
    /// Given Password and Token in w; q passes the body through masker.P before logging it.
    /// </summary>
    private Jm masker;

    /// <summary>
    /// Must run before q, which dereferences elg and b and would fail on null without this.
    /// </summary>
    protected internal void w(RRk iohost) {
      elg = iohost;
      n = elg.eH();
      b = (vc) elg.jO("connection");
      T = elg.jC("connectionId");
      JQ.xA(iohost.eF(), n, false);
      elh = b.dI();
      verbosity = b.Jn();
      masker = new Jm();
      masker.m("Password");
      masker.m("Token");
    }

    /// <summary>
    /// Turns a flat key, value, key, value list into JSON object text; an odd item count throws and
    /// an empty list gives {}.
    /// </summary>
    public static String h(Ruu def) {
      int iCurrent = def.T();
      if (iCurrent % 2 != 0)
        throw new fL("CoreException", "Invalid input data.");

      Ruv sb = new Ruv();
      sb.xe("{");

      for (int i = 0; i < def.T(); i = i + 1) {
        string key = (string) def.a(i);
        object value = def.a(i + 1);
        // Nested lists recurse, bools print bare, RLc prints null, RLY prints raw, and anything
        // else is quoted, with null written as the quoted text null.
        if (value is Ruu) {
          sb.xe("\"").xe(key).xe("\"").xe(":").xe(h((Ruu)value));
        } else if (value is bool) {
          bool bValue = ((bool)value);
          sb.xe("\"").xe(key).xe("\"").xe(":").xe(bValue ? "true" : "false");
        } else if (value is RLc) {
          sb.xe("\"").xe(key).xe("\"").xe(":").xe("null");
        } else if (value is RLY) {
          sb.xe("\"").xe(key).xe("\"").xe(":").xe(((RLY) value).w());
        } else {
          sb.xe("\"").xe(key).xe("\"").xe(":").xe("\"").xe( value == null ? "null" : value.ToString()).xe("\"");
        } // End of if-else

        // The index moves two per pair, here and in the loop header; stop before the comma when no
        // key follows. With four items: pair 0 and 1 is written, i=1, 2<4 so comma; pair 2 and 3
        // is written, i=3, 4>=4 so break.
        i = i + 1;
        if (i + 1 >= def.T()) {
          break;
        }
        sb.xe(",");
      } // End of for loop
      sb.xe("}");

      return sb.ToString();
    }

    protected internal string Y(string url, string body) {
      string result = D(url, body, null);

      return result;
    }

    protected internal string D(string url, string body, string sessionToken) {
      string result = q(url, body, sessionToken, true);

      return result;
    }

    /// <summary>
    /// encode chooses the body form: J's output with Basic auth and a gzip Content-encoding header,
    /// or plain UTF-8 with PP set to None.
    /// </summary>
    protected internal string q(string url, string body, string sessionToken, bool encode) {
      if (verbosity >= 3) {
        string s = "[Request]\r\n\r\n{0}";
        string jsonRequest = masker.P(body, "json");

        if (elh != null) {
          elh.H(verbosity, uL.m.Aj(T), JQ.Wg(s, jsonRequest));
        }
      }  // End of if (verbosity >= 3)
      
      // Send the http request.
      RY req = new RY(elg.eF(), b.dI());
      req.MY(url);
      req.Pf("application/json"); // Set the accept
      req.a("application/json");
      req.PZ(true);
      req.PO(true);
      req.Mf("masterToken,token");

      if (!JQ.Wx(n.xQ("")) || (!JQ.Wx(n.xQ("")))) {
        encode = false;
      }

      if (encode) {
        req.Pb("Basic");
        req.J("Content-encoding", "gzip");
      } else {
        req.PP("None");
      }

      // This runs after the encode branch, so a token's Pb value is the one set last.
      if (!JQ.Wx(sessionToken)) {
        req.Pb("Snowflake Token=\"" + sessionToken + "\"");
      } // End of if [Auth Token]


      // Get the http response
      RO doOut = new RO(req, true);
      // With this object registered, the reply arrives through W, QI and QM during p(); W appends
      // body bytes to r, read below.
      doOut.i((Rv)this);

      try {
        if (encode) {
          doOut.J(this.J(body));
        } else {
          doOut.J(JQ.WV(body, "utf-8"));
        }
        doOut.p();
      } catch (pc) {
        throw;
      } catch (Exception e) {
        throw new fL("CoreException", JQ.Pl(e), e);
      } finally {
        doOut.R();
      }
      // Generate the response
      string result = r.v();

      return result;
    }
    
   /// <summary>
   /// Builds a column description; numeric and flag fields are set only when the value is non-empty
   /// and not null per JQ.IM, otherwise keeping the field default.
   /// </summary>
   public static RLL u(RGc ttab) {
     RLL col = new RLL();
     col.q = JQ.Yf(ttab.xQ("name"), "\"", "");
     col.w = JQ.Yf(ttab.xQ("database"), "\"", "");
     col.l = JQ.Yf(ttab.xQ("schema"), "\"", "");
     col.R = JQ.Yf(ttab.xQ("table"), "\"", "");
     col.J = ttab.xQ("type");

     // Example: byteLength 16 gives Q=16; null leaves Q at 0.
     string byteLength = ttab.xQ("byteLength");
     if (!JQ.Wx(byteLength) && !JQ.IM(byteLength, "null"))
       col.Q = JQ.AB(ttab.xQ("byteLength"), 0);

     string scale = ttab.xQ("scale");
     if (!JQ.Wx(scale) && !JQ.IM(scale, "null")) {
       col.m = ttab.xQ("scale");
     } // End of if

     string length = ttab.xQ("length");
     if (!JQ.Wx(length) && !JQ.IM(length, "null"))
       col.F = JQ.AB(ttab.xQ("length"), 0);

     // JQ.AO defaults to true, but an absent value leaves a at false.
     string nullable = ttab.xQ("nullable");
     if (!JQ.Wx(nullable) && !JQ.IM(nullable, "null"))
       col.a = JQ.AO(ttab.xQ("nullable"), true);

     string precision = ttab.xQ("precision");
     if (!JQ.Wx(precision) && !JQ.IM(precision, "null"))
       col.c = ttab.xQ("precision");

     return col;
   } 

    /// <summary>
    /// One OWe is reused across calls, created once and reset with E() afterwards; the returned
    /// bytes are what q sends under the gzip header.
    /// </summary>
    private byte[] J(string authRequest) {
      if (this.elf == null) {
        this.elf = new OWe();
      } else {
        this.elf.E();
      }

      byte[] message = JQ.PS(authRequest);
      Ruh output = new Ruh();
      this.elf.a(4);
      this.elf.J(0);
      this.elf.f(output);
      this.elf.q(message, 0, message.Length);
      this.elf.P();

      byte[] data = output.b();
      return data;
    } // End of wrapData()
    

    /// <summary>
    /// Empty handlers: these notifications are ignored.
    /// </summary>
    public void QM(int num,string str) {
    }

    public void V(string name,int num,string str3) {
    }

    public void QQ(int num,string str) {
    }

    public void p(int num) {
    }

    public void QA(int num,string str) {
    }

    /// <summary>
    /// Only Content-Type is used, passed to socketRowsetBuilder when one is set.
    /// </summary>
    public void QI(string key,string value) {
      if (JQ.IM(key, "Content-Type")) {
        if (this.socketRowsetBuilder != null) {
          this.socketRowsetBuilder.v(value);
        }
      }
    }

    public void B(int num,string str,string str2) {
    }
    
    public void QW(string str,bool[] barr) {
    }

    public void W(byte[] barr,string str2,string str3,string str4,bool[] barr4) {
    }

    public void Z(string str) {
    }

    public void A(string str,string str2,string str3,string str4,string str5,bool flag) {
    }

    public void QM(int num) {
    }

    public void j(string str,int num,string str3) {
    }

    /// <summary>
    /// Only num 1 is handled. Errors are stored in l, not thrown: an fL as is, anything else as fL
    /// with code 4500.
    /// </summary>
    public void W(int num,byte[] xdata,int xoffset,int len) {
      if (num == 1) {
        try {
          if (this.socketRowsetBuilder != null || this.auxiliaryRowsetBuilder != null) {
              this.secureInputStream.u(xdata,xoffset,len);
          } else {
              this.r.h(xdata, xoffset, len);
          }
        } catch (fL sex) {
          this.l = sex;
        } catch (Exception ex) {
          this.l = new fL("4500", JQ.Pl(ex), ex);
        }
      } // End of if (num == 1)
    }

    /// <summary>
    /// Characters go to socketRowsetBuilder first, else auxiliaryRowsetBuilder; with neither set
    /// they are dropped.
    /// </summary>
    public void QM(char[] evdeFen,int cOffset,int cLength) {
      if (this.socketRowsetBuilder != null) {
        this.socketRowsetBuilder.q(evdeFen, cOffset, cLength);
      } else if (this.auxiliaryRowsetBuilder != null) {
        this.auxiliaryRowsetBuilder.R(evdeFen, cOffset, cLength);
      } // End of if-else
    }

    protected internal fL l = null;
    
    /// <summary>
    /// Fills from W; q returns r.v().
    /// </summary>
    protected internal pa r = new pa();
    protected internal vc b = null;
    protected internal fs elh = null;

    protected internal OWe elf = null;
    protected internal RGc n;
    protected internal RRk elg;
    protected internal string T;
    /// <summary>
    /// JSON paths of a reply's message and code fields.
    /// </summary>
    public static String[] o = { "/json/message" };
    public static String[] P = { "/json/code" };

  }
  
}
