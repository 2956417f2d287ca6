/*
 * Turns failures of an HTTP call into the driver's exception types. ThrowIfFailed first tries to
 * build a richer error from the handler's status code, content type and logged response bytes
 * through a ResponseBuilder. It rethrows a ParseErrorDetails as it is and hands anything else to
 * ThrowMapped. ThrowMapped runs ConnectionErrors.ValidateConnection, turns five protocol-error
 * messages into ParseErrorDetails, and wraps what remains. CreateErrorFromCode is what
 * ConnectionHandler2.WriteEncoded uses to turn a status code into a stored error.
 */
using System;

namespace DataProvider
{
  /// <summary>
  ///  ErrorMapper handles exceptions resulting from
  ///  API calls.
  /// </summary>
  internal sealed class ErrorMapper
  {
    /// <summary>
    /// <c>ThrowIfFailed</c> Parses the HTTP call exception
    /// and throws the matching driver exception.
    /// </summary>
    /// <param name="ex"></param>
    /// <param name="pConn"></param>
    /// <param name="pCallResult"></param>
    public static void ThrowIfFailed(
      Exception ex, 
      ConnectionSettings4 pConn, 
      ConnectionHandler2 pCallResult
    )
    {
      // The rebuild is skipped when the error is already a ParseErrorDetails or no handler is
      // given. The handler's content type is passed in the pErrQueryString slot.
      if (! (ex is ParseErrorDetails) && pCallResult != null) 
      {
        ex = ParseHttpError(
               ex, 
               pConn.bC(), 
               pCallResult.GetStatusCode(), 
               pCallResult.GetContentType(), 
               pCallResult.GetResponseBuffer().ToArray()
             ) ;
      }

      // ParseHttpError can itself return a ParseErrorDetails, so the type is checked again after
      // it.
      if (ex is ParseErrorDetails) 
      {
        throw (ParseErrorDetails)ex ;
      }

      // Every path in ThrowMapped ends in a throw, so ThrowIfFailed does not return normally.
      ThrowMapped(ex, pConn.U()) ;
    }
            
    /// <summary>
    /// Uses a builder with no auth info and an empty query string, and returns null instead of
    /// throwing if the builder fails.
    /// </summary>
    internal static ParseErrorDetails CreateErrorFromCode(
      int errorStatus
    )
    {
      try 
      {
        return CreateResponseBuilder(null, null).CreateStatusError(errorStatus) ;
      } 
      catch (Exception) 
      {
        return null ;
      }
    }

    /// <summary>
    /// <c>ParseHttpError</c> Parses the HTTP error response to determine the type of exception.
    /// </summary>
    /// <param name="ex"></param>
    /// <param name="pAuthInfo"></param>
    /// <param name="pErrStatus"></param>
    /// <param name="pErrQueryString"></param>
    /// <param name="pResponseBody"></param>
    private static Exception ParseHttpError(
      Exception ex, 
      AttributeCollection2 pAuthInfo, 
      int pErrStatus,
      string pErrQueryString,
      byte[] pResponseBody
    )
    {
      // Prefers the builder's exception, used as it is when vO is false for its xB text. Otherwise
      // its fields are copied into a new ParseErrorDetails carrying the raw body and parsed text.
      // Without one, a DetailedException is built from the parsed message when that message passes
      // the tC test. Any failure returns the original ex.
      Exception result;

      try
      {
        string exMessageOnly = StringUtil.xB(ex);
        string origErrBody;
        string parsedErrMsg;
        ParseErrorDetails rawArtExc, jdbcExc;
        String nexterrmsg;

        ResponseBuilder sr = CreateResponseBuilder(pAuthInfo, pErrQueryString);
        sr.SetStatusCode(pErrStatus);
        rawArtExc = sr.ParseBytes(pResponseBody);

        parsedErrMsg = StringUtil.tQ(sr.GetErrorText(),"");       
        origErrBody = sr.GetLastError();
        
        if (rawArtExc != null) 
        {
          if (!StringUtil.vO(StringUtil.xB(rawArtExc)))
          {
            result = rawArtExc ; 
          }
          else 
          {
            jdbcExc = new ParseErrorDetails(origErrBody, parsedErrMsg) ;
            jdbcExc.CopyFrom(rawArtExc) ;
            result = jdbcExc ;
          }
          
        }
        else if (!StringUtil.vO(parsedErrMsg) && !StringUtil.tC(exMessageOnly, parsedErrMsg, true))
        {
          // When tC(parsedErrMsg, exMessageOnly, true) holds, the parsed text is used alone.
          // Otherwise the original message, a space and the parsed text are joined, so "Timeout"
          // and "Bad key" give "Timeout Bad key".
          nexterrmsg = (StringUtil.tC(parsedErrMsg, exMessageOnly, true)) ? parsedErrMsg : (StringUtil.vO(exMessageOnly) ? "" : exMessageOnly + " ") + parsedErrMsg ;
          result = new DetailedException(origErrBody, nexterrmsg) ;
        }
        else 
        {
          result = ex;
        }
      } 
      catch (Exception) 
      {
        // do not rethrow
        result = ex;
      }
      return result;
    }

    /// <param name="ex"></param>
    /// <param name="pConnSection"></param>
    private static void ThrowMapped(
      Exception ex,
      string pConnSection
    )
    {
      // These two message fragments go to ValidateConnection together with the section name, the
      // code 500 and the level "ERROR".
      string[] abortedMsgs = new string[] { "Cannot conclude ssl handshake", "Socket is closed" };

      ConnectionErrors.ValidateConnection(ex, null, pConnSection, 500, "ERROR", true, abortedMsgs);            
       
      ParseErrorDetails rawArtExc = MapProtocolError(ex);
      if (rawArtExc != null) 
      {
        throw rawArtExc ;
      }
      
      // A DetailedException is rebuilt from its code and details, with the original passed as the
      // third argument; anything else becomes a ParseException.
      if (ex is DetailedException) 
      {
        DetailedException rex = (DetailedException) ex ;
        throw new DetailedException(rex.GetCode(), rex.GetDetails(), rex) ;
      }

      throw new ParseException(ex) ;
    }

    /// <summary>
    /// The error code is the one named in the matched message, for example "429"; a message that
    /// matches none of the five gives null.
    /// </summary>
    private static ParseErrorDetails MapProtocolError(Exception pSysException)
    {
      string origMsg = StringUtil.xB(pSysException);
      return 
        StringUtil.tC(origMsg, "HTTP protocol error. 429", true) ? new ParseErrorDetails("429", origMsg) :
        StringUtil.tC(origMsg, "HTTP protocol error. 502", true) ? new ParseErrorDetails("502", origMsg) :
        StringUtil.tC(origMsg, "HTTP protocol error. 503", true) ? new ParseErrorDetails("503", origMsg) :
        StringUtil.tC(origMsg, "HTTP protocol error. 504", true) ? new ParseErrorDetails("504", origMsg) :
        StringUtil.tC(origMsg, "HTTP protocol error. 524", true) ? new ParseErrorDetails("524", origMsg) :
        (ParseErrorDetails) null;
    }
    
    /// <summary>
    /// Retry settings are copied into the request only when auth info is given.
    /// </summary>
    private static ResponseBuilder CreateResponseBuilder(AttributeCollection2 pAuthInfo, string pErrQueryString) 
    {
      HttpRequest2 authInfo = new HttpRequest2() ;
      if (pAuthInfo != null) { authInfo.ApplyRetrySettings(pAuthInfo) ; }
      return new ResponseBuilder(StringUtil.tQ(pErrQueryString, ""), authInfo);
    }
    
    internal static bool IsAbortError(Exception ex)
    {
      // The underlying library has no abort API, so an aborted call is recognized by its message
      string exMessageOnly = StringUtil.vS(StringUtil.xB(ex));
      // Matches either word as a substring of the text that vS returns.
      return (exMessageOnly.Contains("interrupted") || exMessageOnly.Contains("aborted"));
    }

    /// <summary>
    /// Returns a DetailedException as it is, then tries the protocol-message mapping, and otherwise
    /// wraps the message with code "500".
    /// </summary>
    internal static DetailedException ToWebException(Exception ex)
    {
      DetailedException result;
      if (ex is DetailedException)
      {
        result = (DetailedException) ex;
      }
      else
      {
        ParseErrorDetails rawArtExc = MapProtocolError(ex) ;
        if (rawArtExc != null) 
        {
          result = rawArtExc;
        }
        else 
        {
          result = new DetailedException("500", StringUtil.xB(ex));
        }
      }
      return result;
    }

    public ErrorMapper()
    {
    }
    
  }

}
