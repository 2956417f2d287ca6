/*
 * Defines the provider's exception, which prefixes its message with the bracketed code and carries
 * a kind and a SQL state that are also copied into Exception.Data.
 */
namespace System.Data.CData.OracleSalesCloud {
    using System;
    using System.Data.Common;
    using System.Runtime.Serialization;
    using System.Security.Permissions;

    [Serializable()]
    public class OracleSalesCloudException : DbException {
        internal int code;
        internal int kind;
        internal string sqlState;

        /// <summary>
        /// The shorter constructors pass kind 0 and an empty SQL state to the full constructor.
        /// </summary>
        public OracleSalesCloudException(int code, string message) : this(code, 0, "", message, null) {
        }

        public OracleSalesCloudException(int code, string message, Exception innerException) : this(code, 0, "", message, innerException) {
        }

        /// <summary>
        /// For code 201 and message "m", the base message becomes "[201] m".
        /// </summary>
        public OracleSalesCloudException(int code, int kind, string sqlState, string message, Exception innerException) : base("[" + code + "] " + message, innerException) {
            this.code = code;
            this.kind = kind;
            this.sqlState = sqlState;
            // Copying kind and SQL state into Data lets handlers that only read Exception.Data see
            // them.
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
                // A kind with no matching ExceptionKind member is reported as OtherError instead
                // of being cast to an undefined value.
                if (Enum.IsDefined(typeof(ExceptionKind), kind)) {
                    return (ExceptionKind) kind;
                }
                else {
                    return ExceptionKind.OtherError;
                }
            }
        }

        /// <summary>
        /// Reads back the "code" entry that GetObjectData writes.
        /// </summary>
        protected OracleSalesCloudException(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) {
            code = (int)info.GetValue("code", typeof(int));
        }

        /// <summary>
        /// LinkDemand requires direct callers to hold the SerializationFormatter permission.
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            info.AddValue("code", code);
            base.GetObjectData(info, context);
        }

    }
}
