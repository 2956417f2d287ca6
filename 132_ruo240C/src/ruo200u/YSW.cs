/*
 * Exception holding an integer code copied from an inner YKM through its W method, or -1
 * otherwise; the code is written into serialization data under "code". Unlike YSF and YSt, it has
 * no accessor for the code.
 */
using System.Runtime.Serialization;
using System.Security;
namespace ruo200u
{
    internal class YSW : System.SystemException
    {
        private int code = -1;
        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("code", this.code);
        }
        public YSW()
        {
        }
        internal YSW(YKM error)
        : this(error.N(), error)
        {
        }
        public YSW(string message, System.Exception inner)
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
