/*
 * Defines the exception the SharePoint data provider raises, built on the standard DbException.
 * Each instance carries a numeric code, an integer kind and a SQL state. The code is prefixed to
 * the message, and the kind and state are also copied into the Data dictionary. Custom
 * serialization writes and reads back only the code.
 */
using System;

namespace System.Data.CData.SharePoint {
  [Serializable]
  public class SharePointException : System.Data.Common.DbException {
    internal int code;
    internal int kind;
    internal string sqlState;

    /// <summary>
    /// Both short constructors pass kind 0, an empty SQL state and, here, no inner exception.
    /// </summary>
    public SharePointException(int code, string message) :
        this(code, 0, "", message, null) {
    }

    public SharePointException(int code, string message, Exception innerException) : this(code, 0, "", message, innerException) {
    }

    /// <summary>
    /// The base message gets the code in brackets, so code 5 with "Timeout" reads "[5] Timeout".
    /// </summary>
    public SharePointException(int code, int kind, string sqlState, string message, Exception innerException) : base("[" + code + "] " + message, innerException) {
      this.code = code;
      this.kind = kind;
      this.sqlState = sqlState;
      this.Data["ErrorKind"] = kind;
      this.Data["SqlState"] = sqlState;
    }

    public String SqlState {
      get { return sqlState; }
    }

    public ExceptionKind Kind {
      // Any stored kind that ExceptionKind does not define is reported as OtherError.
      get { return Enum.IsDefined(typeof(ExceptionKind), kind) ? (ExceptionKind)kind : ExceptionKind.OtherError; }
    }

    protected SharePointException(
      System.Runtime.Serialization.SerializationInfo info,
      System.Runtime.Serialization.StreamingContext ctxt)
        : base(info, ctxt) {
      code = (int)info.GetValue("code", typeof(int));
    }

    [System.Security.Permissions.SecurityPermission(
      System.Security.Permissions.SecurityAction.LinkDemand,
      Flags=System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
    public override void GetObjectData(
      System.Runtime.Serialization.SerializationInfo info,
      System.Runtime.Serialization.StreamingContext context) {
      // The key "code" must match the one the serialization constructor reads.
      info.AddValue("code", code);
      base.GetObjectData(info, context);
    }
  }
}
