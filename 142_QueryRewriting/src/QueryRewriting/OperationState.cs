/*
 * Tracks one paged or long-running operation: flags for more data, completion, abort and start, an
 * error code, a percentage, and three text tokens for current, next and cursor. Reset, run by the
 * constructor, returns all of them to their starting values.
 */
using QueryRewriting;

namespace QueryRewriting {
  internal sealed class OperationState {
    private bool hasMore = false;

    private bool isComplete = false;

    private bool isAborted = false;

    private bool isStarted = false;

    private int errorCode = 0;

    private int progressPercent = 0;

    private TextBuffer token = new TextBuffer();

    private TextBuffer nextToken = new TextBuffer();

    private TextBuffer cursor = new TextBuffer();

    public OperationState() {
      Reset();
    }

    /// <summary>
    /// A new field needs a line here too, or it survives Reset.
    /// </summary>
    public void Reset() {
      hasMore = false;
      isComplete = false;
      isAborted = false;
      isStarted = false;
      errorCode = 0;
      progressPercent = 0;
      token.i();
      nextToken.i();
      cursor.i();
    }

    public string GetToken() {
      string value = token.L();
      return value;
    }

    public void SetToken(string value) {
      token.U(value);
    }

    public void SetHasMore(bool value) {
      hasMore = value;
    }

    public void SetIsComplete(bool value) {
      isComplete = value;
    }

    public bool GetIsAborted() {
      bool value = isAborted;
      return value;
    }

    public void SetIsAborted(bool value) {
      isAborted = value;
    }

    public void SetIsStarted(bool value) {
      isStarted = value;
    }

    public int GetErrorCode() {
      int value = errorCode;
      return value;
    }

    public void SetErrorCode(int value) {
      errorCode = value;
    }

    public string GetNextToken() {
      string value = nextToken.L();
      return value;
    }

    public void SetNextToken(string value) {
      nextToken.U(value);
    }

    public string GetCursor() {
      string value = cursor.L();
      return value;
    }

    public void SetCursor(string value) {
      cursor.U(value);
    }

    /// <summary>
    /// There is no range check; values outside 0 to 100 are stored as given.
    /// </summary>
    public void SetProgressPercent(int value) {
      progressPercent = value;
    }

    /// <summary>
    /// Shallow copy: flags and numbers are independent, but the token, nextToken and cursor buffers
    /// are shared with the source.
    /// </summary>
    public object Clone() {
      object copy = MemberwiseClone();
      return copy;
    }
  }
}
