/*
 * Runs a listening server that keeps one IAV session object per connection id, seeds each new
 * session from server-level defaults and exposes configuration and events to its owner. NP is the
 * string-keyed configuration entry point: when setting.u() is true the call is a read that returns
 * the current value as text, otherwise the setting's value is stored, either on this server or,
 * when the setting names a connection through w(), on that connection's IAV. bH builds the IAV for
 * each accepted socket and hands it the same efl object that OF locks while pushing the temp path
 * to every live connection. Certificate checks go through v and the shared trustValidator, and a
 * failure either throws or is reported depending on failOnUntrustedCert. The remaining public and
 * overridden methods forward session events to the owner when it implements INK and drop them
 * otherwise.
 */
using fi241v;
using System;
using System.Collections;
using System.Net.Sockets;

#nullable disable
namespace fi240Q
{
  internal sealed class IAs : IBh
  {
    /// <summary>
    /// Set only when the owner implements INK; while it is null every forwarding method below
    /// returns without doing anything.
    /// </summary>
    private INK eventSink = null;
    /// <summary>
    /// The SFID, SSID and password are server-level values that bH copies into each new connection;
    /// changing them later does not touch connections already open.
    /// </summary>
    private string serverSfidCode = "";
    private string serverSsidCode = "";
    private string serverPassword = "";
    private string tempPath = "";
    private string trustedCertsData = "http://www.odette.org/TSL/TSL_OFTP2.XML";
    private bool friendlyLogFormat = true;
    /// <summary>
    /// The flags below are served by NP as "True"/"False" strings and read back through their
    /// accessors.
    /// </summary>
    private bool deleteOnError = true;
    private bool failOnUntrustedCert = true;
    private bool signNerpCreator = true;
    private bool fireEndResponseOnSend = true;
    private bool disconnectAfterEndSession = true;
    private bool allowRouting = true;
    private bool simplifyTransferEvent = false;
    private bool sendCdAfterEfpa = false;
    private string virtualFileDateFormat = "MM/dd/yyyy HH:mm:ss";
    private int exchangeCertStoreType = 8;
    private string exchangeCertSubject = "*";
    private string receivedFileNameFormat = "%VirtualFileName%";
    /// <summary>
    /// NP only accepts 0 to 2 here, and bH copies the value into each new connection.
    /// </summary>
    private int defaultReceiptHashAlgorithm = 0;
    private int secureAuthentication = 2;
    private int certificateType = 0;
    private int recipientCertificateType = 0;
    private int followRedirects = 0;
    /// <summary>
    /// Certificate slots returned by D(index); index 0 and 1 both map to the certificate field.
    /// </summary>
    private CxB certificate2 = null;
    private CxB certificate10 = null;
    private CxB certificate4 = null;
    private CxB certificate3 = null;
    private CxB certificate = null;
    /// <summary>
    /// One validator instance is shared by every trust check that v performs.
    /// </summary>
    private CLQ trustValidator = new CLQ();

    /// <summary>
    /// The sink is captured before NN runs, so any event raised during initialisation can already
    /// reach the owner.
    /// </summary>
    public IAs(object owner, object context)
      : base(owner, context)
    {
      if (owner is INK)
        this.eventSink = (INK) owner;
      this.NN();
    }

    /// <summary>
    /// Applies two base-class values through MMZ and Na; the constructor calls this after the event
    /// sink is set.
    /// </summary>
    public override void NN()
    {
      this.MMZ((short) 60);
      this.Na(3305);
    }

    /// <summary>
    /// Indexes 0 and 1 return the same certificate, and any index other than 0 to 4 or 10 returns
    /// null.
    /// </summary>
    public CxB D(int index)
    {
      switch (index)
      {
        case 0:
          return this.certificate;
        case 1:
          return this.certificate;
        case 2:
          return this.certificate2;
        case 3:
          return this.certificate3;
        case 4:
          return this.certificate4;
        case 10:
          return this.certificate10;
        default:
          return (CxB) null;
      }
    }

    public void I(string value) => this.serverSfidCode = value;

    public string B() => this.serverSsidCode;

    public void j(string value) => this.serverSsidCode = value;

    public void F(string value) => this.serverPassword = value;

    public int F() => this.certificateType;

    public string h() => this.virtualFileDateFormat;

    public void A(int value) => this.certificateType = value;

    public int C() => this.recipientCertificateType;

    public void h(int value) => this.recipientCertificateType = value;

    public bool I() => this.signNerpCreator;

    public bool j() => this.fireEndResponseOnSend;

    public bool Q() => this.disconnectAfterEndSession;

    public bool A() => this.allowRouting;

    public bool e() => this.simplifyTransferEvent;

    public bool s() => this.sendCdAfterEfpa;

    /// <summary>
    /// Stores the flag and also pushes it onto every connection already held by the base, because
    /// bH copies it only when a connection is created.
    /// </summary>
    public void s(bool value)
    {
      this.signNerpCreator = value;
      // Walks the keys of the base's connection dictionary and looks each IAV up by key.
      IEnumerator keys = KWN.j((IDictionary) base.K);
      while (keys.MoveNext())
        ((IAV) base.I(keys.Current)).Lh(value);
    }

    public bool L() => this.friendlyLogFormat;

    public bool x() => this.deleteOnError;

    /// <summary>
    /// An unknown connection id is ignored; otherwise the call goes to that connection's y().
    /// </summary>
    public void o(string connectionId)
    {
      IAV iav = (IAV) base.I(connectionId);
      if (iav == null)
        return;
      iav.y();
    }

    /// <summary>
    /// Validates the certificate against trustValidator; the result depends on failOnUntrustedCert,
    /// which decides whether a failure throws or is only reported.
    /// </summary>
    public void v(CxB cert)
    {
      try
      {
        IAA.e(cert, this.trustValidator);
      }
      catch (Exception ex)
      {
        string str = IUF.n(ex);
        // With the flag set, the failure surfaces as IUF code 690 carrying the original message;
        // without it, the same code and message go to P and the call returns normally.
        if (this.failOnUntrustedCert)
          throw new IUF(690, str);
        this.P(690, str);
      }
    }

    /// <summary>
    /// Refuses to start listening while the server SSID is empty or whitespace; stopping (false) is
    /// always passed through to the base.
    /// </summary>
    public override void MMi(bool listening)
    {
      if (listening && this.B().Trim().Length == 0)
        throw new IUF(672, "ServerSSID must be set before Listening is set to true.");
      base.MMi(listening);
    }

    /// <summary>
    /// Handles one named setting: a read (u() true) returns the value as text, and a write stores
    /// it and falls through to the final empty return. Names matched only for reads or only for
    /// writes drop into later checks when used the other way, and names matched nowhere go to
    /// base.NP. ChangeDirection acts on a read by calling o for the connection named in w().
    /// </summary>
    protected internal override string NP(KWA setting)
    {
      // TempPath is per connection when w() names one, otherwise server-wide.
      if (setting.y("TempPath"))
      {
        if (!KWe.Fe(setting.w()))
        {
          IAV iav = (IAV) base.I(setting.w());
          if (setting.u())
            return iav.bk();
          iav.LL(setting.h());
        }
        else
        {
          if (setting.u())
            return this.tempPath;
          this.tempPath = setting.h();
          // The server-wide temp path is also copied onto every open connection, since bH only
          // applies it when a connection is created.
          this.OF();
        }
      }
      else if (setting.y("TrustedCertsData"))
      {
        if (setting.u())
          return this.trustedCertsData;
        this.trustedCertsData = setting.h();
      }
      else if (setting.y("FriendlyLogFormat"))
      {
        if (setting.u())
          return this.friendlyLogFormat ? "True" : "False";
        this.friendlyLogFormat = setting.r();
      }
      else if (setting.y("DeleteOnError"))
      {
        if (setting.u())
          return this.deleteOnError ? "True" : "False";
        this.deleteOnError = setting.r();
      }
      else if (setting.y("FollowRedirects"))
      {
        if (setting.u())
          return this.followRedirects.ToString();
        this.followRedirects = setting.o();
      }
      else if (setting.y("CertificateType"))
      {
        // A non-empty connection id targets that connection's certificate type; an unknown id is
        // silently ignored. An empty id reads or writes the server default.
        if (setting.w().Length > 0)
        {
          IAV iav = (IAV) base.I(setting.w());
          if (iav != null)
          {
            if (setting.u())
              return iav.C().ToString();
            iav.L(setting.o());
          }
        }
        else
        {
          if (setting.u())
            return this.F().ToString();
          this.A(setting.o());
        }
      }
      else if (setting.y("CertificateStore") && !setting.u())
      {
        // The certificate store, store type, password and subject are write-only per-connection
        // values, and an unknown connection id is ignored.
        IAV iav = (IAV) base.I(setting.w());
        if (iav != null)
          iav.u(setting.D());
      }
      else if (setting.y("CertificateStoreType") && !setting.u())
      {
        IAV iav = (IAV) base.I(setting.w());
        if (iav != null)
          iav.B(setting.o());
      }
      else if (setting.y("CertificatePassword") && !setting.u())
      {
        IAV iav = (IAV) base.I(setting.w());
        if (iav != null)
          iav.D(setting.D());
      }
      else if (setting.y("CertificateSubject") && !setting.u())
      {
        IAV iav = (IAV) base.I(setting.w());
        if (iav != null)
          iav.h(setting.D());
      }
      else if (setting.y("RecipientCertificateType"))
      {
        if (setting.u())
          return this.C().ToString();
        this.h(setting.o());
      }
      else if (setting.y("FailOnUntrustedCert"))
      {
        if (setting.u())
          return this.failOnUntrustedCert ? "True" : "False";
        this.failOnUntrustedCert = setting.r();
      }
      else if (setting.y("AllowRouting"))
      {
        if (setting.u())
          return this.allowRouting ? "True" : "False";
        this.allowRouting = setting.r();
      }
      else if (setting.y("SimplifyTransferEvent"))
      {
        if (setting.u())
          return this.simplifyTransferEvent ? "True" : "False";
        this.simplifyTransferEvent = setting.r();
      }
      else if (setting.y("VirtualFileDateFormat"))
      {
        if (setting.u())
          return this.virtualFileDateFormat;
        this.virtualFileDateFormat = setting.D();
      }
      else if (setting.y("ReceivedFileDescription") && setting.u())
      {
        // A read for a missing connection gives "" here, and "0" for the encryption algorithm
        // below.
        IAV iav = (IAV) base.I(setting.w());
        return iav == null ? "" : iav.D().r();
      }
      else if (setting.y("ReceivedFileEncryptionAlg") && setting.u())
      {
        IAV iav = (IAV) base.I(setting.w());
        return iav == null ? "0" : iav.D().gb().ToString();
      }
      else if (setting.y("SignNERPCreator"))
      {
        if (setting.u())
          return this.I() ? "True" : "False";
        this.s(setting.r());
      }
      else if (setting.y("FireEndResponseOnSend"))
      {
        if (setting.u())
          return this.fireEndResponseOnSend ? "True" : "False";
        this.fireEndResponseOnSend = setting.r();
      }
      else if (setting.y("DisconnectAfterEndSession"))
      {
        if (setting.u())
          return this.disconnectAfterEndSession ? "True" : "False";
        this.disconnectAfterEndSession = setting.r();
      }
      else if (setting.y("ExchangeBufferSize"))
      {
        // Buffer size, credit count, connection types, file description and the server codes are
        // all per connection; a read or write for an unknown id returns "".
        IAV iav = (IAV) base.I(setting.w());
        if (iav != null)
        {
          if (setting.u())
            return iav.u().j().ToString();
          iav.u().u(setting.o());
        }
      }
      else if (setting.y("CreditCount"))
      {
        IAV iav = (IAV) base.I(setting.w());
        if (iav != null)
        {
          if (setting.u())
            return iav.bC().ToString();
          iav.Lu(setting.o());
        }
      }
      else if (setting.y("ConnectionType"))
      {
        IAV iav = (IAV) base.I(setting.w());
        if (iav != null)
        {
          if (setting.u())
            return iav.u().r().ToString();
          iav.u().F(setting.o());
        }
      }
      else if (setting.y("ReceivedConnectionType"))
      {
        IAV iav = (IAV) base.I(setting.w());
        if (iav != null)
        {
          if (setting.u())
            return iav.k().r().ToString();
          iav.k().F(setting.o());
        }
      }
      else if (setting.y("FileDescription"))
      {
        IAV iav = (IAV) base.I(setting.w());
        if (iav != null)
        {
          if (setting.u())
            return iav.F();
          iav.k(setting.D());
        }
      }
      else if (setting.y("ServerSFIDCode"))
      {
        IAV iav = (IAV) base.I(setting.w());
        if (iav != null)
        {
          if (setting.u())
            return iav.bD();
          iav.z(setting.D());
        }
      }
      else if (setting.y("ServerSSIDCode"))
      {
        IAV iav = (IAV) base.I(setting.w());
        if (iav != null)
        {
          if (setting.u())
            return iav.bu();
          iav.LY(setting.D());
        }
      }
      else if (setting.y("ServerPassword"))
      {
        IAV iav = (IAV) base.I(setting.w());
        if (iav != null)
        {
          if (setting.u())
            return iav.h();
          iav.A(setting.D());
        }
      }
      else if (setting.y("SendingFileDateTime"))
      {
        // Delegates to the connection's own NP, passing the bare name for a read and
        // "SendingFileDateTime=value" for a write.
        IAV iav = (IAV) base.I(setting.w());
        if (iav != null)
        {
          if (setting.u())
            return iav.NP("SendingFileDateTime");
          iav.NP("SendingFileDateTime=" + setting.D());
        }
      }
      else if (setting.y("ReceivedFileDateTime") && setting.u())
      {
        IAV iav = (IAV) base.I(setting.w());
        return iav == null ? "" : iav.NP("ReceivedFileDateTime");
      }
      else
      {
        // Write-only action: builds a certificate from the value with store type 8 and subject "*"
        // and runs the trust check. It returns "" on success or the error text on failure; with
        // failOnUntrustedCert off, v does not throw, so this also returns "".
        if (setting.y("CheckCertTrusted") && !setting.u())
        {
          try
          {
            this.v(new CxB((short) 8, setting.D(), "", "*"));
            return "";
          }
          catch (Exception ex)
          {
            return IUF.n(ex);
          }
        }
        if (setting.y("CDAfterSendEndResponse"))
        {
          IAV iav = (IAV) base.I(setting.w());
          if (iav != null)
          {
            if (setting.u())
              return iav.L().ToString();
            iav.p(setting.r());
          }
        }
        else if (setting.y("ChangeDirection") && setting.u())
          this.o(setting.w());
        else if (setting.y("AllowRetry"))
        {
          IAV iav = (IAV) base.I(setting.w());
          if (iav != null)
          {
            if (setting.u())
              return iav.g().ToString();
            iav.I(setting.r());
          }
        }
        else if (setting.y("Retry"))
        {
          IAV iav = (IAV) base.I(setting.w());
          if (iav != null)
          {
            if (setting.u())
              return iav.m().ToString();
            iav.e(setting.r());
          }
        }
        else if (setting.y("ExchangeCertStoreType"))
        {
          if (setting.u())
            return this.exchangeCertStoreType.ToString();
          this.exchangeCertStoreType = setting.o();
        }
        else if (setting.y("ExchangeCertSubject"))
        {
          if (setting.u())
            return this.exchangeCertSubject;
          this.exchangeCertSubject = setting.D();
        }
        else if (setting.y("ReceivedFileNameFormat"))
        {
          // Like TempPath, a connection id selects that connection's file name format and an empty
          // id selects the server default copied into new connections.
          if (!KWe.Fe(setting.w()))
          {
            IAV iav = (IAV) base.I(setting.w());
            if (iav != null)
            {
              if (setting.u())
                return iav.bm() ?? "";
              iav.Lf(setting.D());
            }
          }
          else
          {
            if (setting.u())
              return this.receivedFileNameFormat;
            this.receivedFileNameFormat = setting.D();
          }
        }
        else if (setting.y("ReceivedFileName") && setting.u())
        {
          IAV iav = (IAV) base.I(setting.w());
          return iav == null ? "" : iav.bg();
        }
        else if (setting.y("SendCDAfterEFPA"))
        {
          if (setting.u())
            return this.sendCdAfterEfpa.ToString();
          this.sendCdAfterEfpa = setting.r();
        }
        else if (setting.y("OutgoingERPReasonCode"))
        {
          // A read for a missing connection returns "", and a write for one is ignored.
          IAV iav = (IAV) base.I(setting.w());
          if (setting.u())
            return iav == null ? "" : iav.by().ToString();
          if (iav != null)
            iav.Lr(setting.o());
        }
        else if (setting.y("OutgoingERPReasonText"))
        {
          IAV iav = (IAV) base.I(setting.w());
          if (setting.u())
            return iav == null ? "" : iav.bp();
          if (iav != null)
            iav.LM(setting.D());
        }
        else if (setting.y("SecureAuthentication"))
        {
          if (setting.u())
            return this.secureAuthentication.ToString();
          this.secureAuthentication = setting.o();
        }
        else if (setting.y("DefaultReceiptHashAlgorithm"))
        {
          if (setting.u())
            return this.defaultReceiptHashAlgorithm.ToString();
          int n = setting.o();
          // Example: 1 is stored, while 3 or -1 throws IUF 682 and leaves the previous value in
          // place.
          if (n < 0 || n > 2)
            throw new IUF(682, "Invalid receipt hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
          this.defaultReceiptHashAlgorithm = n;
        }
        else if (setting.y("FileHashAlgorithm"))
        {
          IAV iav = (IAV) base.I(setting.w());
          if (setting.u())
            return iav == null ? "" : iav.r().ToString();
          // The range check runs before the connection lookup, so an out-of-range value throws
          // even when no connection matches the id.
          int n = setting.o();
          if (n < 0 || n > 2)
            throw new IUF(682, "Invalid file hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
          if (iav != null)
            iav.o(n);
        }
        else
          return base.NP(setting);
      }
      // Every write path that finishes, and any read whose connection was not found, ends here
      // with an empty string.
      return "";
    }

    public int OB() => this.secureAuthentication;

    /// <summary>
    /// Creates the session for an accepted socket, shares the efl lock object with it and copies in
    /// the server-level defaults. A later change to one of these server fields reaches existing
    /// sessions only where a setter pushes it, as OF does for the temp path and s does for the sign
    /// flag.
    /// </summary>
    protected internal override CtF bH(Socket socket, string connectionId)
    {
      IAV iav = new IAV(this, socket, this.efl, connectionId);
      iav.z(this.serverSfidCode);
      iav.LY(this.serverSsidCode);
      iav.A(this.serverPassword);
      iav.LL(this.tempPath);
      iav.Lh(this.signNerpCreator);
      iav.Lf(this.receivedFileNameFormat);
      iav.r(this.defaultReceiptHashAlgorithm);
      return (CtF) iav;
    }

    /// <summary>
    /// Copies the current temp path onto every connection in ts() while holding efl, the same
    /// object given to each new IAV. Any exception during the walk is swallowed, so the remaining
    /// connections may keep their old path.
    /// </summary>
    private void OF()
    {
      lock (this.efl)
      {
        try
        {
          IEnumerator keys = KWN.j((IDictionary) this.ts());
          while (keys.MoveNext())
          {
            string key = (string) keys.Current;
            IAV iav = (IAV) KWN.C(this.ts(), key);
            iav.LL(this.tempPath);
          }
        }
        catch (Exception)
        {
        }
      }
    }

    public void K(
      string arg1,
      string arg2,
      string arg3,
      int arg4,
      int[] arg5,
      bool[] arg6,
      int[] arg7,
      string[] arg8)
    {
      // Each forwarder below follows the same pattern: with no sink the event is dropped,
      // otherwise the arguments are passed on unchanged.
      if (this.eventSink == null)
        return;
      this.eventSink.d(arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8);
    }

    public void r(
      string arg1,
      string arg2,
      string arg3,
      string arg4,
      string arg5,
      bool[] arg6,
      string[] arg7,
      bool[] arg8,
      int[] arg9,
      string[] arg10)
    {
      if (this.eventSink == null)
        return;
      this.eventSink.X(arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8, arg9, arg10);
    }

    protected internal override void EO(string arg1, int arg2, bool[] arg3)
    {
      if (this.eventSink == null)
        return;
      this.eventSink.UG(arg1, arg2, arg3);
    }

    protected internal override void EG(string arg1, int arg2, string arg3)
    {
      if (this.eventSink == null)
        return;
      this.eventSink.UO(arg1, arg2, arg3);
    }

    protected internal override void EK(string arg1, int arg2, string arg3)
    {
      if (this.eventSink == null)
        return;
      this.eventSink.UH(arg1, arg2, arg3);
    }

    protected internal override void Ea(string arg1, int arg2, string arg3)
    {
      if (this.eventSink == null)
        return;
      this.eventSink.UK(arg1, arg2, arg3);
    }

    public void Q(
      string arg1,
      int arg2,
      string arg3,
      string arg4,
      string arg5,
      string arg6,
      string arg7,
      int arg8,
      string arg9,
      long arg10,
      string arg11,
      bool[] arg12)
    {
      if (this.eventSink == null)
        return;
      this.eventSink.J(arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8, arg9, arg10, arg11, arg12);
    }

    public void e(string arg1, int arg2, byte[] arg3, int arg4, string arg5)
    {
      if (this.eventSink == null)
        return;
      this.eventSink.JR(arg1, arg2, arg3, arg4, arg5);
    }

    public void F(string arg1, int arg2, string arg3, string arg4)
    {
      if (this.eventSink == null)
        return;
      this.eventSink.EJ(arg1, arg2, arg3, arg4);
    }

    public override void MJM(string message)
    {
      if (this.eventSink == null)
        return;
      this.eventSink.MUP(message);
    }

    public void D(
      string arg1,
      int arg2,
      string[] arg3,
      string arg4,
      string arg5,
      string arg6,
      string arg7)
    {
      if (this.eventSink == null)
        return;
      this.eventSink.R(arg1, arg2, arg3, arg4, arg5, arg6, arg7);
    }

    public void P(
      string arg1,
      int arg2,
      string arg3,
      string arg4,
      string arg5,
      string arg6,
      string arg7,
      long arg8,
      byte[] arg9)
    {
      if (this.eventSink == null)
        return;
      this.eventSink.E(arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8, arg9);
    }

    public void I(string arg1, string arg2, int arg3)
    {
      if (this.eventSink == null)
        return;
      this.eventSink.Ua(arg1, arg2, arg3);
    }

    public void Q(
      string arg1,
      string arg2,
      string arg3,
      string arg4,
      string arg5,
      string arg6,
      int arg7,
      string arg8,
      string[] arg9,
      string arg10,
      int arg11)
    {
      // Fires only when the base member i is null as well as when a sink exists; otherwise the
      // event is dropped.
      if (((CtB) this).i == null && this.eventSink != null)
        this.eventSink.E(arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8, arg9, arg10, arg11);
    }
  }
}
