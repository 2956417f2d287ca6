/*
 * Parses an error record in ls and exposes its level and decoded message through the two getters.
 */
using csdo910a13be17837dd3;
namespace sno200J
{
    internal sealed class ErrorPart : VVB
    {
        public ErrorPart(VVc packet) : base(6, packet)
        {
        }

        public override void lY()
        {
        }

        public override void ls()
        {
            // The reads must stay in this order: three ints, a level byte, then I.IV(5) for state
            // and I.IV(length) for the message, where length is the third int. Before ls runs, the
            // getters return 0 and null.
            this.errorCode = ByteReader.ReadInt32(I);
            this.position = ByteReader.ReadInt32(I);
            int length = ByteReader.ReadInt32(I);
            this.errorLevel = ByteReader.ReadByte(I);
            this.state = I.IV(5);
            byte[] array = I.IV(length);
            this.message = VFl.h(array, 0, length);
            R();
        }

        public int GetErrorLevel()
        {
            return this.errorLevel;
        }

        public string GetMessage()
        {
            return this.message;
        }

        private int errorCode;

        private int position;

        private int errorLevel;

        private byte[] state;

        private string message;
    }
}
