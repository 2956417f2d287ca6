using rcp220p.System.Data;

namespace rcp220p 
{
    /// <summary>
    /// Frame header: version, flags, stream id, opcode and body length.
    /// </summary>
    internal class FNX 
    {
        // The protocol version.
        public byte Q;

        // Message body flags.
        public byte S;

        // The stream identifier.
        public short p;

        // The operation code (type).
        public byte K;

        // The length of the message body.
        public int h;

        public FNX(byte version, byte flags, short stream, byte opcode, int length) 
		{
            Q = version;
            S = flags;
            p = stream;
            K = opcode;
            h = length;
        }

        public byte D()
        {
            byte result = Q;
            return result;
        }

        public byte x()
        {
            byte result = S;
            return result;
        }

        public short m()
        {
            short result = p;
            return result;
        }

        public byte s()
        {
            byte result = K;
            return result;
        }
    }
}
