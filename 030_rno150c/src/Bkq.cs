/*
 * Translates a fixed English message, decides whether a server certificate matches an "sslcert"
 * setting, and switches how a request object is rebuilt. Bkq looks messages up in its table, and D
 * hands its shared instance F to BXg.R. BkR.U(settings, ...) reads the "sslcert" and "logfile"
 * settings and passes them to j. j picks one way to compare the certificate, and every return
 * inside its try block first calls the logging overload of U. Bkj's enabled flag decides whether
 * state from the old request is carried into the new one and how content is detected.
 */
using System;
using System.Text;

namespace rno150c {
  internal class Bkq : jg {
    public static Bkq F = new Bkq();

    private BvF<string, string> messages = null;

    protected internal Bkq() {
      messages = new BvF<string, string>();
      messages.y("The url must begin with http:// or https://", "URLは http:// または https:// から始まる必要があります。");
    }

    /// <summary>
    /// Returns the message unchanged when language equals BXg.h or the table has no entry for it;
    /// otherwise it returns the stored translation.
    /// </summary>
    public string MJ(string language, string message) {
      string result = message;
      if (!language.Equals(BXg.h)) {
        string translated = messages.A(message);
        if (translated != null) {
          result = translated;
        }
      }
      return result;
    }

    public static BYm D(string language, string message, params object[] args) {
      return BXg.R(F, language, message, args);
    }
  }

  internal class BkR {
    protected internal BvD F = new BvD();

    protected internal BYi W = null;
    protected internal byte[] k = null;
    protected internal BvD p = new BvD();
    protected internal bool l = true; // Default: true

    private string reservedText1 = null;
    private string reservedText2 = null;
    private string reservedText3 = null;
    private string reservedText4 = null;
    private string reservedText5 = null;
    private bool reservedFlag = true;	// Default: true

    /// <summary>
    /// Any exception raised while logging is discarded, so logging cannot change the accept
    /// decision the caller returns.
    /// </summary>
    public static void U(string logFile, string sslCert, byte[] certificate, bool accepted) {
      try {
        if (!BXm.mt(logFile)) {
          BCC logger = BCC.p(logFile);
          if (logger != null) {
            logger.A(4, "User Authorized SSL Cert: [{0}] Server Cert: [{1}] Accepted: {2}", new string[] {sslCert, BXm.yr(certificate), BXm.mX(accepted)});
          }
        }
      } catch (Exception) {
      }
    }

    /// <summary>
    /// With null settings the default is returned without logging.
    /// </summary>
    public static bool U(BYi settings, byte[] certificate, bool defaultResult) {
      bool result = defaultResult;
      if (settings != null) {
        string sslCert = settings.fr("sslcert");
        string logFile = settings.fr("logfile");
        return j(sslCert, logFile, certificate, defaultResult);
      }
      return result;
    }

    /// <summary>
    /// The setting is tried in this order: empty, null or "trusted" returns the default; "*"
    /// accepts; then a thumbprint match, then a subject match; then a PEM public key, then a PEM
    /// certificate, and finally a fallback parsed by pg.x.
    /// </summary>
    public static bool j(string sslCertSetting, string logFile, byte[] certificate, bool defaultResult) {
      bool accepted = defaultResult; // Default: defaultResult
      string sslCert = "";
      try {
        sslCert = sslCertSetting;
        if (sslCert == null || sslCert.Length < 1 || sslCert.ToLower().Equals("trusted")) {
          U(logFile, sslCert, certificate, accepted);
          return accepted;
        }
        if (sslCert.Equals("*")) {
          U(logFile, sslCert, certificate, true);
          return true;
        }

        // If list of thumbprints or subjects is specified, compare them...
        pg certInfo = new pg();
        certInfo.q(certificate);
        if (BAB.l(sslCert, certInfo.O())) { // Check Thumbprint
          accepted = true;
        } else if(BAB.l(sslCert, certInfo.c())) { // Check Subject
          accepted = true;
        } else if (sslCert.StartsWith("-----BEGIN RSA PUBLIC KEY-----")) {
          // A single-line setting has spaces where line breaks belong. For example, "-----BEGIN
          // RSA PUBLIC KEY----- ABC -----END RSA PUBLIC KEY-----" becomes "-----BEGIN RSA PUBLIC
          // KEY-----\r\nABC\r\n-----END RSA PUBLIC KEY-----\r\n" after both replacements and the
          // trailing CRLF.
          string pem = sslCert.Replace(" ", "\r\n");
          pem = pem.Replace("\r\nRSA\r\nPUBLIC\r\n", " RSA PUBLIC ");
          if (pem.StartsWith("\r")) {
            pem = BAB.F(pem, 1);
          }
          if (pem.StartsWith("\n")) {
            pem = BAB.F(pem, 1);
          }
          if (!pem.EndsWith("\r\n")) {
            pem += "\r\n";
          }

          accepted = false;
          if (certInfo.H().Equals(pem)) {
            accepted = true;
          }
        } else if (sslCert.StartsWith("-----BEGIN CERTIFICATE-----")) {
          // Rejoins "BEGIN CERTIFICATE" and "END CERTIFICATE", which the space replacement split
          // across lines.
          string pem = sslCert.Replace(" ", "\r\n");
          pem = pem.Replace("\r\nCERTIFICATE", " CERTIFICATE");
          if (pem.StartsWith("\r")) {
            pem = BAB.F(pem, 1);
          }
          if (pem.StartsWith("\n")) {
            pem = BAB.F(pem, 1);
          }
          if (!pem.EndsWith("\r\n")) {
            pem += "\r\n";
          }

          // The ASCII text is compared byte for byte with the certificate, so this branch matches
          // only when the certificate array holds this exact PEM text with CRLF line endings.
          byte[] pemBytes = new ASCIIEncoding().GetBytes(pem);

          accepted = true;
          // Checking the lengths first keeps the index in range for both arrays.
          if (pemBytes.Length != certificate.Length) {
            accepted = false;
          } else {
            for (int index = 0; index < certificate.Length; index++) {
              if (certificate[index] != pemBytes[index]) {
                accepted = false;
                break;
              }
            }
          }
        } else {
          // Any other value is treated as encoded certificate data, and the bytes pg.U returns
          // after x parses it must equal the certificate bytes.
          accepted = true;
          certInfo = new pg();
          certInfo.x(sslCert);
          if (certInfo.U().Length != certificate.Length) {
            accepted = false;
          } else {
            for (int index = 0; index < certificate.Length; index++) {
              if (certificate[index] != certInfo.U()[index]) {
                accepted = false;
                break;
              }
            }
          }
        }
      } catch (Exception) {
        // An exception, for example from a null certificate in a length check, rejects the
        // certificate, and the result is still logged below.
        accepted = false;
      }

      U(logFile, sslCert, certificate, accepted);
      return accepted;
    }
  }

  internal class Bkj {
    private bool enabled = false;

    public Bkj() {
    }

    protected internal void j(bool value) {
      this.enabled = value;
    }

    protected internal bool l() {
      return this.enabled;
    }

    /// <summary>
    /// Copies each entry under its lowercased key, so later lookups can use lowercase keys.
    /// </summary>
    protected internal static BvF<string, BAu> U(BvF<string, BAu> source) {
      BvF<string, BAu> result = new BvF<string, BAu>();
      Bvo keys = source.m();
      while (keys.fP()) {
        string key = (string)keys.fT();
        result.y(key.ToLower(), source.A(key));
      }
      return result;
    }

    protected internal static BvF<string, Bvm<string>> w(BvF<string, Bvm<string>> source) {
      BvF<string, Bvm<string>> result = new BvF<string, Bvm<string>>();
      Bvo keys = source.m();
      while (keys.fP()) {
        string key = (string)keys.fT();
        result.y(key.ToLower(), source.A(key));
      }
      return result;
    }

    /// <summary>
    /// When enabled, the state is read from the old request before settings.ff replaces it, then
    /// reattached to the new request together with XL(true).
    /// </summary>
    protected internal BDm q(BYi settings, BDm request) {
      BvS state = null;
      if (this.enabled) {
        state = (BvS)request.fn();
      }
      request = settings.ff();
      if (this.enabled) {
        request.XL(true);
        request.Xv(state);
      }
      return request;
    }

    /// <summary>
    /// When enabled, content means fY holds at least one item; otherwise it means fk has a nonzero
    /// length.
    /// </summary>
    protected internal bool O(BDm request) {
      bool hasContent = false;
      if (this.enabled) {
        BvD items = (BvD)request.fY();
        if (items.p() > 0) {
          hasContent = true;
        }
      } else {
        if (request.fk().Length > 0) {
          hasContent = true;
        }
      }
      return hasContent;
    }
  }
}
