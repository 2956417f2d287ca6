/*
 * Turns exceptions raised during an HTTP exchange into the library's error types and throws them
 * again. p first tries to rebuild an error from the last response's status code, content type and
 * body through a JT parser. An Er is thrown as it is; any other exception goes to Rethrow, which
 * passes it to Jf.y and converts it. FromHttpError maps messages naming certain HTTP status codes
 * to Er, and c applies the same mapping but returns the result instead of throwing.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using MelmeTro;

namespace dwo240f
{
  /// <summary>
  ///   Utility class used to catch errors and transform them accordingly.
  /// </summary>
  internal sealed class VVJ
  {
    /// <summary>
    ///   Checks for any exceptions and wraps nonstandard exceptions before rethrowing them.
    ///   Uses the status code, content type and body of the response when available.
    /// </summary>
    /// <param name="exception">The exception extracted from the context.</param>
    /// <param name="settings">The connection settings.</param>
    /// <param name="response">The handler holding the last response.</param>
    /// <exception cref="Er" />
    public static void p(Exception exception, VVO settings, VVV response)
    {
      // Only non-Er exceptions with a response handler are rebuilt; an Er is thrown untouched.
      if (!(exception is Er) && response != null)
      {
        exception = WrapResponseError(exception, settings.QY(), response.F(), response.x(), response.R().S());
      }

      if (exception is Er)
      {
        throw (Er) exception;
      }

      Rethrow(exception, settings.w());
    }

    internal static Er Q(int statusCode)
    {
      try
      {
        // The parser is built without an item or content type, so only the status code decides.
        // Any failure is swallowed and yields null, which VVV.P treats as no error for that code.
        return CreateParser(null, null).e(statusCode);
      }
      catch (Exception ex)
      {
      }
      return null;
    }

    private static Exception WrapResponseError(Exception exc, RSBItem item, int statusCode, string contentType, byte[] body)
    {
      Exception e;

      try
      {
        // The original message is kept so it can be compared with the parsed explanation below.
        string msg = LA.hx(exc);
        
        JT jitGuesser = CreateParser(item, contentType);
        
        jitGuesser.l(statusCode);
        
        Er er = jitGuesser.S(body);

        string exp = LA.LU(jitGuesser.R(), "");
        string tok = jitGuesser.F();

        if (er != null)
        {
          // An Er with its own message is used directly. An Er with no message is wrapped in a new
          // Er built from the parsed token and explanation, with the parsed error attached through
          // b.
          if (!LA.Gh(LA.hx(er)))
          {
            e = er;
          }
          else
          {
            Er wrapped = new Er(tok, exp);
            wrapped.b(er);
            e = wrapped;
          }
        }
        else if (!LA.Gh(exp) && (!LA.ob(msg, exp, true)))
        {
          // If LA.ob matches the explanation against the message, the explanation alone is the
          // detail. Otherwise the message and a space come first, unless the message is empty. For
          // example, "Timeout" and "Server busy" give "Timeout Server busy".
          string det = (LA.ob(exp, msg, true)) ? exp : (LA.Gh(msg) ? "" : msg + " ") + exp;
          e = new RSBException(tok, det);
        }
        else
        {
          e = exc;
        }
      }
      catch (Exception exc2)
      {
        // A failure while parsing falls back to the original exception, so the first fault is not
        // replaced by a parser fault.
        e = exc;
      }

      return e;
    }

    /// <summary>
    ///   Logs the exception, wraps it and rethrows it.
    /// </summary>
    /// <param name="exc">The exception to be processed.</param>
    /// <param name="logFile">The log target.</param>
    /// <exception cref="RSBException" />
    private static void Rethrow(Exception exc, string logFile)
    {
      string[] lostConnectionClue = new string[] {"Cannot conclude ssl handshake", "Socket is closed"};

      Jf.y(exc, null, logFile, 500, "ERROR", true, lostConnectionClue);

      // Known HTTP status messages take precedence over the RSBException and EM wrapping below.
      Er er = FromHttpError(exc);

      if (er != null)
      {
        throw er;
      }

      if (exc is RSBException)
      {
        RSBException ex = (RSBException) exc;
        // The new RSBException keeps the code and details and chains the original as its inner
        // exception.
        throw new RSBException(ex.GetCode(), ex.GetDetails(), ex);
      }

      throw new EM(exc);
    }

    private static Er FromHttpError(Exception exc)
    {
      string message = LA.hx(exc);

      Er e;
      // The checks run in order and the first match supplies the Er code, while the full message
      // is kept. For example, a message matching "HTTP protocol error. 503" gives code "503".
      if (LA.ob(message, "HTTP protocol error. 429", true))
      {
        e = new Er("429", message);
      }
      else if (LA.ob(message, "HTTP protocol error. 502", true))
      {
        e = new Er("502", message);
      }
      else if (LA.ob(message, "HTTP protocol error. 503", true))
      {
        e = new Er("503", message);
      }
      else if (LA.ob(message, "HTTP protocol error. 504", true))
      {
        e = new Er("504", message);
      }
      else if (LA.ob(message, "HTTP protocol error. 524", true))
      {
        e = new Er("524", message);
      }
      else
      {
        e = null;
      }

      return e;
    }

    private static JT CreateParser(RSBItem item, string contentType)
    {
      VJ tk = new VJ();

      if (item != null)
      {
        tk.WF(item);
      }

      // A null content type becomes an empty string before it reaches the parser.
      JT jitGuesser = new JT(LA.LU(contentType, ""), tk);
      return jitGuesser;
    }

    internal static bool a(Exception exc)
    {
      // The message is normalized by LA.jB before the substring checks for "interrupted" or
      // "aborted".
      string msg = LA.jB(LA.hx(exc));
      bool ret = msg.Contains("interrupted") || msg.Contains("aborted");
      return ret;
    }

    internal static RSBException c(Exception exc)
    {
      RSBException ret;

      if (exc is RSBException)
      {
        ret = (RSBException) exc;
      }
      else
      {
        
        Er er = FromHttpError(exc);
        if (er != null)
        {
          ret = er;
        }
        else
        {
          // Anything unmatched becomes a generic RSBException with code "500" and the original
          // message.
          ret = new RSBException("500", LA.hx(exc));
        }
      }

      return ret;
    }
  }
}
