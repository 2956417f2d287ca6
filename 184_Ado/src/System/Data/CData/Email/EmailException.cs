/*
 * Provider exception whose message is prefixed with the bracketed code, so code 201 with message
 * "closed" becomes "[201] closed". The kind and SQL state are kept both in fields and in the Data
 * dictionary under "ErrorKind" and "SqlState", so handlers that only see a DbException can still
 * read them.
 */
using System;
using System.Data.Common;

namespace System.Data.CData.Email
{
	/// <summary>
	/// Provider exception carrying an error code, error kind and SQL state.
	/// </summary>
	[Serializable]
	public class EmailException : DbException
	{
		internal int code;
		internal int kind;
		internal string sqlState;

		public EmailException(int code, string message)
			: this(code, 0, "", message, null)
		{
		}

		public EmailException(int code, string message, Exception innerException)
			: this(code, 0, "", message, innerException)
		{
		}

		public EmailException(int code, int kind, string sqlState, string message, Exception innerException)
			: base("[" + code + "] " + message, innerException)
		{
			this.code = code;
			this.kind = kind;
			this.sqlState = sqlState;

			this.Data["ErrorKind"] = kind;
			this.Data["SqlState"] = sqlState;
		}

		public string SqlState
		{
			get
			{
				return sqlState;
			}
		}

		/// <summary>
		/// Any stored integer that is not a defined ExceptionKind value maps to OtherError instead
		/// of being cast to an undefined enum value.
		/// </summary>
		public ExceptionKind Kind
		{
			get
			{
				if (Enum.IsDefined(typeof(ExceptionKind), kind) == true)
				{
					return (ExceptionKind)kind;
				}
				else
				{
					return ExceptionKind.OtherError;
				}
			}
		}

		// This constructor is needed for serialization.
		protected EmailException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
			: base(info, ctxt)
		{
			// Reads back the "code" entry written by GetObjectData; both sides must use the same
			// key.
			code = (int)info.GetValue("code", typeof(int));
		}

		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			info.AddValue("code", code);
			base.GetObjectData(info, context);
		}
	}
}
