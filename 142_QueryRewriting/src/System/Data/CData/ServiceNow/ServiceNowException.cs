/*
 * Defines the provider's DbException, which carries a numeric code, an error kind and a SQL state,
 * and puts the bracketed code in front of the message text.
 */
using QueryRewriting;

namespace System.Data.CData.ServiceNow {
  using System;
  using System.Data;
  using System.Data.Common;
  using System.Runtime.Serialization;
  using System.Security.Permissions;

  [Serializable()]
  public class ServiceNowException : DbException {

    internal int code;
    internal int kind;
    internal string sqlState;

    public ServiceNowException(int code, string message)
      : this(code, 0, "", message, null) {
        return;
    }

    public ServiceNowException(int code, string message, Exception innerException)
      : this(code, 0, "", message, innerException) {
        return;
    }

    /// <summary>
    /// Code 201 with message "m" gives "[201] m"; kind and SQL state are also copied into Data
    /// under "ErrorKind" and "SqlState".
    /// </summary>
    public ServiceNowException(int code, int kind, string sqlState, string message, Exception innerException)
      : base("[" + code + "] " + message, innerException) {
        this.code = code;
        this.kind = kind;
        this.sqlState = sqlState;
        this.Data["ErrorKind"] = kind;
				this.Data["SqlState"] = sqlState;
    }

		public string SqlState {
			get {
				return sqlState;
			}
		}

    public ExceptionKind Kind {
      get {
        // Any number that ExceptionKind does not define falls back to OtherError instead of being
        // cast to an unnamed value.
        if(Enum.IsDefined(typeof(ExceptionKind), kind)) {
          return (ExceptionKind)kind;
        }
        return ExceptionKind.OtherError; 
      }
    }

    /// <summary>
    /// Only code is read back here; kind and sqlState are never stored, so after deserialization
    /// they hold 0 and null, while the base exception carries the Data entries.
    /// </summary>
    protected ServiceNowException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt) : base(info,ctxt) { 
      code = (int) info.GetValue("code", typeof(int));
      return;
    }

    [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.SerializationFormatter)]
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) { 
      info.AddValue("code", code);
      base.GetObjectData(info, context);
      return;
    }
  }
}
