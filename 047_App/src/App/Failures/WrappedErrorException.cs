using System;
using System.Runtime.CompilerServices;

namespace App.Failures
{
    internal class WrappedErrorException : SystemException
    {
        private int code = -1;
        // GetObjectData is used for serializing the exception object.
        [System.Security.SecurityCritical]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // Always call the base class' implementation when overriding virtual methods
            base.GetObjectData(info, context);

            // Set the custom member data
            info.AddValue("code", code);
        }

        public WrappedErrorException()
        {

        }

        internal WrappedErrorException(CodedException error) : this(error.L(),(Exception)error)
        {

        }

        public WrappedErrorException(string message, Exception inner) : base(message, inner)
        {
            if (inner != null && inner is CodedException)
            {
                code = ((CodedException)inner).w();
            }
        }
    }
}
