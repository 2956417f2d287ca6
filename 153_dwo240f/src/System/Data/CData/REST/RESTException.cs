/*
 * Defines the provider's database exception, which carries a numeric code, an error kind and a SQL
 * state, puts the code in front of the message, and copies kind and SQL state into the exception's
 * Data dictionary under "ErrorKind" and "SqlState".
 */
namespace System.Data.CData.REST
{
    using System;
    using System.Data.Common;
    using System.Security.Permissions;
    using System.Runtime.Serialization;

    [Serializable()]
    public class RESTException : DbException
    {
        internal int code;

        internal int kind;

        internal string sqlState;

        public RESTException(int code, string message) : this(code, 0, "", message, null)
		{ }

		public RESTException(int code, string message, Exception innerException) : this(code, 0, "", message, innerException)
		{ }
		/// <summary>
		/// The base message is built as "[code] message"; for example, code 201 with "closed" gives
		/// "[201] closed".
		/// </summary>
		public RESTException(int code, int kind, string sqlState, string message, Exception innerException) : base("[" + code + "] " + message, innerException)
        {
			this.code = code;
			this.kind = kind;
			this.sqlState = sqlState;
			Data["ErrorKind"] = kind;
			Data["SqlState"] = sqlState;
		}

		public string SqlState {
			get {
				return sqlState;
			}
		}

		public ExceptionKind Kind {
			get {
				// Any kind value that ExceptionKind does not define is reported as OtherError.
				if (Enum.IsDefined(typeof(ExceptionKind), kind))
					return (ExceptionKind)kind;
				else
					return ExceptionKind.OtherError;
			}
		}

		protected RESTException(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
		{
			this.code = (int) info.GetValue("code", typeof(int));
		}

		[SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.SerializationFormatter)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Only code is written here, and the base call stores the standard exception state
			// such as the message and inner exception.
			info.AddValue("code", code);
			base.GetObjectData(info, context);
		}
    }
}
