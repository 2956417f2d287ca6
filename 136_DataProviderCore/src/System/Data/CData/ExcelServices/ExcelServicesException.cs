/*
 * A DbException that carries a numeric code, a kind number and a SQL state, and puts the code in
 * brackets in front of its message. Kind turns the stored number into an ExceptionKind value.
 * Serialization writes and reads back only the code.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace System.Data.CData.ExcelServices
{
	[
		Serializable()
	]
	public class ExcelServicesException : DbException
	{
		internal int code;
		internal int kind;
		internal string sqlState;

		public ExcelServicesException(int code, string message) : this(code, 0, "", message, null)
		{
		}

		public ExcelServicesException(int code, string message, Exception innerException) : this(code, 0, "", message, innerException)
		{
		}

		/// <summary>
		/// For example, code 301 gives a message starting with "[301] ". The kind and SQL state are
		/// also copied into Data under "ErrorKind" and "SqlState", so code holding only the
		/// DbException can still read them.
		/// </summary>
		public ExcelServicesException(int code, int kind, string sqlState, string message, Exception innerException) : base("[" + code + "] " + message, innerException)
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
				string a = sqlState;
				return a;
			}
		}

		public ExceptionKind Kind
		{
			get
			{
				ExceptionKind a;
				// Any number not defined in ExceptionKind is reported as OtherError instead of
				// being cast to an undefined enum value.
				if (Enum.IsDefined(typeof(ExceptionKind), kind))
				{
					a = ((ExceptionKind)kind);
				}
				else
				{
					a = ExceptionKind.OtherError;
				}
				return a;
			}
		}

		protected ExcelServicesException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt) : base(info, ctxt)
		{
			// Only "code" is read here, so the kind and SQL state fields keep their default values
			// after deserialization.
			code = (int)info.GetValue("code", typeof(int));
		}

		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			// Adds the code entry that the serialization constructor reads back, and then lets the
			// base class add its own data.
			info.AddValue("code", code);
			base.GetObjectData(info, context);
		}
	}
}
