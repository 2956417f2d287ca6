using System;
using System.Data;
using System.Data.Common;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace System.Data.CData.PostgreSQL
{
    /// <summary>
    /// PostgreSQLException.
    /// </summary>
    [Serializable()]
    public class PostgreSQLException : DbException
    {
        internal int code = 0;
        internal int kind = 0;
        /// <summary>
        /// Null only before construction; every constructor sets it, with "" when no SQL state is
        /// known.
        /// </summary>
        internal string sqlState = null;

        /// <summary>
        /// Construct new PostgreSQLException with code and message.
        /// </summary>
        /// <param name="code">code.</param>
        /// <param name="message">message.</param>
        public PostgreSQLException(int code, string message)
               : this(code, 0, "", message, null)
        {

        }


        /// <summary>
        /// Construct new PostgreSQLException with code, message, innerException.
        /// </summary>
        /// <param name="code">code.</param>
        /// <param name="message">message.</param>
        /// <param name="innerException">innerException.</param>
        public PostgreSQLException(int code, string message, Exception innerException)
            : this(code, 0, "", message, innerException)
        {

        }

        /// <summary>
        /// Construct new PostgreSQLException with code, kind,sqlState,message,innerException.
        /// </summary>
        /// <param name="code">code.</param>
        /// <param name="kind">kind.</param>
        /// <param name="sqlState">sqlState.</param>
        /// <param name="message">message.</param>
        /// <param name="innerException">innerException.</param>
        public PostgreSQLException(int code, int kind, string sqlState, string message, Exception innerException)
            : base("[" + code + "] " + message, innerException)
        {
            this.code = code;
            this.kind = kind;
            this.sqlState = sqlState;

            // Copies kind and SQL state into Data so callers that only see a DbException can still
            // read them.
            this.Data["ErrorKind"] = kind;
            this.Data["SqlState"] = sqlState;
        }

        /// <summary>
        /// Gets Error sqlState.
        /// </summary>
        public string SqlState
        {
            get
            {
                return sqlState;
            }
        }

        /// <summary>
        /// Gets Error Kind.
        /// </summary>
        public ExceptionKind Kind
        {
            get
            {
                // A kind with no matching ExceptionKind member falls back to OtherError rather
                // than casting to an undefined value.
                if (Enum.IsDefined(typeof(ExceptionKind), kind))
                {
                    return (ExceptionKind)kind;
                }
                else
                {
                    return ExceptionKind.OtherError;
                }
            }
        }

        #region Remoting
        /// <summary>
        /// Constructor for remoting.
        /// </summary>
        /// <param name="info">info.</param>
        /// <param name="ctxt">ctxt.</param>
        protected PostgreSQLException(SerializationInfo info, StreamingContext ctxt)
            : base(info, ctxt)
        {
            // Only code is restored from the serialized form; kind and sqlState keep their field
            // defaults (0 and null) after deserialization, though Data restored by the base class
            // may still hold them.
            code = (int)info.GetValue("code", typeof(int));
        }

        /// <summary>
        /// GetObjectData.
        /// </summary>
        /// <param name="info">info.</param>
        /// <param name="context">context.</param>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Must match the "code" name read in the serialization constructor.
            info.AddValue("code", code);
            base.GetObjectData(info, context);
        }
        #endregion
    }
}
