/*
 * Exception type for the NetSuite provider that carries an error code, a kind and a SQL state
 * alongside the standard message.
 */
using System;
using System.Data.CData.NetSuite;
using System.Data.Common;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace System.Data.CData.NetSuite
{
    [Serializable()]
    public class NetSuiteException : DbException
    {

        internal int code;
        internal int kind;
        internal string sqlState;

        public NetSuiteException(int code, string message) : this(code, 0, "", message, null)
        {
        }

        public NetSuiteException(int code, string message, Exception innerException) : this (code, 0, "", message, innerException)
        {
        }
        
        /// <summary>
        /// Prefixes the message with the code in brackets, so code 201 gives "[201] Cannot
        /// execute..."; kind and SQL state are also copied into Data under ErrorKind and SqlState.
        /// </summary>
        public NetSuiteException(int code, int kind, string sqlState, string message, Exception innerException) : base("[" + code + "] " + message, innerException)
        {
            this.code = code;
            this.kind = kind;
            this.sqlState = sqlState;

            Data["ErrorKind"] = kind;
            Data["SqlState"] = sqlState;
        }

        public string SqlState 
        {
            get 
            {
                return sqlState;
            }
        }

        /// <summary>
        /// Casts the stored int only when ExceptionKind defines it; any other value becomes
        /// OtherError.
        /// </summary>
        public ExceptionKind Kind
        {
            get 
            {
                if (Enum.IsDefined(typeof(ExceptionKind), kind))
                    return (ExceptionKind) kind;
                else return ExceptionKind.OtherError;
            }
        }

		/// <summary>
		/// Restores code from the "code" entry that GetObjectData writes; kind and sqlState are not
		/// read back here.
		/// </summary>
		protected NetSuiteException(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
		{
			code = (int)info.GetValue("code", typeof(int));
		}
	
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("code", code);
			base.GetObjectData(info, context);					
		}
    }

} //end of root namespace declaration
