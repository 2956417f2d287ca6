/*
 * Exception carrying an integer code taken from an inner YKM through its W method, or -1 when the
 * inner exception is absent or of another type. The code is added to serialization data under
 * "code" and read back through L.
 */
using System.Runtime.Serialization;
using System.Security;
namespace ruo200u
{
    internal class YSF : System.SystemException
    {
        private int code = -1;
        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("code", this.code);
        }
        public YSF()
        {
        }
        /// <summary>
        /// Uses error.N() as the message and keeps error as the inner exception, so the code is
        /// picked up.
        /// </summary>
        internal YSF(YKM error)
        : this(error.N(), error)
        {
        }
        public YSF(string message, System.Exception inner)
        : base(message, inner)
        {
            bool notCoded = inner == null || !(inner is YKM);
            if (!notCoded)
            {
                this.code = ((YKM)inner).W();
            }

        }
        public int L()
        {
            int result = this.code;
            return result;
        }
    }
}
