using System;
using System.Data.Common;
using System.Runtime.Serialization;
using TwitterConnector;

namespace System.Data.CData.Twitter
{
    /// <summary>
    /// Represents an exception from the data source.
    /// </summary>
    [Serializable()]
    internal class TwitterException : DbException
    {
        /// <summary>
        /// The code is also kept as a number so callers can test it without parsing the message.
        /// </summary>
        internal int ErrorCode;
        /// <summary>
        /// The code is put into the message text, e.g. code 300 gives "[300] Cannot read a closed
        /// data reader.".
        /// </summary>
        public TwitterException(int code, string message, Exception inner) : base("[" + code + "] " + message, inner)
        {
            this.ErrorCode = code;
        }

        /// <summary>
        /// Serializes this <see cref="TwitterException"/> with the given <see cref="SerializationInfo"/>
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags=System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The code is stored under the key "code" next to the base exception's data.
            info.AddValue("code", this.ErrorCode);
            base.GetObjectData(info, context);
        }
    }
}
