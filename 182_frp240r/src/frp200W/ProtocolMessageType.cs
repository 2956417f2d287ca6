/*
 * Base type for protocol message kinds, each identified by one byte. The static constructor fills
 * a two-row label table: row 0 holds frontend labels and row 1 holds backend labels, each indexed
 * by byte code. A letter's code is the first UTF-8 byte of that letter. Subclasses create their
 * instances through the protected constructors and read their labels from Names in ToString.
 * Comparison and equality look only at the byte, so a frontend kind and a backend kind with the
 * same letter compare as equal.
 */
namespace frp200W
{
    internal abstract class ProtocolMessageType : System.IComparable<ProtocolMessageType>
    {
        private static string EncodingName;
        protected internal static string[][] Names;
        private byte code;

        /// <summary>
        /// Runs before any instance exists, so EncodingName is set before the constructors call
        /// ToCode. The 256 entries cover every byte value, and codes without a label stay null.
        /// </summary>
        static ProtocolMessageType()
        {
            EncodingName = "UTF-8";
            Names = new string[2][];
            Names[0] = new string[256];
            Names[1] = new string[256];
            Names[0][ToCode("0")] = "(->) Nop(dummy)";
            // StartUp is stored at code 0 directly; ToCode would also give 0 for an empty string.
            Names[0][0] = "(->) StartUp";
            Names[0][ToCode("Q")] = "(->) Query";
            Names[0][ToCode("P")] = "(->) Parse";
            Names[0][ToCode("p")] = "(->) Password";
            Names[0][ToCode("S")] = "(->) Sync";
            Names[0][ToCode("H")] = "(->) Flush";
            Names[0][ToCode("B")] = "(->) Bind";
            Names[0][ToCode("D")] = "(->) Describe";
            Names[0][ToCode("E")] = "(->) Execute";
            Names[0][ToCode("C")] = "(->) Close";
            Names[0][ToCode("d")] = "(->) CopyData";
            Names[0][ToCode("c")] = "(->) CopyDone";
            Names[0][ToCode("f")] = "(->) CopyFail";
            Names[0][ToCode("X")] = "(->) Terminate";
            Names[1][ToCode("E")] = "(<-) Error";
            Names[1][ToCode("R")] = "(<-) Authentication";
            Names[1][ToCode("S")] = "(<-) ParameterStatus";
            Names[1][ToCode("K")] = "(<-) BackendKey";
            Names[1][ToCode("n")] = "(<-) NoData";
            Names[1][ToCode("N")] = "(<-) NoticeResponse";
            Names[1][ToCode("I")] = "(<-) EmptyQuery";
            Names[1][ToCode("t")] = "(<-) ParameterDescription";
            Names[1][ToCode("T")] = "(<-) RowDescription";
            Names[1][ToCode("D")] = "(<-) DataRow";
            Names[1][ToCode("C")] = "(<-) CommandCompleted";
            Names[1][ToCode("Z")] = "(<-) ReadyForQuery";
            Names[1][ToCode("1")] = "(<-) ParseComplete";
            Names[1][ToCode("2")] = "(<-) BindComplete";
            Names[1][ToCode("3")] = "(<-) CloseComplete";
            Names[1][ToCode("s")] = "(<-) PortalSuspended";
            Names[1][ToCode("G")] = "(<-) CopyInResponse";
            Names[1][1] = "(<-) SSLNegotiation";
        }

        /// <summary>
        /// For a single ASCII letter, the first UTF-8 byte is its ASCII code, so "Q" gives 81. Null
        /// or empty gives 0, and any encoding failure also gives 0, the same code as StartUp.
        /// </summary>
        private static byte ToCode(string c)
        {
            try
            {
                return c == null || c.Length == 0 ? (byte) 0 : System.Text.Encoding.GetEncoding(EncodingName).GetBytes(c)[0];
            }
            catch (System.Exception)
            {
                return 0;
            }
        }

        protected internal ProtocolMessageType(string c)
        {
            code = ToCode(c);
        }

        protected internal ProtocolMessageType(byte c)
        {
            code = c;
        }

        /// <summary>
        /// This is the difference of two bytes, so the result stays between -255 and 255 and cannot
        /// overflow; c must not be null.
        /// </summary>
        public int CompareTo(ProtocolMessageType c)
        {
            return code - c.code;
        }

        public bool IsSameAs(ProtocolMessageType c)
        {
            return CompareTo(c) == 0;
        }

        public bool Is(byte c)
        {
            return code == c;
        }

        public byte GetCode()
        {
            return code;
        }
    }
}
