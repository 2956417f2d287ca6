/*
 * A DbException that carries a numeric code, an error kind and a SQL state. Its message is
 * prefixed with the code, and the kind and state are also copied into Data. Serialization writes
 * and restores only the code field.
 */
using System;
using System.Data.Common;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Reflection;

namespace System.Data.CData.MySQL
{
	[Serializable()]
	public class MySQLException : System.Data.Common.DbException
	{
		internal int code;
		internal int kind;
		internal string sqlState;

		public MySQLException(int code, string message) : this(code, 0, "", message, null)
		{
		}

		public MySQLException(int code, string message, Exception innerException) : this(code, 0, "", message, innerException)
		{
		}

		/// <summary>
		/// Example: code 201 with message "Closed" gives the Message "[201] Closed".
		/// </summary>
		public MySQLException(int code, int kind, string sqlState, string message, Exception innerException) : base("[" + code + "] " + message, innerException)
		{
			this.code = code;
			this.kind = kind;
			this.sqlState = sqlState;
			this.Data["ErrorKind"] = kind;
			this.Data["SqlState"] = sqlState;
		}

		public string SqlState
		{
			get {
				string a = sqlState;
				return a;
			}
		}

		public ExceptionKind Kind
		{
			get {
				ExceptionKind a;
				// An integer kind that is not defined in ExceptionKind, such as a raw server
				// value, is reported as OtherError rather than cast.
				bool b = !Enum.IsDefined(typeof(ExceptionKind), kind);
				if (!b)
				{
					a = (ExceptionKind)kind;
				}
				else
				{
					a = ExceptionKind.OtherError;
				}
				return a;
			}
		}

		#region Serialization
		/// <summary>
		/// Only code is restored here, so kind and sqlState keep their field defaults after
		/// deserialization.
		/// </summary>
		protected MySQLException(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
		{
			code = (int)info.GetValue("code", typeof(int));
		}

		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			info.AddValue("code", code);
			base.GetObjectData(info, context);
		}
		#endregion
	};
}
