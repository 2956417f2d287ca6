using System;
using System.IO;
using MelmeTro;

namespace dwo240f
{
  /// <summary>
  /// A handler for low-level HTTP(S) transactions.
  /// </summary>
  internal partial class VVV:VJJ, VC
  {
    /// <summary>
    /// Character output receiving the decoded response.
    /// </summary>
    private readonly WM charWriter;

    /// <summary>
    /// Byte output receiving the raw response.
    /// </summary>
    private readonly qL byteWriter;

    /// <summary>
    /// Underlying file being written.
    /// </summary>
    private VsI outputFile;

    /// <summary>
    /// Cancellation flag.
    /// </summary>
    private readonly RSBCancellation cancellation;

    /// <summary>
    /// Storage instance notified when the transfer is cancelled.
    /// </summary>
    private VgD storage;

    /// <summary>
    /// Logger.
    /// </summary>
    private readonly Ak     logger;

    /// <summary>
    /// The verbosity level.
    /// </summary>
    private readonly int    verbosity;

    /// <summary>
    /// The log file path.
    /// </summary>
    private string         logFile;

    private readonly gEA<string> headerFilter;

    /// <summary>
    /// Authentication type selected.
    /// </summary>
    private readonly tJ    authScheme;

    /// <summary>
    /// Processor fed with the response bytes when enabled.
    /// </summary>
    private AWD    responseProcessor;

    /// <summary>
    /// Number of authentication attempts.
    /// </summary>
    private int    authAttempts = 0;

    /// <summary>
    /// Whether the response bytes go to the response processor.
    /// </summary>
    private bool   useProcessor;

    /// <summary>
    /// The default charset.
    /// </summary>
    private readonly string defaultCharset;

    /// <summary>
    /// Whether the default charset is always used.
    /// </summary>
    private readonly bool   forceDefaultCharset;

    /// <summary>
    /// The configured server certificate.
    /// </summary>
    private string sslServerCert;

    private long   totalByteCount = 0;

    /// <summary>
    /// The value of the Content-Type header on the last response.
    /// </summary>
    private string contentType;

    /// <summary>
    /// Whether the current response body is handled.
    /// </summary>
    private bool   handleBody = true;

    private long   byteCount = 0;

    /// <summary>
    /// The start of the last response text, including responses from failed requests.
    /// </summary>
    private readonly EO responseText = new EO();

    private readonly VVO settings;

    private LD           decoder;

    /// <summary>
    /// Last status code received in an HTTP or HTTPS response.
    /// </summary>
    private int             statusCode;

    /// <summary>
    /// Whether to close the outputs when the response ends.
    /// </summary>
    private bool            closeOnEnd = true;

    private int             loggedBytes = 0;

    /// <summary>
    /// Whether the transfer has been closed or aborted.
    /// </summary>
    protected internal bool  dos;

    /// <summary>
    /// The first error raised while handling the response.
    /// </summary>
    public System.Exception  dot;

    public VVV(VVO settings)
    {
      this.settings   = settings;
      verbosity = LA.LQ(settings.d("Verbosity"), 0);
      outputFile = settings.Qc();
      defaultCharset    = settings.K();
      forceDefaultCharset     = settings.i();
      this.headerFilter           = VgO.K(settings);
      authScheme = this.ParseAuthScheme(settings.d("AuthScheme"));

      try
      {
        sslServerCert = LA.LU(settings.d("SSLServerCert"), settings.d("SSLCert"));
        logFile    = settings.d("Logfile");
      }
      catch (RSBException rse)
      {
        sslServerCert = "";
        logFile    = "";
      }

      charWriter               = settings.Qs();
      byteWriter           = settings.QQ();
      logger             = settings.QV();
      cancellation             = settings.QB();
    }

    /// <summary>
    /// Close the underlying connection or stream.
    /// </summary>
    public virtual void c()
    {
      this.Shutdown(false);
    }

    /// <summary>
    /// Abort a response already in progress.
    /// </summary>
    public virtual void H()
    {
      this.Shutdown(true);
    }

    private void Shutdown(bool abort)
    {
      if (!dos && (outputFile == null))
      {
        dos = true;

        try
        {
          if (decoder != null)
          {
            decoder.p(abort);
          }
        }
        catch (Exception exc)
        {
        }

        try
        {
          if (charWriter != null)
          {
            charWriter.gJ();
          }
        }
        catch (Exception exc)
        {
        }

        try
        {
          if (byteWriter != null)
          {
            byteWriter.F();
          }
        }
        catch (Exception exc)
        {
        }
      }
    }
 
    /// <summary>
    /// Updates the total byte count.
    /// </summary>
    public override void WE(int code, string message, string extra)
    {
      n();
    }
    
    /// <summary>
    /// Called with a block of transferred data.
    /// </summary>
    public override void A(int dir, string m, string ex, long count, int chunk, byte[] content, bool[] handled)
    {
      l(dir, count, chunk, content, 0, content.Length);
    }

    /// <summary>
    /// Called when the HTTP response body is received.
    /// Logs the body if necessary and passes it on.
    /// </summary>
    public virtual void l(int dir, long count, int chunk, byte[] buff, int doff, int nbytes)
    {
      if (handleBody && (!(dos)))
      {
        if (cancellation != null && cancellation.IsCancelled())
        {
          storage.IV();
        }
        else if (dir == 1)
        {
          LogBufferData(buff, doff, nbytes);

          if (dot == null)
          {
            if (outputFile != null)
            {
              this.byteCount = count;
              v(buff, doff, nbytes);
            }
            else if (charWriter != null || byteWriter != null)
            {
              this.byteCount = count;

              if (this.useProcessor)
              {
                Process(buff, doff, nbytes);
              }
              else
              {
                d(buff, doff, nbytes);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Updates the total byte count and closes the outputs when a response ends.
    /// </summary>
    public override void Wq(int dir, string m, string ex)
    {
      n();
      
      if (handleBody && closeOnEnd && (dir == 1))
      {
        c();
      }
    }
 
    /// <summary>
    /// Handles the status code of a response.
    /// </summary>
    public override void P(string m, int code, string ex)
    {
      statusCode = code;

      if (code == 401)
      {
        authAttempts++;

        if (authScheme == tJ.Digest)
        {
          handleBody = authAttempts > 1;
        }
        else if ((authScheme == tJ.NTLM) || (authScheme == tJ.Negotiate))
        {
          handleBody = authAttempts > 2;
        }
        else
        {
          handleBody = true;
        }
      }
      else
      {
        Er error = VVJ.Q(code);

        if (error != null)
        {
          dot = error;
        }

        handleBody = true;
      }
    }

    /// <summary>
    /// Called for each header received.
    /// Saves the MIME type of the response, if present.
    /// </summary>
    public override void gJ(string h, string v)
    {
      try
      {
        if (LA.NL(h, "Content-Type") && !forceDefaultCharset)
        {
          contentType = v;
          int ccharset = v.IndexOf("charset=");
          
          if (ccharset >= 0)
          {
            ccharset += 8;

            int sc = v.IndexOf(';', ccharset);
            int wc = v.IndexOf(' ', ccharset);
            string tch;

            if (sc > 0 && (wc < 0 || sc < wc))
            {
              tch = JqD.Q(v, ccharset, sc);
            }
            else
            {
              if (wc > 0)
              {
                tch = JqD.Q(v, ccharset, wc);
              }
              else
              {
                tch = JqD.H(v, ccharset).Trim();
              }
            }
           
            decoder = new LD(tch, this);
          }
        }
      }
      catch (Exception exception)
      {
        decoder = null;
      }
    }

    /// <summary>
    /// Checks the server certificate against the configured one.
    /// </summary>
    public override void V(byte[] certificate, string certSubject, string certIssuer, string certStatus, bool[] handled)
    {
      if (!handled[0])
      {
        try
        {
          handled[0] = VB.P(sslServerCert, logger, certificate, false);
        }
        catch (RSBException)
        {
        }
      }
    }

    /// <summary>
    /// Logs a message.
    /// </summary>
    public override void LW(int sev, string msg)
    {
      VgO.U(logger, sev, msg);
    }

    /// <summary>
    /// Logs a header.
    /// </summary>
    public override void k(int dir, string h, string v)
    {
      VgO.R(this.settings, this.headerFilter, logger, dir, h, v);
    }

    /// <summary>
    /// Writes decoded characters.
    /// </summary>
    public void gs(char[] buff, int off, int len)
    {
      if (handleBody && (!(dos)))
      {
        charWriter.gD(buff, off, len);
        this.fM(buff);
      }
    }

    public void fM(char[] buff)
    {
      if (responseText.a() < 1024)
      {
        try
        {
          byte[] bcc = LA.hj(new string(buff));
          responseText.a(bcc, 0, bcc.Length);
        }
        catch (RSBException)
        {
        }
      }
    }

    /// <summary>
    /// Writes bytes.
    /// </summary>
    public override void fO(byte[] bytes)
    {
      d(bytes, 0, bytes.Length);
    }

    public void d(byte[] buff, int doffset, int nbytes)
    {
      if (byteWriter != null)
      {
        try
        {
          byteWriter.m(buff, doffset, nbytes);
        }
        catch (Exception exception)
        {
          this.fk(exception);
        }
      }

      if (charWriter != null)
      {
        Decode(buff, doffset, nbytes);
      }
    }

    public void v(byte[] d, int doff, int nbytes)
    {
      try
      {
        if (outputFile != null)
        {
          outputFile.WO(d, doff, nbytes);
        }
      }
      catch (IOException ioe)
      {
        dot = ioe;
      }
    }

    private void LogBufferData(byte[] b, int dat, int rb)
    {
      if (loggedBytes < 2097152)
      {

        if (logger != null && (verbosity >= 3))
        {
          logger.L(3, qC.Tc, "Current buffer data:", new object[0]);
          logger.A(3, qC.Tc, b, dat, rb);
          loggedBytes += b.Length;
        }
      }
    }

    private void Process(byte[] buff, int doffset, int nbytes)
    {
      if (responseProcessor == null)
      {
        responseProcessor = new AWD(this);
        responseProcessor.K(2);
      }

      responseProcessor.d(buff, doffset, nbytes);
      responseProcessor.Q();

    }

    private void Decode(byte[] bcc, int doffset, int nbytes)
    {

      int nd = nbytes;
      int[] consumedBytes;
      
      if (decoder == null)
      {
        consumedBytes = CreateDecoder(bcc, doffset, nd);
        doffset = consumedBytes[0];
        nd = consumedBytes[1];
      }

      try
      {
        decoder.Q(bcc, doffset, nd);
      }
      catch (Exception exception)
      {
        fk(exception);
      }
    }

    private int[] CreateDecoder(byte[] b, int ticker, int cd)
    {

      if (forceDefaultCharset)
      {
        decoder = new LD(defaultCharset, this);
      }
      else
      {
        bool[] isDocumentRecognized = new bool[1];
        int[] skipCharsetMarkerSize = new int[1];
        string determinedCharset = this.DZ(b, defaultCharset, isDocumentRecognized, skipCharsetMarkerSize);

        if (isDocumentRecognized[0])
        {
          cd -= skipCharsetMarkerSize[0];
          ticker = skipCharsetMarkerSize[0];
        }

        decoder = new LD(determinedCharset, this);
      }

      int[] ret = new int[] {ticker, cd};
      return ret;
    }

    protected internal virtual string DZ(byte[] b, string fallback, bool[] recognized, int[] markerSize)
    {
      string detected = LA.bj(b, recognized, markerSize);
      string ret;

      if (recognized[0])
      {
        ret = detected;
      }
      else
      {
        ret = fallback;
      }

      return ret;
    }

    /// <summary>
    /// Returns the byte count.
    /// </summary>
    public long i()
    {
      long ret = this.byteCount;
      return ret;
    }

    /// <summary>
    /// Returns the status code.
    /// </summary>
    public int F()
    {
      int ret = statusCode;
      return ret;
    }

    /// <summary>
    /// Returns the Content-Type header.
    /// </summary>
    public string x()
    {
      string ret = contentType;
      return ret;
    }

    /// <summary>
    /// Returns the response buffer.
    /// </summary>
    public EO R()
    {
      EO ret = responseText;
      return ret;
    }

    /// <summary>
    /// Returns the open file.
    /// </summary>
    public VsI S()
    {
      VsI ret = outputFile;
      return ret;
    }

    /// <summary>
    /// Sets the output file.
    /// </summary>
    public void fu(VsI file)
    {
      outputFile = file;
    }

    /// <summary>
    /// Sets the storage instance notified on cancellation.
    /// </summary>
    public void fB(VgD storage)
    {
      this.storage = storage;
    }

    /// <summary>
    /// Setter.
    /// </summary>
    public void fN(bool value)
    {
      this.useProcessor = value;
    }

    /// <summary>
    /// Setter.
    /// </summary>
    public void fr(bool value)
    {
      closeOnEnd = value;
    }

    public void fk(Exception exc)
    {
      if (dot == null)
      {
        dot = exc;
      }
    }

    public long n()
    {
      totalByteCount += byteCount;
      byteCount = 0;
      long ret = totalByteCount;
      return ret;
    }

    private tJ ParseAuthScheme(string scheme)
    {
      tJ ret;

      if (!LA.Gh(scheme))
      {
        if (LA.NL(scheme, "None"))
        {
          ret = tJ.None;
        }
        else if (LA.NL(scheme, "Basic"))
        {
          ret = tJ.Basic;
        }
        else if (LA.NL(scheme, "Digest"))
        {
          ret = tJ.Digest;
        }
        else if (LA.NL(scheme, "NTLM"))
        {
          ret = tJ.NTLM;
        }
        else if (LA.NL(scheme, "Negotiate"))
        {
          ret = tJ.Negotiate;
        }
        else
        {
          ret = tJ.Bearer;
        }
      }
      else
      {
        ret = tJ.Bearer;
      }

      return ret;
    }
  }
}
