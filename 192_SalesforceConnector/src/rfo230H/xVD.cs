/*
 * Runs one HTTP request and streams its response back to a handler. W sends the request through
 * the xE object built from the xZ request, and xE calls back into this class as the response
 * arrives. Nm reacts to a Content-Type charset by rebuilding the Et decoder. A keeps a bounded
 * copy of the body bytes in i and feeds them to the decoder, whose characters return through Nd to
 * the BH handler. Errors raised while sending, or stored in dms while decoding, are converted by
 * ToDriverException and then either passed to the g listener or thrown once the request is done.
 */
using System;
using rfo230H;

namespace rfo230H {
internal class xVD : AV, AL, yM {
   /// <summary>
   /// Sends the request; it is built in the constructor and given this object as its callback
   /// target.
   /// </summary>
   protected internal xE d;
   protected internal xZ P;
   protected internal BH b;
   protected internal xZI g;
   /// <summary>
   /// Exception raised in A while handling body bytes. W reports it after the request finishes, and
   /// while it is set no further bytes are decoded.
   /// </summary>
   protected internal System.Exception dms = null; 
   /// <summary>
   /// Copy of the body bytes, capped near maxLoggedBytes, that ReportError hands to the g listener.
   /// </summary>
   protected internal uQ i = new uQ();
   private int maxLoggedBytes = 1024;
   private Et decoder;
   private string formatOption;
   public xVD(xZ request, BH handler, string formatOption) {
      b = handler;
      P = request;
      d = new xE(request);
      d.p(this);
      this.formatOption = formatOption;
      // The first decoder uses the request's own charset from request.V() and a 4096 buffer; Nm
      // may replace it when the response names another charset.
      decoder = new Et(4096, request.V(), this.formatOption, (yM)this);
   }
   public void L() {
      W("GET");
   }
   public void D() {
      W("POST");
   }
   public void e() {
      W("DELETE");
   }

   public void a() {
      W("PATCH");
   }

   /// <summary>
   /// The finally step calls d.G() on every path, including the early return after a send error. A
   /// decoding error saved in dms is reported only after that; with a listener, ReportError also
   /// runs with null, which passes on the outcome without an error.
   /// </summary>
   public virtual void W(string method) {
      try {
         d.Y(method);
      } catch (Exception ex) {
         ReportError(ex); 
         return;
      } finally {
         d.G();
      }
      ReportError(dms);
   }

   /// <summary>
   /// With a g listener the error is never thrown: the listener gets d.z(), the logged bytes from
   /// i.C() and the converted error or null. Without one, a non-null error is thrown and null does
   /// nothing.
   /// </summary>
   private void ReportError(System.Exception error) {
      bool hasListener;
      hasListener = g != null;
      if (hasListener) {
         g.l(d.z(), i.C(), error == null ? null : this.ToDriverException(error));
      } else {
         hasListener = error != null;
         if (hasListener) {
            throw this.ToDriverException(error);
         }
      }
   }
   /// <summary>
   /// ER passes through as is, while on and IBL are rethrown unchanged from here instead of being
   /// returned. An os whose message matches 'Connection reset' becomes an ER, one matching 'HTTP
   /// protocol error. 401' becomes an on with code 401, and any other os is returned. Any other
   /// exception is wrapped in a uJ carrying its message, or Ec.tH(error) when Ec.DA flags that
   /// message.
   /// </summary>
   private os ToDriverException(System.Exception error) {
      string message;
      os result;
      bool matches = error is ER;
      if (matches) {
         result = (ER)error;
      } else {
         matches = error is on;
         if (matches) {
            throw (on)error;
         }
         matches = error is IBL;
         if (matches) {
            throw (IBL)error;
         }
         matches = error is os;
         if (matches) {
            message = Ec.tt(error);
            matches = Ec.MY(message, "Connection reset", true);
            if (matches) {
               result = new ER("", message);
            } else {
               matches = Ec.MY(message, "HTTP protocol error. 401", true);
               if (matches) {
                  result = new on("401", Ec.tt(error));
               } else {
                  result = (os)error;
               }
            }
         } else {
            result = new uJ(!Ec.DA(Ec.tt(error)) ? Ec.tt(error) : Ec.tH(error));
         }
      }
      return result;
   }

   public void V(string content) {
      d.I(content);
   }
   public void S(BH handler) {
      b = handler;
   }
   
   public void Nd(int code, string text) {
   }
   public void o(string name, int code, string text) {
   }
   public void NN(int code, string text) {
   }
   public void E(int code) {
   }
   public void Ns(int code, string text) {
   }	
   /// <summary>
   /// Only a Content-Type header is acted on. Example: in 'text/csv; charset=UTF-8' the word
   /// 'charset' starts at index 10, so reading begins at 18, just past 'charset=', and gives
   /// 'UTF-8'; any text from a following ';' is cut off.
   /// </summary>
   public virtual void Nm(string name, string value) {
      string charset;
      bool skip = !Ec.IC(name, "Content-Type");
      if (!skip) {
         skip = g == null;
         if (!skip) {
            g.G(value);
         }
         skip = !value.ToLower().Contains("charset");
         if (!skip) {
            charset = xxQ.S(value, value.IndexOf("charset", StringComparison.OrdinalIgnoreCase) + 8);
            skip = !charset.Contains(";");
            if (!skip) {
               charset = xxQ.V(charset, 0, charset.IndexOf(";"));
            }
            // windows-31j is swapped for shift_jis before the decoder is built.
            skip = !Ec.IC(charset, "windows-31j");
            if (!skip) {
               charset = "shift_jis";
            }
            // If Et rejects the charset, the exception is swallowed and the previous decoder stays
            // in use.
            try {
               decoder = new Et(4096, charset, formatOption, (yM)this);
            } catch (System.Exception) {
            }
         }
      }
   }
   public void y(int code, string name, string value) {
   }
   public void NA(string name, bool[] flags) {
   }
   public void s(string first, string second, string third, string fourth, string fifth, bool flag) {
   }
   public void w(string name, int code, string text) {
   }
   /// <summary>
   /// Only kind 1 chunks are body data. The cap is checked before each append, so the stored copy
   /// can pass 1024 bytes by up to one chunk.
   /// </summary>
   public void A(int kind, long position, int length, byte[] data) {
      bool skip = !(kind == 1);
      if (!skip) {
         try {
            skip = i.j() >= maxLoggedBytes;
            if (!skip) {
               i.t(data);
            }
            // Once an error is stored, later chunks are not decoded. Any exception here is kept in
            // dms for W to report instead of escaping the callback.
            skip = dms != null;
            if (!skip) {
               decoder.x(data, 0, data.Length);
            }
         } catch (System.Exception ex) {
            dms = ex;
         }
      }		
   }
   public void Nd(int code) {
   }
   public void Z(string text) {
   }
   public void A(byte[] data, string first, string second, string third, bool[] flags) {
   }
   /// <summary>
   /// Decoded characters are forwarded unchanged; with no handler they are dropped.
   /// </summary>
   public virtual void Nd(char[] buffer, int offset, int count) {
      bool skip = b == null;
      if (!skip) {
         b.Ns(buffer, offset, count);
      }
   }

   public void p() {
      d.G();
   }
}
}
