/*
 * Exception that keeps an inner YKM and records its integer code from W(), or -1 if the inner
 * exception is missing or not a YKM. The code is serialized under "code" and returned by M, and
 * the internal constructor uses error.N() as the message.
 */
using System.Runtime.Serialization;
using System.Security;
namespace ruo200u
{
    internal class YSt : System.SystemException
    {
        private int code = -1;
        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("code", code);
        }
        public YSt()
        {
        }
        internal YSt(YKM error)
        : this(error.N(), error)
        {
        }
        public YSt(string message, System.Exception inner)
        : base(message, inner)
        {
            bool notCoded = inner == null || !(inner is YKM);
            if (!notCoded)
            {
                code = ((YKM)inner).W();
            }

        }
        public int M()
        {
            int result = code;
            return result;
        }
    }
}
