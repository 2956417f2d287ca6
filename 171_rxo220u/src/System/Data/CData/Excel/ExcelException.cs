/*
 * Defines the provider's exception type, a DbException that carries a numeric code, a kind value
 * and an SQL state string. The code is prefixed to the message in brackets, kind and state are
 * copied into the Data dictionary, and serialization writes and reads back the code.
 */
using System;
using System.Data.Common;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace System.Data.CData.Excel
{
	[Serializable()]
	public class ExcelException : DbException
	{
		internal int		code;
		internal int		kind;
		internal string		sqlState;

		public ExcelException(int code, string message):this(code, 0, "", message, null)
		{
		}

		public ExcelException(int code, string message, Exception innerException):this(code, 0, "", message, innerException)
		{
		}

		/// <summary>
		/// Code 201 with message "closed" gives the message "[201] closed".
		/// </summary>
		public ExcelException(int code, int kind, string sqlState, string message, Exception innerException): base("[" + code + "] " + message, innerException)
		{
			this.code = code;
			this.kind = kind;
			this.sqlState = sqlState;
			Data["ErrorKind"] = kind;
			Data["SqlState"] = sqlState;
		}
		
		public string SqlState {
			get{
				return sqlState;
			}
		}

		public ExceptionKind Kind {
			get {
				// Any value not defined in ExceptionKind is reported as OtherError rather than
				// cast to an undefined enum value.
				if (Enum.IsDefined(typeof(ExceptionKind),kind))
					return (ExceptionKind)kind;
				else
					return ExceptionKind.OtherError;
			}
		}

		protected ExcelException(SerializationInfo info, StreamingContext ctxt) 
			: base(info, ctxt)
		{
			code = (int)info.GetValue("code", typeof(int));
		}
		
		[SecurityPermissionAttribute(SecurityAction.LinkDemand,Flags=SecurityPermissionFlag.SerializationFormatter)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The key must match the one read back in the serialization constructor.
			info.AddValue("code", code);

			base.GetObjectData(info, context);
		}
	}
}
