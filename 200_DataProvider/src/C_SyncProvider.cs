/*
 * Builds the HTTP settings for a WebHDFS call and decides where the response body goes.
 * ConfigureSettings creates a QueryState or reuses the existing one, then sets the URL, the
 * content type, a Bearer header taken from the "token" setting and, for the Negotiate and Kerberos
 * schemes, pre-authentication. CreateWriter returns either a SinkHandler that passes bytes to an
 * IStreamSink or a TextWriteCommand. OnData sends each incoming chunk down the path that matches
 * that choice.
 */
using System;




using System.Xml.Serialization;

using System.Security.Cryptography.X509Certificates;


using System.Security.Cryptography;

namespace DataProvider
{
	 internal class WebHdfsRequest : QueryExecutor2
  {
    private bool streamToSink;

    private IStreamSink sink;

    private bool close = false;

    public WebHdfsRequest()
    {
    }

    public WebHdfsRequest(RequestContext a) : base(a)
    {
    }

    /// <summary>
    /// This constructor sets the fields itself instead of calling the base constructor. The writer
    /// is built last because CreateWriter reads close; when close is true, this request is attached
    /// as the TextWriteCommand's target.
    /// </summary>
    public WebHdfsRequest(RequestContext a, bool c)
    {
      this.dsc = a;
      this.close = c;
      this.Writer = this.CreateWriter();
    }

    public override void ConfigureSettings(string a)
    {
      // An existing QueryState is kept, so settings from earlier calls carry over. A new one is
      // created only when Settings is null.
      bool c = this.Settings == null;
      if (c)
      {
        this.Settings = new QueryState();
      }
      this.Settings.r(this.dsc.OR(), ConnectionHelper.GetConnectionLogger(this.dsc));
      this.Settings.SetUrl(a);
      this.Settings.SetEncodeSensitivePostData(true);
      this.SetContentType();

      // The Authorization header is added only when StringUtil.vO returns false for the "token"
      // value.
      c = StringUtil.vO(this.dsc.La("token"));
      if(!c)
      {
        this.Settings.SetAuthorization("Bearer " + this.dsc.La("token"));
      }


      // c is false only when AuthScheme matches "Negotiate" or "Kerberos" under StringUtil.tA, so
      // pre-authentication is turned on for just those two schemes.
      c = !StringUtil.tA(this.dsc.La("AuthScheme"), "Negotiate") && !StringUtil.tA(this.dsc.La("AuthScheme"), "Kerberos");
      if(!c)
      {
        this.Settings.SetPreAuthenticate(true);
      }
    }

    public override OutputWriter CreateWriter()
    {
      OutputWriter var_712;
      if (this.streamToSink)
      {
        var_712 = new SinkHandler(this.dsc, this.sink);
      }
      else
      {
        TextWriteCommand var_711 = new TextWriteCommand(this.dsc, true);
        if(this.close)
          var_711.AttachTarget(this);
        var_712 = var_711;
      }
      return var_712;
    }

    public override void OnData(int a, long c, int f, byte[] g)
    {
      if (this.streamToSink)
      {
        try
        {
          // In sink mode, ByteBuffer keeps a copy of the data only until it reaches GetBufferSize.
          // The chunk goes to the sink whether or not the buffer is full. Exceptions are stored in
          // LastError and not thrown.
          bool full = this.ByteBuffer.Length() >= this.GetBufferSize();
          if (!full)
          {
            this.ByteBuffer.Append(g);
          }
          ((SinkHandler)this.Writer).Write(g, 0, g.Length);
        }
        catch (Exception e)
        {
          this.LastError = e;
        }
      }
      else
      {
        base.OnData(a, c, f, g);
      }
    }

    /// <summary>
    /// A response writer created with SetWriteResponse(false). Write hands each byte range
    /// unchanged to sink.Vt.
    /// </summary>
    private sealed class SinkHandler : RawResponseWriter
    {
      private IStreamSink sink;

      public SinkHandler(RequestContext f, IStreamSink g) : base(f)
      {
        this.SetWriteResponse(false);
        this.sink = g;
      }

      public void Write(byte[] f, int g, int i)
      {
        this.sink.Vt(f, g, i);
      }
    }
  }
}
