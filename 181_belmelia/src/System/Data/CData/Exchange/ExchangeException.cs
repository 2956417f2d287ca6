/*
 * Defines a DbException subtype that carries a numeric error code, an error kind and a SQL state.
 * The two short constructors pass kind 0 and an empty SQL state to the full constructor. The full
 * constructor puts the bracketed code in front of the message and copies kind and SQL state into
 * the Data dictionary. Kind maps the stored integer onto ExceptionKind. The serialization
 * constructor and GetObjectData carry the code across serialization.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Runtime;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;

namespace System.Data.CData.Exchange
{
    [Serializable]
    public class ExchangeException : DbException
    {
        internal int code;
        internal int kind;
        internal String sqlState;

        public ExchangeException(int code, string message) : this(code, 0, "", message, null) { }
        public ExchangeException(int code, string message, Exception innerException) : this(code, 0, "", message, innerException) { }

        /// <summary>
        /// The base message gets the code in brackets, so code 201 with message "closed" becomes
        /// "[201] closed".
        /// </summary>
        public ExchangeException(int code, int kind, String sqlState, String message, Exception innerException) : base("[" + code + "] " + message, innerException)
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

        public ExceptionKind Kind
        {
            get
            {
                // Any integer that ExceptionKind does not define, including values set through the
                // full constructor, falls back to OtherError.
                if (Enum.IsDefined(typeof(ExceptionKind), (int)this.kind))
                {
                    return (ExceptionKind)kind;
                }
                
                return ExceptionKind.OtherError;
            }
        }

		// This constructor is needed for serialization.
		protected ExchangeException(SerializationInfo info, StreamingContext ctxt) : base (info, ctxt)
		{
		    // Only the "code" entry written by GetObjectData is read back here.
		    this.code = (int)info.GetValue("code", typeof(int));
		}

		[SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.SerializationFormatter)] 
		override public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("code", this.code);
			base.GetObjectData(info, context);
		} 
    }

}
