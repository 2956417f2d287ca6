using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using MelmeTro;

namespace dwo240f
{
    /// <summary>
    /// Indicates a generic error has occurred.
    /// </summary>
    [Serializable]
    abstract class DNk : RSBException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="i">Error-specific integer.</param>
        /// <param name="sqlstate">5 character standardized SQL state if available.</param>
        /// <param name="message">Exception message.</param>
        /// <param name="nativestate">Native error state.</param>
        /// <param name="innerException">.NET exception.</param>
        public DNk(int i, string sqlstate, string message, string nativestate, Exception innerException) : base(message, nativestate, innerException)
        {
            this.i = i;
            this.chy = sqlstate;
        }

        /// <summary>
        /// Returns the error kind number given by the subclass.
        /// </summary>
        public int U()
        {
            return this.i;
        }

        protected internal int i = 0;

        public string c()
        {
            return this.chy;
        }

        protected internal string chy;

        /// <summary>
        /// GetObjectData
        /// </summary>
        /// <param name="info">Serialized data.</param>
        /// <param name="context">Serialization context.</param>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // Stores both extra fields under fixed names before the base data; renaming them
            // changes the serialized form.
            info.AddValue("GetExceptionType", U());
            info.AddValue("GetSqlState", c());

            base.GetObjectData(info, context);
        }
    }
}
