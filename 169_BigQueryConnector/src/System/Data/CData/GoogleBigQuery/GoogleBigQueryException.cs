using System;
using System.Data.Common;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace System.Data.CData.GoogleBigQuery
{
    /// <summary>
    /// The exception that is thrown when the GoogleBigQuery provider returns an error.
    /// </summary>
    [Serializable]
    public class GoogleBigQueryException : DbException
    {
        /// <summary>
        /// Code is also written into the message prefix, for example "[201] Cannot execute...".
        /// </summary>
        internal int code;
        internal int kind;
        internal string sqlState;

        /// <summary>
        /// Create a new exception.
        /// </summary>
        /// <param name="code">The error code.</param>
        /// <param name="message">The error message.</param>
        public GoogleBigQueryException(int code, string message) : this(code, 0, "", message, null) { }

        /// <summary>
        /// Create a new exception.
        /// </summary>
        /// <param name="code">The error code.</param>
        /// <param name="message">The error message.</param>
        /// <param name="innerException">The inner exception.</param>
        public GoogleBigQueryException(int code, string message, Exception innerException) : this(code, 0, "", message, innerException) { }

        /// <summary>
        /// Create a new exception.
        /// </summary>
        /// <param name="code">The error code.</param>
        /// <param name="kind">The exception kind.</param>
        /// <param name="sqlState">The SQLState value.</param>
        /// <param name="message">The error message.</param>
        /// <param name="innerException">The inner exception.</param>
		public GoogleBigQueryException(int code, int kind, string sqlState, string message, Exception innerException)
            : base("[" + code + "] " + message, innerException)
        {
			this.code = code;
            this.kind = kind;
			this.sqlState = sqlState;
            // Copies kind and SQL state into Data so they can still be read when the exception is
            // only seen as a plain Exception.
            Data["ErrorKind"] = kind;
			Data["SqlState"] = sqlState;
		}

        /// <summary>
        /// Indicates the underlying SQLSTATE value
        /// </summary>
		public string SqlState
		{
			get { return sqlState; }
		}
		
        /// <summary>
        /// Indicates the kind of exception.
        /// </summary>
        public ExceptionKind Kind
        {
            // Raw values that ExceptionKind does not define, including an unset 0 if 0 is not
            // defined, are reported as OtherError.
            get { return Enum.IsDefined(typeof(ExceptionKind), kind) ? (ExceptionKind)kind : ExceptionKind.OtherError; }
        }

        /// <summary>
        /// Create a new exception from serialization data.
        /// </summary>
        /// <param name="info">Serialization info.</param>
        /// <param name="ctxt">Streaming context.</param>
		protected GoogleBigQueryException(SerializationInfo info, StreamingContext ctxt)
            : base(info, ctxt)
        {
            // Only code is restored here; kind and sqlState fields are not serialized, so after
            // deserialization they fall back to 0 and null, while the Data entries travel with the
            // base state.
            this.code = (int)info.GetValue("code", typeof(int));
        }

        /// <summary>
        /// Get serialization data.
        /// </summary>
        /// <param name="info">Serialization info.</param>
        /// <param name="context">Streaming context.</param>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Serialize the error code
            info.AddValue("code", this.code);

            // Serialize the base class state and let it write its fields
            base.GetObjectData(info, context);
        }
    }
}
