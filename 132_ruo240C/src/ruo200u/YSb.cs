/*
 * Exception that several wrappers here throw in place of YKM. It keeps the YKM as its inner
 * exception, takes its message from error.N(), and stores the code from W(). The code defaults to
 * -1 when the inner exception is not a YKM, and serialization adds it under "code".
 */
using System.Runtime.Serialization;
using System.Security;
namespace ruo200u
{
    internal class YSb : System.SystemException
    {
        private int code = -1;
        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("code", this.code);
        }
        public YSb()
        {
        }
        internal YSb(YKM error)
        : this(error.N(), error)
        {
        }
        public YSb(string message, System.Exception inner)
        : base(message, inner)
        {
            bool notCoded = inner == null || !(inner is YKM);
            if (!notCoded)
            {
                this.code = ((YKM)inner).W();
            }

        }
    }
}
