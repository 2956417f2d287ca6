/*
 * Defines the exception type this provider throws, plus a static catalog that builds those
 * exceptions from numeric codes. The exception stores a code, an error kind and an SQL state, and
 * prefixes its message with "[code] ". Each factory in ProviderErrors walks the inner-exception
 * chain to the first IErrorDetails it finds and copies that object's n() and K() results into the
 * kind and SQL state. Localize swaps a message for its catalog entry only for the supported
 * language, and Format hands the shared catalog instance to Messages.GetMessage.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.CData.AmazonS3;

namespace System.Data.CData.AmazonS3 {
  [Serializable]
  public class AmazonS3Exception : DbException {
    internal int code;
    internal int kind;
    internal string sqlState;

    /// <summary>
    /// Convenience overloads that pass kind 0 and an empty SQL state to the full constructor.
    /// </summary>
    public AmazonS3Exception(int code, string message) : this(code, 0, "", message, null) {}

    public AmazonS3Exception(int code, string message, Exception innerException) : this(code, 0, "", message, innerException) {}


    public AmazonS3Exception(int code, int kind, string sqlState, string message, Exception innerException)
      : base("[" + code + "] " + message , innerException) {
      this.code = code;
      this.kind = kind;
      this.sqlState = sqlState;
      // Copies kind and SQL state into Exception.Data so callers holding only a base Exception can
      // still read them.
      this.Data["ErrorKind"] = kind;
      this.Data["SqlState"] = sqlState;
    }

    public string SqlState {
      get {
        return this.sqlState;
      }
    }

    public ExceptionKind Kind {
      get {
        // Any stored kind that is not a defined ExceptionKind member is reported as OtherError.
        return Enum.IsDefined(typeof(ExceptionKind), kind) ? (ExceptionKind)kind : ExceptionKind.OtherError;
      }
    }

    // This constructor is needed for serialization.
    protected AmazonS3Exception(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) {
      // Restores only the "code" entry that GetObjectData writes.
      code = (int)info.GetValue("code", typeof(int));
    }

    /// <summary>
    /// LinkDemand requires the immediate caller to hold the SerializationFormatter permission.
    /// </summary>
    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags=System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      info.AddValue("code", code); 
      base.GetObjectData(info, context);
    }
  }
}

namespace DataProvider {
  internal class ProviderErrors : ErrorCatalogBase {
    /// <summary>
    /// Shared instance created once by the static constructor; Format passes it to
    /// Messages.GetMessage.
    /// </summary>
    static ProviderErrors P;
    static ProviderErrors() {
      P = new ProviderErrors();
    }

    Dictionary<string, string> ao = null;
    public ProviderErrors() {
      ao = new Dictionary<string, string>();
      ao.Add("More restrictions were provided than the requested schema ('{0}') supports.", "TBD");
      ao.Add("The command could not be executed within the specified timeout.", "TBD");
      ao.Add("The connection is already open.", "TBD");
      ao.Add("Cannot execute a command on a closed connection.", "TBD");
      ao.Add("You must specify a connection object before executing the command.", "TBD");
      ao.Add("Cannot read a closed data reader.", "TBD");
      ao.Add("Cannot access values on result set without calling Read() at least once.", "TBD");
      ao.Add("Cannot read past the last record in the result set.", "TBD");
      ao.Add("This method or property cannot be called on Null values.", "TBD");
      ao.Add("The specified command cannot be executed when offline.", "TBD");
      ao.Add("", "TBD");
      ao.Add("A connection must be opened before it can be tested.", "TBD");
      ao.Add("Invalid attempt to call NextResult when reader is closed.", "TBD");
      ao.Add("The requested collection ({0}) is not defined.", "TBD");
      ao.Add("The provider does not support bytes type now.", "TBD");
      ao.Add("Invalid parameters.", "TBD");
    }

    /// <summary>
    /// Maps a numeric code to its catalog text; codes not listed fall to the default branch.
    /// </summary>
    static string GetErrorMessage(int errorCode) {
      string errorMessage;
      switch (errorCode) {
        case 101:
          errorMessage = "The command could not be executed within the specified timeout."; break;
        case 200:
          errorMessage = "The connection is already open."; break;
        case 201:
          errorMessage = "Cannot execute a command on a closed connection."; break;
        case 240:
          errorMessage = "You must specify a connection object before executing the command."; break;
        case 300:
          errorMessage = "Cannot read a closed data reader."; break;
        case 301:
          errorMessage = "Cannot access values on result set without calling Read() at least once."; break;
        case 302:
          errorMessage = "Cannot read past the last record in the result set."; break;
        case 401:
          errorMessage = "This method or property cannot be called on Null values."; break;
        case 450:
          errorMessage = "The specified command cannot be executed when offline."; break;
        case 500:
          errorMessage = "";  break;
        default:
          errorMessage = ""; break;
      }
      return errorMessage;
    }

    /// <summary>
    /// Always uses provider code 500 and keeps the original exception's message and the exception
    /// itself as the inner exception.
    /// </summary>
    public static Exception WrapException(Exception ex) {
      int code = 0;
      string sqlstate = "";
      Exception temp = ex;
      // Stops at the first IErrorDetails from the outermost exception inward; if none is found,
      // kind stays 0.
      while (temp != null) {
        if (temp is IErrorDetails) {
          code = ((IErrorDetails)temp).n();
          sqlstate = ((IErrorDetails)temp).K();
          break;
        } else
          temp = temp.InnerException;
      }
      return new AmazonS3Exception(500, code, sqlstate, ex.Message, ex);
    }

    public string Localize(string dir, string message) {
      string format = message;
      // The lookup is skipped unless dir equals Messages.SupportedLanguage, so other languages get
      // the message back unchanged.
      if (dir.Equals(Messages.SupportedLanguage)) {
        string localFormat;
        // A message that is not a key, or whose entry is null, is returned as passed.
        if (ao.TryGetValue(message, out localFormat) && localFormat != null) {
          format = localFormat;
        }
      }
      return format;
    }

    public static string Format(string format, params object[] args) {
      return Messages.GetMessage(P, format, args);
    }

    public static DbException CreateDbException(int errorCode, string message, params object[] arg) {
      // Joins catalog text and caller text with "--", so code 300 with "x" gives "[300] Cannot
      // read a closed data reader.--x"; the inner exception is the first extra argument if it is
      // an Exception, otherwise null.
      return Create(errorCode, GetErrorMessage(errorCode) + "--" + message, ((arg != null && arg.Length > 0) ? arg[0] as Exception : null));
    }

    public static AmazonS3Exception CreateException(int errorCode) {
      return Create(errorCode, GetErrorMessage(errorCode), null);
    }

    public static AmazonS3Exception CreateExceptionWithMessage(int errorCode, string message) {
      return Create(errorCode, message, null);
    }

    public static AmazonS3Exception Create(int errorCode, string message, Exception ex) {
      int code = 0;
      string sqlstate = "";
      Exception temp = ex;
      // Same chain walk as WrapException, but the caller's errorCode and message are kept instead
      // of 500 and the inner exception's message.
      while (temp != null) {
        if (temp is IErrorDetails) {
          code = ((IErrorDetails)temp).n();
          sqlstate = ((IErrorDetails)temp).K();
          break;
        } else
          temp = temp.InnerException;
      }
      return new AmazonS3Exception(errorCode, code, sqlstate, message, ex);
    }
  }
}
