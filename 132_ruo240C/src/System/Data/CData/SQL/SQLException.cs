using System;
using System.Data;
using System.Data.Common;
using System.Runtime.CompilerServices;

namespace System.Data.CData.SQL
{
    [Serializable]
    public class SQLException : DbException
    {
        internal int code;
        internal int kind;
        internal string sqlState;

        public SQLException(int code, String message)
            : this(code, 0, "", message, null)
        {
        }

        public SQLException(int code, String message, Exception innerException)
            : this(code, 0, "", message, innerException)
        {
        }

        public SQLException(int code, int kind, String sqlState, string message, Exception innerException)
            : base("[" + code + "] " + message, innerException)
        {
            this.code = code;
            this.kind = kind;
            this.sqlState = sqlState;
            this.Data["ErrorKind"] = kind;
            this.Data["SqlState"] = sqlState;
        }

        public String SqlState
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
                if (Enum.IsDefined(typeof(ExceptionKind), kind))
                {
                    return (ExceptionKind)kind;
                }
                return ExceptionKind.OtherError;
            }
        }

#if (!PORTABLE)
        protected SQLException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
            : base(info, ctxt)
        {
            code = (int)info.GetValue("code", typeof(int));
        }

        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("code", code);
            base.GetObjectData(info, context);
        }
#endif
    }
}
