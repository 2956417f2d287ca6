/*
 * Exception types for script errors, each carrying an error code and a detail string alongside the
 * message. LocatedScriptException adds the source file and line of a ScriptNode. The break,
 * read-only and rethrown subclasses only fix the code and message, or copy another error's values.
 */
using System;
namespace ODataConnector {
  internal class ScriptException : Exception {
    private string errorCode;
    private string detail;
    /// <summary>
    /// Detail defaults to "code -- message", with a null code shown as empty, e.g. "rsb:call -- The
    /// operation must be specified."
    /// </summary>
    public ScriptException(string code, string message) : base(message) {
      this.errorCode=code;
      this.detail=((code==null?"":code)+" -- "+message);
    }
    public ScriptException(string code, string message, Exception inner) : base(message,inner) {
      this.errorCode=code;
      this.detail=((code==null?"":code)+" -- "+message);
    }
    public ScriptException(string code, string message, string detail) : base(message) {
      this.errorCode=code;
      this.detail=detail;
    }
    public string GetMessageText() {
      string text=Message;
      return text;
    }
    public string GetDetail() {
      string text=this.detail;
      return text;
    }
    public void SetDetail(string detail) {
      this.detail=detail;
    }
    public string GetErrorCode() {
      string code=this.errorCode;
      return code;
    }
  }
  internal class LocatedScriptException : ScriptException {
    internal string SourceFile="";
    internal int SourceLine=0;
    internal ScriptNode SourceNode;
    /// <summary>
    /// The line is the node's c minus its source's chv, so 42 and 2 give " Line: 40". Without a
    /// node or source path the result is empty, and that empty string becomes the detail in place
    /// of "code -- message".
    /// </summary>
    private static string BuildLocation(ScriptNode node) {
      string location="";
      if (!(node==null || node.cgu.R==null)) {
        location="\n File: "+TextHelper.E(node.cgu.R)+"\n Line: "+(node.c-node.cgu.chv);
      }
      string result=location;
      return result;
    }
    internal LocatedScriptException(string code, string message, ScriptNode node) : base(code,message,BuildLocation(node)) {
      if (!(node==null || node.cgu==null)) {
        this.SourceFile=TextHelper.E(node.cgu.R);
        this.SourceLine=node.c-node.cgu.chv;
      }
      this.SourceNode=node;
    }
  }
  /// <summary>
  /// Shares its code and message with BreakSignalException; only the type differs, so a catch
  /// clause such as the one in ScriptElement.Execute can tell the two apart.
  /// </summary>
  internal sealed class BreakOutsideLoopException : LocatedScriptException {
    public BreakOutsideLoopException(ScriptNode node) : base("rsb:break","rsb:break can only be used within a loop or call.",node) {
    }
  }
  internal sealed class BreakSignalException : LocatedScriptException {
    internal BreakSignalException(ScriptNode node) : base("rsb:break","rsb:break can only be used within a loop or call.",node) {
    }
  }
  internal sealed class ReadOnlyItemException : ScriptException {
    internal ReadOnlyItemException() : base("rsb:item","This item cannot be modified.") {
    }
  }
  /// <summary>
  /// Copies only the code, message and detail; the inner exception and any source file, line and
  /// node are not carried over.
  /// </summary>
  internal sealed class RethrownScriptException : ScriptException {
    internal RethrownScriptException(ScriptException error) : base(error.GetErrorCode(),error.GetMessageText(),error.GetDetail()) {
    }
  }
}
