/*
 * Receives callbacks from an HTTP transport and sends the response body to one of three outlets:
 * an IStreamSink used for spooling when one is set, or otherwise the stream writer and a character
 * writer that is fed through a ChunkDecoder. The decoder's charset comes from the Content-Type
 * header, or from a detection step on the first bytes. WriteEncoded records the status code,
 * decides per authentication mode whether a 401 body is taken, and stores an error for other
 * codes. ErrorMapper later reads that error, the status, the content type and the response buffer
 * through the getters. Byte counts move from currentBytes into totalBytes through TakeTotalBytes,
 * and Close runs its cleanup at most once, swallowing failures.
 */
using System;
using System.IO;

namespace DataProvider
{
  /// <summary>
  ///  ConnectionHandler2 encapsulates
  ///  and abstracts the result of an HTTP call to the server.
  /// </summary>
  internal partial class ConnectionHandler2 : EventSinkBase, ICharWriter
  {  
    /// <summary>
    /// When null, WriteBytes skips decoding; ProcessBuffer calls it directly, so that path needs it
    /// set.
    /// </summary>
    private readonly IJsonWriter jsonWriter ;
    private readonly IStreamWriter streamWriter ;
    private IStreamSink responseStream ;
    /// <summary>
    /// When set and its B() reports true, ProcessData calls Flush on transferSource and drops the
    /// chunk instead of writing it.
    /// </summary>
    private readonly pIt transferState ;
    /// <summary>
    /// Set by SetTransferSource; StorageFactory.BuildSourceChain passes the outermost IPool of its
    /// chain. It must be set before ProcessData can reach the Flush call.
    /// </summary>
    private IPool transferSource;
    private readonly Logger logger ;
    /// <summary>
    /// Read from the Verbosity setting through StringUtil.tk with 0 as the second argument;
    /// LogBuffer logs only when it is 3 or more.
    /// </summary>
    private readonly int verbosity ;
    private string logFile;
    /// <summary>
    /// Passed unchanged to ConnectionConfigurator.LogRequest in WriteTriple.
    /// </summary>
    private readonly RecordList2<string> sensitiveParams ;
    /// <summary>
    /// Decides in WriteEncoded how many 401 replies pass before a body is accepted.
    /// </summary>
    private readonly AuthMode authMode;
    /// <summary>
    /// Created on first use in ParseEncodedChunk and reused for later chunks.
    /// </summary>
    private SamlRequestBuilder samlBuilder;
    /// <summary>
    /// Set by SetBufferDecoding; when true, ProcessData sends non-spooled chunks to
    /// ParseEncodedChunk instead of WriteBytes.
    /// </summary>
    private bool bufferDecoding;

    /// <summary>
    /// Used when ignoreCharset is set, or when DetectCharset does not report a valid result.
    /// </summary>
    private readonly string defaultEncoding ;
    /// <summary>
    /// When true, OnStatusUpdate neither reads the charset nor stores contentType, and InitDecoder
    /// skips detection.
    /// </summary>
    private readonly bool ignoreCharset ;

    private string sslServerCert ;


    /// <summary>
    /// Running count checked by LogBuffer, which stops logging once it reaches 1&lt;&lt;21, that is
    /// 2,097,152.
    /// </summary>
    private int loggedBytes = 0;
    /// <summary>
    /// Gates ProcessData, ProcessBuffer and the automatic close in OnCodeDetails; WriteEncoded sets
    /// it again on every status line.
    /// </summary>
    private bool acceptBody = true;
    /// <summary>
    /// Counts 401 replies over the handler's whole life and is never reset, so the thresholds in
    /// WriteEncoded span retries.
    /// </summary>
    private int authAttempts = 0;

    /// <summary>
    /// Built from the Content-Type charset in OnStatusUpdate, or lazily by InitDecoder when the
    /// first bytes arrive without one.
    /// </summary>
    private ChunkDecoder decoder ;
    private int statusCode ;

    private string contentType ;

    private long totalBytes = 0;
    /// <summary>
    /// Holds the content length given with the latest chunk; TakeTotalBytes adds it into totalBytes
    /// and clears it.
    /// </summary>
    private long currentBytes ;

    private readonly ConnectionSettings4 connection;

    /// <summary>        
    /// <c>Member</c> Whether this request/response is closed.
    /// </summary>
    protected internal bool closing;

    /// <summary>
    /// <c>Member</c> Exception that occurs when streaming the response body.
    /// </summary>
    public Exception lastError ;

    /// <summary>
    /// <c>Member</c> Buffer that keeps the start of the response for logging.
    /// </summary>
    private readonly ByteBuilder responseBuffer = new ByteBuilder();
    /// <summary>
    /// When true, OnCodeDetails closes the session on a status-1 callback; SetAutoRespond(false)
    /// keeps it open.
    /// </summary>
    private bool autoRespond = true;
    
    /// <summary>
    /// <c>ConnectionHandler2</c> Initializes a new instance of the ConnectionHandler2.
    /// </summary>
    /// <param name="pConnection"></param>
    public ConnectionHandler2(
      ConnectionSettings4 pConnection
    )
    {
      connection = pConnection ;
      verbosity = StringUtil.tk(pConnection.I("Verbosity"), 0) ;
      responseStream = pConnection.x() ;
      defaultEncoding = pConnection.W();      
      ignoreCharset = pConnection.n();      
      sensitiveParams = ConnectionConfigurator.BuildSensitiveParams(pConnection);
      authMode = ParseAuthMode(pConnection.I(""));
      // If reading either setting throws DetailedException, both fields are set to empty strings
      // so that neither stays null.
      try
      {
        sslServerCert = StringUtil.tQ(pConnection.I("SSLServerCert"), pConnection.I("SSLCert"));
        logFile = pConnection.I("Logfile");        
      }
      catch (DetailedException)
      {
        sslServerCert = "";
        logFile = "";
      }
      
      jsonWriter = pConnection.o() ;
      streamWriter = pConnection.m() ;
      logger = pConnection.bU() ;
      transferState = pConnection.bp() ;
    }

    /// <summary>
    ///  Closes this request/response.
    /// </summary>
    public virtual void CloseSession()
    {
        Close(false);
    }

    /// <summary>
    ///  Closes this request/response.
    /// </summary>
    public virtual void AbortSession()
    {
        Close(true) ;
    }

    /// <summary>
    /// Shared body of CloseSession and AbortSession; pForceClose reaches only decoder.Flush. The
    /// block runs only while no response stream is set, and it sets closing first. A second call,
    /// and later calls to ProcessData and ProcessBuffer, therefore do nothing.
    /// </summary>
    private void Close(bool pForceClose)
    {
      if (!closing && responseStream == null)
      {
        closing = true;
        // Each step has its own try so that a failure in the decoder does not skip the two writer
        // calls.
        try
        {
          if (decoder != null)
          {
            decoder.Flush(pForceClose) ;
          }
        }
        catch (Exception ex)
        {
          // do not rethrow
        }

        try
        {
          if (jsonWriter != null)
          {
            jsonWriter.bu() ;
          }
        }
        catch (Exception ex)
        {
          // do not rethrow
        }

        try
        {
          if (streamWriter != null)
          {
            streamWriter.O() ;
          }
        }
        catch (Exception ex)
        {
          // do not rethrow
        }
      }
    }

    /// <summary>
    /// Ignores its arguments and only moves currentBytes into totalBytes.
    /// </summary>
    public override void OnNumberDetails(int status, string message, string data)
    {
      TakeTotalBytes();
    }

    /// <summary>
    /// Passes the whole array as the range, so data must not be null.
    /// </summary>
    public override void OnChunkDetails(int status, string message, string a, long l, int count, byte[] data, bool[] knownObject)
    {
        ProcessData(status, l, count, data, 0, data.Length);
    }

    /// <summary>
    /// Writes occur only while acceptBody is true and the handler is not closed. They also happen
    /// only inside the httpStatusCode == 1 branch and only while no error is recorded. A set
    /// responseStream takes priority; otherwise a writer must exist. In both cases currentBytes is
    /// set to contentLength for the chunk.
    /// </summary>
    public virtual void ProcessData(int httpStatusCode, long contentLength, int pDataSize, byte[] pData, int pOffset, int pLength)
    {
      if (acceptBody && !closing) 
      {
        if(transferState != null && transferState.B()){
          transferSource.Flush();
          return;
        }
        
        if (httpStatusCode == 1) 
        {
          // This is the first http response status only, 
          // It is required to log the status line also
          this.LogBuffer(pData, pOffset, pLength);

        if (lastError == null) 
          {
            if(responseStream!=null) { // spool body
              currentBytes = contentLength;
              WriteToResponse(pData, pOffset, pLength);
            }
            else if (jsonWriter != null || streamWriter != null ) {
              currentBytes = contentLength;
              if(bufferDecoding){
                this.ParseEncodedChunk(pData, pOffset, pLength) ;
              }
              else {
                WriteBytes(pData, pOffset, pLength) ;
              }
            }
          }    
        }
      }
    }
    
    /// <summary>
    /// Totals the byte count first, so currentBytes is folded in even when no close follows.
    /// </summary>
    public override void OnCodeDetails(int status, string message, string data)
    {
      TakeTotalBytes();
      if (acceptBody && autoRespond && status == 1) //HTTP Response Status Line
      {
        CloseSession();
      }
    }

    /// <summary>
    /// Counting example for NTLM or Negotiate: the first and second 401 give authAttempts 1 and 2,
    /// so the body is dropped, and the third gives 3, so it is accepted. Digest accepts from the
    /// second 401. Other modes accept at once.
    /// </summary>
    public override void WriteEncoded(string httpVersion, int httpStatus, string httpMessage)
    {
      statusCode = httpStatus;
      if (httpStatus == 401)
      {
        authAttempts++;
        if (authMode == AuthMode.Digest)
        {
          acceptBody = authAttempts > 1;
        }
        else if (authMode == AuthMode.Ntlm || authMode == AuthMode.Negotiate)
        {
          acceptBody = authAttempts > 2;
        }
        else
        {
          acceptBody = true;
        }
      }
      else 
      {
        // A non-null error replaces lastError directly rather than going through RecordError, so
        // it overwrites an earlier error. CreateErrorFromCode returns null when building the error
        // throws.
        ParseErrorDetails ex = ErrorMapper.CreateErrorFromCode(httpStatus);
        if (ex != null) 
        {
          this.lastError = ex ;
        }
        acceptBody = true;
      }
    }

    /// <summary>
    /// Both a value for which vO holds and a value matching none of the names give AuthMode.Other;
    /// each match is tested with StringUtil.tA.
    /// </summary>
    private AuthMode ParseAuthMode(string pVal)
    {
      return 
        StringUtil.vO(pVal) ? AuthMode.Other :
        StringUtil.tA(pVal, "None")      ? AuthMode.None :
        StringUtil.tA(pVal, "Basic")     ? AuthMode.Basic :
        StringUtil.tA(pVal, "Digest")    ? AuthMode.Digest :
        StringUtil.tA(pVal, "NTLM")      ? AuthMode.Ntlm :
        StringUtil.tA(pVal, "Negotiate") ? AuthMode.Negotiate :
        AuthMode.Other;
    }
    
    /// <summary>
    /// Only a Content-Type header is handled, and only while ignoreCharset is false. The stored
    /// value is what ErrorMapper later passes to ResponseBuilder.
    /// </summary>
    public override void OnStatusUpdate(string pHdrName, string pHdrValue)
    {
      try
      {
        if (StringUtil.tA(pHdrName, "Content-Type") && ! ignoreCharset)
        {
          contentType = pHdrValue;
          int pos = pHdrValue.IndexOf("charset=");
          if (pos >= 0)
          {
            // Skips the eight characters of "charset=", so a match at index 10 puts the value's
            // start at 18.
            pos = pos + 8;
            int ind1 = pHdrValue.IndexOf(Convert.ToChar(59), pos);
            int ind2 = pHdrValue.IndexOf(Convert.ToChar(32), pos);
            string rawEncoding;
            // The value ends at whichever of the two delimiter characters comes first after the
            // start. If neither is found, the rest of the header is taken and trimmed.
            if (ind1 > 0 && ((ind2 >= 0 && ind1 < ind2) || ind2 < 0))
            {
              rawEncoding = StringSlicer.g(pHdrValue, pos, ind1);
            }
            else if (ind2 > 0)
            {
              rawEncoding = StringSlicer.g(pHdrValue, pos, ind2);
            }
            else 
            {
              rawEncoding = StringSlicer.j(pHdrValue, pos).Trim();
            }
            // Replaces any earlier decoder, so a later Content-Type header wins.
            decoder = new ChunkDecoder(rawEncoding, this);
            
          }
        }
      }
      catch (Exception ex)
      {
        // Clearing the decoder makes DecodeBytes build one through InitDecoder on the next bytes.
        this.decoder = null;
      }
    }

    /// <summary>
    /// isRetry[0] works as an in/out flag. While it is false, it becomes the result of validating
    /// data against sslServerCert. A DetailedException leaves it false.
    /// </summary>
    public override void HandleSslData(byte[] data, string curl, string operation, string url, bool[] isRetry)
    {
        if (!isRetry[0])
        {
            try {
                isRetry[0] = CertificateValidator.ValidateNamedCertificate(sslServerCert, logger, data, false);
            } catch(DetailedException wr) {
            }
        }
    }

    public override void OnIdentity(int status, string message)
    {
      ConnectionConfigurator.WriteLog(logger, status, message);
    }
    
    public override void WriteTriple(int status, string message, string data)
    {
      ConnectionConfigurator.LogRequest(connection, sensitiveParams, logger, status, message, data);
    }      

    /// <summary>
    /// Uses the same gate as ProcessData; decoded characters go to jsonWriter and then to the log
    /// buffer.
    /// </summary>
    public void ProcessBuffer(char[] cbuf, int offset, int len)
    {
      if (acceptBody && !closing)
      {             
        jsonWriter.be(cbuf, offset, len) ;
        
        AppendToBuffer(cbuf) ;
      }      
    }
    
    /// <summary>
    /// The size check comes before the append, so one append can take the buffer past 1024 bytes.
    /// At 1000 bytes, a 500-byte chunk ends at 1500. This buffer is what ErrorMapper.ThrowIfFailed
    /// parses.
    /// </summary>
    public void AppendToBuffer(char[] cbuf)
    {
      // log at most 1k only when needed
      if (responseBuffer.Length() < 1024)
      {
        try
        {
            byte[] bytes = StringUtil.xI(new string (cbuf));
            responseBuffer.AppendBytes(bytes, 0, bytes.Length);
        } catch(DetailedException wr) {
        }
      }
    }
    
    /// <summary>
    /// Goes straight to WriteBytes, without the acceptBody and closing checks that ProcessData
    /// applies.
    /// </summary>
    public override void OnBinaryBlock(byte[] data)
    {
      WriteBytes(data, 0, data.Length) ;
    }

    /// <summary>
    /// A stream-writer failure goes to RecordError, where the first error wins, and does not stop
    /// the decoding step that follows.
    /// </summary>
    public void WriteBytes(byte[] pBuf, int pOffset, int pLength)
    {
      if (streamWriter != null)
      {
        try
        {
          streamWriter.j(pBuf, pOffset, pLength);
        }
        catch (Exception ex)
        {
          RecordError(ex) ;
        }
      }
      if (jsonWriter != null)
      {
        DecodeBytes(pBuf, pOffset, pLength) ; 
      }
    }    

    /// <summary>
    /// Only an IOException is captured, and it overwrites lastError; other exceptions propagate to
    /// the caller.
    /// </summary>
    public void WriteToResponse(byte[] pBuf, int pOffset, int pLength)
    {
      try
      {
        if (responseStream != null)
        {
          responseStream.Vt(pBuf, pOffset, pLength) ;
        }
      }
      catch (System.IO.IOException e)
      {
        lastError = e ;
      }
    }
    
    private void LogBuffer(byte[] pBuf, int pOffset, int pLength)
    {
      if (loggedBytes < (1<<21))
      {
        if (logger != null && verbosity >= 3) 
        {
          logger.a(3, LogEntry.StorageLog, "Current buffer data:") ;
          logger.Q(3, LogEntry.StorageLog, pBuf, pOffset, pLength) ;
          loggedBytes += pBuf.Length ;
        }
      }
    }
    
    /// <summary>
    /// The builder is created once, with this handler as its IBlobWriter, and gets r(2) once; each
    /// chunk then goes through F and H.
    /// </summary>
    private void ParseEncodedChunk(
      byte[] pBuf, 
      int pOffset, 
      int pLength
    )
    {    
      if (samlBuilder == null) 
      {
        samlBuilder = new SamlRequestBuilder((IBlobWriter)this) ;
        samlBuilder.r(2) ;
      }
      samlBuilder.F(pBuf, pOffset, pLength);      
      samlBuilder.H();
    }
    
    private void DecodeBytes(
      byte[] pBuf, 
      int pOffset, 
      int pLength
    )
    {
      // Despite its name, localOffset carries the length of the range passed to the decoder.
      int localOffset = pLength ;      
      if (decoder == null) 
      {      
        // The first bytes may start with a prefix that detection reports. InitDecoder returns the
        // adjusted offset and length so that this prefix is not decoded.
        int[] ret = InitDecoder(pBuf, pOffset, localOffset) ;
        pOffset = ret[0] ;
        localOffset = ret[1] ;
      }
      
      try
      {
        decoder.Decode(pBuf, pOffset, localOffset) ;
      }
      catch (Exception ex)
      {
        RecordError(ex) ;
      }
    }

    /// <summary>
    /// Returns {offset, length}. When detection reports a valid result at index 3 for 100 bytes
    /// read from offset 0, it returns {3, 97}. When charset is ignored or detection is not valid,
    /// the input range comes back unchanged.
    /// </summary>
    private int[] InitDecoder(
      byte[] pBuf, 
      int pOffset, 
      int pLength
    )
    {        
      
      if (ignoreCharset)
      {
        decoder = new ChunkDecoder(defaultEncoding, this) ;
      }
      else 
      {
        bool[] isValid = new bool[1] ;
        int[] index = new int[1] ;
        string rawEncoding = DetectCharset(pBuf, defaultEncoding, isValid, index) ;
        
        if (isValid[0])
        {
          pLength -= index[0] ;
          pOffset = index[0] ;
        }
        
        decoder = new ChunkDecoder(rawEncoding, this) ;
      }

      return new int[] {pOffset, pLength};
    }
    
    /// <summary>
    /// Virtual so that subclasses can change detection. InitDecoder relies on pIsValid[0] and
    /// pPos[0] after the call.
    /// </summary>
    protected internal virtual string DetectCharset(byte[] pBuf, string pDefaultEncoding, bool[] pIsValid, int[] pPos)
    {      
      string result = StringUtil.UX(pBuf, pIsValid, pPos);
      
      if(pIsValid[0]) {
        return result ;
      }
      else {
        return pDefaultEncoding ;
      }      
    }
    
    public long GetCurrentBytes()
    {
      return currentBytes;
    }
    
    public int GetStatusCode()
    {
      return statusCode;
    }

    public string GetContentType()
    {
      return contentType;
    }
    
    public ByteBuilder GetResponseBuffer()
    {
      return responseBuffer;
    }
    
    public IStreamSink GetResponseStream()
    {
      return responseStream ;
    }
      
    /// <summary>
    /// A non-null stream switches ProcessData to spooling and keeps Close from running its cleanup.
    /// </summary>
    public void SetResponseStream(IStreamSink pNds) 
    {
      responseStream = pNds ;
    }
    
    public void SetTransferSource(IPool pDestination)
    {
      this.transferSource = pDestination;
    }
    
    public void SetBufferDecoding(bool value) 
    {
      bufferDecoding = value ;
    }

    public void SetAutoRespond(bool value)
    {
      autoRespond = value ;
    }
    
    /// <summary>
    /// Keeps the first error; WriteEncoded and WriteToResponse assign lastError directly and bypass
    /// this rule.
    /// </summary>
    public void RecordError(Exception ex)
    {      
      if (this.lastError == null)
      {
        this.lastError = ex;
      }
    }
    
    /// <summary>
    /// With totalBytes 1000 and currentBytes 500 it returns 1500 and clears currentBytes; a second
    /// call with no new chunk returns 1500 again.
    /// </summary>
    public long TakeTotalBytes()
    {
      totalBytes += currentBytes;
      currentBytes = 0;
      return totalBytes ;
    }
  }
}
