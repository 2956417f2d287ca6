/*
 * Forwards each response event to a ResponseWriter and enforces an optional deadline. Most write
 * methods call CheckTimeout after forwarding. Once ArrayUtil.h() is no longer below the deadline,
 * timedOut latches and writer.F() is called. WriteError, WriteWarning, WriteRaw and WriteRecord
 * skip the check, and WriteFinal checks only for status 0.
 */
namespace QueryRewriting {
  internal class ResponseSink : ResponseSinkBase, IResponseSink
  {
    private ResponseWriter writer;
    /// <summary>
    /// -1 means no deadline. Otherwise SetTimeout's value is compared directly with ArrayUtil.h().
    /// </summary>
    private long deadline = -1;
    private bool timedOut = false;
    public ResponseSink(ResponseWriter target) {
      writer = target;
    }
    public void SetTimeout(long time) {
      deadline = time;
    }
    public bool IsTimedOut() {
      bool result = timedOut;
      return result;
    }
    private void CheckTimeout() {
      // Skipped when there is no deadline or the sink has already timed out. Since timedOut is
      // never reset, F() runs at most once per instance.
      bool check = deadline != -1 && !timedOut;
      if (!check) {
      }
      else {
        check = ArrayUtil.h() < deadline;
        if (!check) {
          timedOut = true;
          writer.F();
        }
      }
    }
    public void WriteStatusLine(int code, string text) {
      writer.E(code, text);
      CheckTimeout();
    }
    public void WriteNamedValue(string name, int index, string value) {
      writer.D(name, index, value);
      CheckTimeout();
    }
    public void WriteError(int code, string text) {
      writer.G(code, text);
    }
    public void WriteWarning(int code, string text) {
      writer.Y(code, text);
    }
    public void WriteText(string name, string value) {
      writer.M(name, value);
      CheckTimeout();
    }
    public void WriteFlags(string name, bool[] flags) {
      writer.i(name, flags);
      CheckTimeout();
    }
    public void WriteRequestLine(string method, string path, string protocol, string host, string query, bool secure) {
      writer.S(method, path, protocol, host, query, secure);
      CheckTimeout();
    }
    public void WriteBinding(string name, int index, string value) {
      writer.P(name, index, value);
      CheckTimeout();
    }
    public void WriteCount(int count) {
      writer.WK(count);
      CheckTimeout();
    }
    public void WriteFinal(int status) {
      writer.Wm(status);
      // Only a zero status runs the deadline check after writing.
      bool pending = !(status == 0);
      if (!pending) {
        CheckTimeout();
      }
    }
    public void WriteBlock(int index, long offset, int length, byte[] data) {
      writer.j(index, offset, length, data);
      CheckTimeout();
    }
    public void WriteLine(string line) {
      writer.WY(line);
      CheckTimeout();
    }
    public void WriteRaw(byte[] data, string name, string type, string encoding, bool[] flags) {
      writer.W(data, name, type, encoding, flags);
    }
    public void WriteRecord(int index, string name, string value) {
      writer.a(index, name, value);
    }
  }
}
