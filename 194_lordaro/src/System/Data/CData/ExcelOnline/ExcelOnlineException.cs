/*
 * Defines the provider's exception, a DbException whose message is prefixed with a numeric code.
 * It also carries an integer kind and a SQL state string, and both are copied into Exception.Data.
 * Binary serialization keeps the code through GetObjectData and the protected constructor.
 */
namespace System.Data.CData.ExcelOnline {
    using System;
    using System.Data.Common;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using System.Security;
    using System.Security.Permissions;

    [Serializable]
    public class ExcelOnlineException : DbException {
        internal int code;
        internal int kind;
        internal string sqlState;

        public ExcelOnlineException(int code, string message) : this(code, 0, "", message, null) {
        }

        public ExcelOnlineException(int code, string message, Exception innerException) : this(code, 0, "", message, innerException) {
        }

        /// <summary>
        /// The base message is built as "[code] message". For example, code 201 with "Cannot
        /// execute a command on a closed connection." yields "[201] Cannot execute a command on a
        /// closed connection.".
        /// </summary>
        public ExcelOnlineException(int code, int kind, string sqlState, string message, Exception innerException) : base("[" + code + "] " + message, innerException) {
            this.code = code;
            this.kind = kind;
            this.sqlState = sqlState;
            this.Data["ErrorKind"] = kind;
            this.Data["SqlState"] = sqlState;
        }

        [SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            info.AddValue("code", this.code);
            base.GetObjectData(info, context);
        }

        protected ExcelOnlineException(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) {
            this.code = (int) info.GetValue("code", typeof(int));
        }

        public string SqlState {
            get { return this.sqlState;
            }
        }

        public ExceptionKind Kind {
            // Any stored kind that is not a defined ExceptionKind member maps to OtherError rather
            // than being cast to an undefined enum value.
            get { return ((Enum.IsDefined(typeof(ExceptionKind), this.kind)) ? ((ExceptionKind) this.kind) : ExceptionKind.OtherError);
            }
        }
    }
}
