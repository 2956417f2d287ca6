/*
 * Forwards each response callback to an HttpRequestHandler2. After most callbacks it closes that
 * handler once Clock.O() reaches a deadline. The deadline is an absolute value set by SetTimeout
 * and compared directly with Clock.O(), and -1 turns the check off. The error, warning,
 * certificate and Kerberos callbacks forward without checking.
 */
using System.Security;


namespace QueryEngine {
  internal class ThrottledWriter: IBodyFormatter, IFeedValueListener {
    private HttpRequestHandler2 handler;
    private long deadline;
    private bool finished;


    public ThrottledWriter(HttpRequestHandler2 target) {
      handler = target;
      // -1 means there is no deadline until SetTimeout is called.
      deadline = -1L;
    }


    public void SetTimeout(long value) {
      deadline = value;
    }


    public bool IsFinished() {
      return finished;
    }


    /// <summary>
    /// finished stops a second Close. Once set it stays true, and IsFinished reports it.
    /// </summary>
    private void CheckDeadline() {
      if (deadline == -1L || finished) {
        return;
      }

      if (Clock.O() >= deadline) {
        finished = true;

        handler.Close();
      }
    }


    public void LogStatus(int code, string text) {
      handler.OnStatus(code, text);

      CheckDeadline();
    }


    public void LogEntry(string name, int code, string text) {
      handler.OnLog(name, code, text);

      CheckDeadline();
    }


    public void LogRaw(int code, string text) {
      handler.OnError(code, text);
    }


    public void LogPlain(int code, string text) {
      handler.OnWarning(code, text);
    }


    public void LogMessage(string name, string value) {
      handler.OnHeader(name, value);

      CheckDeadline();
    }


    public void LogFlags(string location, bool[] flags) {
      handler.OnRedirect(location, flags);

      CheckDeadline();
    }


    public void LogRecord(string name, string value, string domain, string path, string expires, bool secure) {
      handler.OnSetCookie(name, value, domain, path, expires, secure);

      CheckDeadline();
    }


    public void LogCount(string protocol, int code, string text) {
      handler.OnResponseCode(protocol, code, text);

      CheckDeadline();
    }


    public void LogCode(int value) {
      handler.OnRequestProgress(value);

      CheckDeadline();
    }


    public void LogResult(int value) {
      handler.OnTransferProgress(value);

      // Only a zero value triggers the deadline check.
      if (value == 0) {
        CheckDeadline();
      }
    }


    public void LogBinary(int direction, long offset, int length, byte[] data) {
      handler.OnBytesReceived(direction, offset, length, data);

      CheckDeadline();
    }


    public void LogText(string text) {
      handler.OnStatusUpdate(text);

      CheckDeadline();
    }


    public void LogBytes(byte[] certificate, string subject, string issuer, string status, bool[] accept) {
      handler.OnServerCertificate(certificate, subject, issuer, status, accept);
    }


    public void LogDetail(int level, string message, string type) {
      handler.OnKerberosLog(level, message, type);
    }
  }
}
