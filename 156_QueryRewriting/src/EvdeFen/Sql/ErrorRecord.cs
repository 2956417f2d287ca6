using System;
using System.Collections.Generic;
using System.Diagnostics;
using QueryRewriting;

namespace EvdeFen.Sql {
  /// <summary>
  /// An error recorded in a database warning or exception.
  /// </summary>
  [Serializable()]
  internal class ErrorRecord {
    #region Properties

    // http.*
    /// <summary>
    /// Property identifying the request URL.
    /// </summary>
    public const String PRP_HTTP_URL = "http.url";

    /// <summary>
    /// Property identifying the request method.
    /// </summary>
    public const String PRP_HTTP_METHOD = "http.method";

    /// <summary>
    /// Property identifying the response status code.
    /// </summary>
    public const String PRP_HTTP_CODE = "http.status_code";

    // tcp.*
    /// <summary>
    /// Property identifying the connection endpoint IP address.
    /// </summary>
    public const String PRP_TCP_SERVER = "tcp.address";

    /// <summary>
    /// Property identifying the connection endpoint port number.
    /// </summary>
    public const String PRP_TCP_PORT = "tcp.port";

    // tls.*
    /// <summary>
    /// Property identifying the server SSL certificate subject.
    /// </summary>
    public const String PRP_SSL_SERVERCERT = "tls.server_certificate";

    // exception.*
    /// <summary>
    /// Property identifying the query text (as data was sent to the server).
    /// </summary>
    public const String PRP_SQL_TEXT = "sql.text";

    /// <summary>
    /// Property identifying the exception description, as provided by the External Service.
    /// </summary>
    public const String PRP_EXCEPTION_MESSAGE = "exception.message";

    /// <summary>
    /// Property identifying the internal error code.
    /// </summary>
    public const String PRP_EXCEPTION_CODE = "exception.code";

    /// <summary>
    /// Property identifying the OAuth error name.
    /// </summary>
    public const String PRP_OAUTH_ERR = "oauth.error";

    /// <summary>
    /// Property identifying the OAuth error description.
    /// </summary>
    public const String PRP_OAUTH_ERR_DESC = "oauth.error.description";

    /// <summary>
    /// Property identifying the OAuth error uri.
    /// </summary>
    public const String PRP_OAUTH_ERR_URI = "oauth.error.uri";

    /// <summary>
    /// Property identifying the client's exception sqlstate.
    /// </summary>
    public const String PRP_EXCEPTION_SQLSTATE = "exception.sqlstate";

    /// <summary>
    /// Property identifying the primary SQL code returned by the server
    /// </summary>
    public const String PRP_EXCEPTION_SERVER_SQLSTATE = "exception.server_sqlstate";

    /// <summary>
    /// Property identifying the secondary SQL code returned by the server
    /// </summary>
    public const String PRP_EXCEPTION_VENDOR_CODE = "exception.vendor_code";

    /// <summary>
    /// Property identifying the required fields for the action taken.
    /// </summary>
    public const String PRP_EXCEPTION_REQUIRED_COLUMNS = "exception.required_columns";

    #endregion

    /// <summary>
    /// Format of a stack frame location: type, method, file and line.
    /// </summary>
    public const String STACK_FRAME_FORMAT = "  at {0}.{1} ({2}:{3})";

    /// <summary>
    /// A descriptive message that should be displayed on the error record.
    /// </summary>
    private String _message;

    /// <summary>
    /// The origin of the error.
    /// </summary>
    private ErrorCode _source;

    /// <summary>
    /// A 32-bit, signed error code.
    /// </summary>
    private int _code;

    /// <summary>
    /// Collection of properties, associated with this error. Properties "context" the error.
    /// These properties describe things like "the connection string", "the server response", etc...
    /// There is no defined contents for this collection. Values and keys will vary based on
    /// the source and type of error.
    /// </summary>
    private Dictionary<String, String> _properties = new Dictionary<String, String>();

    /// <summary>
    /// Formatted location in source where the error was thrown/reported.
    /// </summary>
    private String _stackFrame;

    /// <summary>
    /// Infers the error source from an error code.
    /// </summary>
    public static ErrorCode ToErrorSource(int code) {
      // The code is reduced to a category number first; categories 5 and 7 and any other value
      // fall through to General.
      switch (ErrorCodeMapper.I(code)) {
        case 1:
          return ErrorCode.Driver;
        case 2:
          return ErrorCode.Server;
        case 3:
          return ErrorCode.Query;
        case 4:
          return ErrorCode.Network;
        case 6:
          return ErrorCode.Authentication;
        case 8:
          return ErrorCode.Configuration;
        default:
          return ErrorCode.General;
      }
    }

    /// <summary>
    /// Formats the stack frame of a caller.
    /// </summary>
    /// <param name="sourceOffset">Number of frames to skip above the caller.</param>
    /// <returns>The formatted frame; null if there is no such frame.</returns>
    public static String CaptureStackFrame(int sourceOffset) {
      // Frame 0 is this method, so index 1 is the immediate caller; each extra offset skips one
      // more frame, e.g. an offset of 1 reports the caller's caller.
      int callerStackFrameIndex = 1 + sourceOffset;
      StackTrace st = new StackTrace(true);
      // A trace shorter than the requested depth yields null rather than an out-of-range frame.
      if (st.FrameCount > callerStackFrameIndex) {
        StackFrame sf = st.GetFrame(callerStackFrameIndex);
        // The trace is built with file information, but file name and line can still be null or
        // zero when no debug symbols are available.
        return StringUtil2.Bp(STACK_FRAME_FORMAT, false, new Object[] { sf.GetMethod().DeclaringType.FullName,
          sf.GetMethod().Name, sf.GetFileName(), sf.GetFileLineNumber() });
      } else {
        return null;
      }
    }

    /// <summary>
    /// Returns the first line of an exception's stack trace.
    /// </summary>
    /// <param name="ex">The exception to read the stack trace from.</param>
    /// <returns>The first stack line; null if there is no stack trace.</returns>
    public static String FirstStackLine(Exception ex) {
      String result = null;
      String fullSt = ex.StackTrace;
      // Null or empty traces (an exception that was never thrown) return null.
      if (!String.IsNullOrEmpty(fullSt)) {
        result = fullSt;
        int newLine = result.IndexOf('\n');
        if (newLine != -1) {
          // Only the text before the first newline is kept and trimmed, which also drops a
          // trailing carriage return.
          result = result.Substring(0, newLine).Trim();
        }
      }
      return result;
    }

    /// <summary>
    /// Constructor used by the builder.
    /// </summary>
    protected ErrorRecord() {
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="source">Diagnostic source</param>
    /// <param name="code">The computer-readable code for error (negative for warnings)</param>
    /// <param name="message">A descriptive message for the error</param>
    /// <param name="stackFrame">"file:line" for the location deducted</param>
    public ErrorRecord(ErrorCode source, int code, String message, String stackFrame) {
      // The stack frame is stored as given and may be null; WriteTo then skips its line.
      _source = source;
      _code = code;
      _message = message;
      _stackFrame = stackFrame;
    }

    /// <summary>
    /// Constructs instance of ErrorRecord
    /// </summary>
    /// <param name="source">Error source</param>
    /// <param name="code">Error code</param>
    /// <param name="message">Error message</param>
    public ErrorRecord(ErrorCode source, int code, String message) : this(source, code, message, 
                                                                 CaptureStackFrame(1)) {}

    /// <summary>
    /// Constructs instance of ErrorRecord
    /// </summary>
    /// <param name="code">Error code</param>
    /// <param name="message">Error message</param>
    public ErrorRecord(int code, String message) : this(ToErrorSource(code), code, message, CaptureStackFrame(1)) { }

    /// <summary>
    /// Constructs instance of ErrorRecord
    /// </summary>
    /// <param name="source">Error source</param>
    /// <param name="message">Error message</param>
    public ErrorRecord(ErrorCode source, String message) : this(source, 0, message, CaptureStackFrame(1)) {}

    /// <summary>
    /// Constructs instance of ErrorRecord
    /// </summary>
    /// <param name="message">Error message</param>
    public ErrorRecord(String message) : this(ErrorCode.Information, 0, message, CaptureStackFrame(1)) {}

    /// <summary>
    /// The diagnostic source where the error originated
    /// </summary>
    /// <returns>Error diagnostic source</returns>
    public ErrorCode GetSource() {
      return _source;
    }

    /// <summary>
    /// A computer-readable number identifying the error condition.
    /// </summary>
    /// <returns>Error code</returns>
    public int GetCode() {
      return _code;
    }

    /// <summary>
    /// The vendor's internal error code
    /// </summary>
    /// <returns>Vendor Code</returns>
    public int GetVendorCode() {
      // The vendor code lives only in the property list, never in a field, so a record without
      // that property reports 0.
      var property = this.GetProperty(PRP_EXCEPTION_VENDOR_CODE);
      if (StringUtil2.CZ(property)) {
         return 0; // a sane default
      }

      // Text that cannot be parsed as a number also yields 0 instead of an exception.
      try {
        return StringUtil2.uB(property, 0);
      } catch (LogException) { // propagated thrown error
        return 0; // not the data we were looking for
      }
    }

    /// <summary>
    /// The message for the trace event.
    /// </summary>
    /// <returns>Description of error</returns>
    public String GetMessage() {
      return _message;
    }

    /// <summary>
    /// Associated stack frame ("file:line");
    /// </summary>
    /// <returns>Stack frame</returns>
    public String GetStackFrame() {
      return _stackFrame;
    }

    /// <summary>
    /// Returns a property associated with an error.
    /// </summary>
    /// <param name="name">Name of the property</param>
    /// <returns>Property value; null if not found.</returns>
    public String GetProperty(String name) {
      // Keys are compared with the dictionary's default ordinal, case-sensitive comparer.
      if (_properties.ContainsKey(name)) {
        return _properties[name];
      }
      return null;
    }

    /// <summary>
    /// Returns an enumeration of property names for error recorded in an error.
    /// </summary>
    /// <returns>List of properties</returns>
    public System.Collections.Generic.ICollection<String> GetPropertyNames() {
      // This is the live key collection, so adding properties while a caller iterates it will fail
      // the enumeration.
      return _properties.Keys;
    }

    /// <summary>
    /// Adds error to a print stream.
    /// The first line holds the source, the code (when not zero) and the message;
    /// with properties, the stack frame and one "key: value" line per property follow.
    /// </summary>
    /// <param name="output">Output print stream.</param>
    /// <param name="incProperties">Whether to include properties</param>
    public void WriteTo(TextBuilder output, Boolean incProperties) {
      output.Md(GetSource().ToString());
      // A zero code means no code, so the brackets are omitted, e.g. "Information message" instead
      // of "Driver [12] message".
      if (_code != 0) {
        output.Md(" [").Md(StringUtil2.kE(GetCode(), false)).Md("]");
      }
      // The message
      output.Md(" ").Md(GetMessage());

      if (incProperties) {
        // stack frame location
        if (_stackFrame != null) {
          // Lines are separated with CRLF whatever the platform's newline is.
          output.Md("\r\n").Md(GetStackFrame());
        }

        // each additional property (in the "key: value" format).
        foreach (String key in GetPropertyNames()) {
          String property = _properties[key];

          // A value spanning several lines is encoded so that each property stays on one "key:
          // value" line.
          if (property.Contains("\r") || property.Contains("\n")) {
            try {
              // If encoding fails, the raw multi-line value is written unchanged.
              property = "(encoded) " + StringUtil2.vt(property);
            } catch (EncodingException) {
              // keep the property as it is
            }
          }

          output.Md("\r\n").Md("  ");
          output.Md(key).Md(": ").Md(property);
        }
      }
    }

    /// <summary>
    /// Convert an error record to a description.
    /// </summary>
    /// <returns>A human readable description of the error.</returns>
    public String Format(Boolean includeProperties) {
      TextBuilder sb = new TextBuilder();
      WriteTo(sb, includeProperties);
      return sb.ToString();
    }

    /// <summary>
    /// Makes a minimally complete ErrorRecord from a .Net exception.
    /// <param name="e">Exception to convert to an error record.</param>
    /// </summary>
    public static ErrorRecordBuilder FromException(Exception e) {
      // The frame is read from the exception, not from the point of conversion, so it shows where
      // the exception was thrown.
      String stackFrame = FirstStackLine(e);
      ErrorRecordBuilder erec = new ErrorRecordBuilder()
        .WithSource(ErrorCode.Information)
        .WithCode(0)
        .WithMessage(StringUtil2.xq(e));

      if (e is LogException) {
        // Only LogException carries an internal code; other exceptions get no code property.
        erec.WithProperty(PRP_EXCEPTION_CODE, ((LogException) e).GetCode());
      }

      // An exception without a trace keeps the frame captured by the builder's constructor, which
      // points at this method.
      if (!StringUtil2.CZ(stackFrame)) {
        erec.WithStackFrame(stackFrame);
      }

      return erec;
    }

    /// <summary>
    /// Builder for ErrorRecord -- see ErrorRecord class for details on properties and field.
    /// </summary>
    public sealed class ErrorRecordBuilder {
      private static Object[] NoArgs = new Object[] { };

      /// <summary>
      /// ErrorRecord instance being built.
      /// </summary>
      private ErrorRecord _record;

      /// <summary>
      /// True only after the code has been set manually (vs automatically).
      /// </summary>
      private Boolean _codeSet = false;

      /// <summary>
      /// True only after the source has been set manually (vs automatically).
      /// </summary>
      private Boolean _sourceSet = false;

      /// <summary>
      /// Constructs an ErrorRecord Builder.
      /// </summary>
      public ErrorRecordBuilder() {
        _record = new ErrorRecord();
        // Skips the constructor's own frame so the default location is whoever created the
        // builder; WithStackFrame can override it.
        _record._stackFrame = CaptureStackFrame(1);
      }

      /// <summary>
      /// Sets the stack frame for an ErrorRecord.
      /// </summary>
      /// <param name="stackFrame">Stack frame: file:line</param>
      public ErrorRecordBuilder WithStackFrame(String stackFrame) {
        _record._stackFrame = stackFrame;
        return this;
      }

      /// <summary>
      /// Sets the source of an ErrorRecord (manually).
      /// </summary>
      /// <param name="source">Source of the ErrorRecord being built.</param>
      public ErrorRecordBuilder WithSource(ErrorCode source) {
        // Marking the source as set stops BuildRecord from inferring it from the code.
        _sourceSet = true;
        _record._source = source;
        return this;
      }

      /// <summary>
      /// Sets the code (manually).
      /// </summary>
      /// <param name="code">Code to set, and possibly defines the source (unless already manually set).</param>
      public ErrorRecordBuilder WithCode(int code) {
        // Only records the flag; the source is derived from the code later, in BuildRecord.
        _codeSet = true;
        _record._code = code;
        return this;
      }

      /// <summary>
      /// Sets the message for an ErrorRecord.
      /// </summary>
      /// <param name="message">Error message in its final form.</param>
      public ErrorRecordBuilder WithMessage(String message) {
        _record._message = message;
        return this;
      }

      /// <summary>
      /// Sets the message for an ErrorRecord.
      /// </summary>
      /// <param name="messageFmt">Formatted message.</param>
      /// <param name="args">Format arguments</param>
      public ErrorRecordBuilder WithMessageFormat(String messageFmt, params Object[] args) {
        // Unlike WithMessage, the text is passed through the formatter with the given arguments.
        _record._message = StringUtil2.Bp(messageFmt, true, args);
        return this;
      }

      /// <summary>
      /// Sets the message for an ErrorRecord.
      /// </summary>
      /// <param name="org">Organizational intent for the formatted message.</param>
      /// <param name="messageFmt">Format specification.</param>
      /// <param name="args">Format arguments</param>
      public ErrorRecordBuilder WithResourceMessage(ITextJoiner org, String messageFmt, params Object[] args) {
        _record._message = MessageFormatter.Y(org, messageFmt, args);
        return this;
      }

      /// <summary>
      /// Sets the message for an ErrorRecord.
      /// </summary>
      /// <param name="org">Organizational intent for the formatted message.</param>
      /// <param name="messageFmt">Format specification.</param>
      public ErrorRecordBuilder WithResource(IFormatter2 org, String messageFmt) {
        return WithMessage(org.FormatText(messageFmt, NoArgs));
      }

      /// <summary>
      /// Sets the message for an ErrorRecord.
      /// </summary>
      /// <param name="org">Organizational intent for the formatted message.</param>
      /// <param name="messageFmt">Format specification.</param>
      /// <param name="args">Format arguments</param>
      public ErrorRecordBuilder WithResourceFormat(IFormatter2 org, String messageFmt, params Object[] args) {
        // The resource text is fetched without arguments first, then formatted with the caller's
        // arguments.
        return WithMessageFormat(org.FormatText(messageFmt, NoArgs), args);
      }

      /// <summary>
      /// Sets a property for an ErrorRecord, but only when it is not null. ('=' associates key=value).
      /// </summary>
      /// <param name="key">Key for dictionary/map of key-value pairs</param>
      /// <param name="value">Value to set</param>
      public ErrorRecordBuilder WithProperty(String key, String value) {
        // A null value is ignored, so an existing entry under the same key is kept; an empty
        // string is stored.
        if (value != null) {
          _record._properties[key] = value;
        }
        return this;
      }

      /// <summary>
      /// Sets a property for an ErrorRecord, but only when it is not null or empty. ('=' associates key=value).
      /// </summary>
      /// <param name="key">Key for dictionary/map of key-value pairs</param>
      /// <param name="value">Value to set</param>
      public ErrorRecordBuilder WithPropertyIfValid(String key, String value) {
        // Null and empty values are both skipped.
        if (!StringUtil2.CZ(value)) {
          _record._properties[key] = value;
        }
        return this;
      }


      /// <summary>
      /// Sets a standard exception message property for an ErrorRecord. ('=' associates key=value).
      /// </summary>
      public ErrorRecordBuilder WithExceptionMessage() {
        // Copies the current message, so it must come after the message has been set.
        return WithProperty(PRP_EXCEPTION_MESSAGE, _record._message);
      }

      /// <summary>
      /// Builds an ErrorRecord
      /// </summary>
      public ErrorRecord BuildRecord() {
        // Without an explicit WithCode the code is forced to 0, discarding any earlier direct
        // assignment.
        if (!_codeSet) { // if no code
          _record._code = 0; // assign default code.
        }

        if (!_sourceSet) { // if no set source
          // With no explicit source, a zero code means Information and any other code is mapped by
          // ToErrorSource.
          if (_record._code == 0) { // check for information record
            _record._source = ErrorCode.Information; // assume information
          } else {
            _record._source = ErrorRecord.ToErrorSource(_record._code); // infer nature of record from the code
          }
        }

        return _record;
      }

      /// <summary>
      /// Returns the record as it has been built so far.
      /// </summary>
      public ErrorRecord Complete()
      {
        // Unlike BuildRecord, this applies no defaults, so source and code stay as set, or at
        // their field defaults.
        return _record;
      }
    }
  }
}
